/*
 * A serializable table entry. It maps a (fromDir, toDir, directType) key to the sprite, flip flags
 * and local offset that a symbol renderer should apply.
 */
using System;
using UnityEngine;

namespace Survivor
{
    [Serializable]
    public class SymbolDirectData
    {
        public HexDirect fromDir;
        public HexDirect toDir;

        public SymbolDirectType directType;

        public bool flipX;
        public bool flipY;
        public Sprite sprite;

        public Vector3 spriteOffset = Vector3.zero;

        public SymbolDirectData(HexDirect fromDir, HexDirect toDir, SymbolDirectType directType, Sprite sprite, bool flipX, bool flipY)
        {
            this.fromDir = fromDir;
            this.toDir = toDir;

            this.directType = directType;

            this.sprite = sprite;
            this.flipX = flipX;
            this.flipY = flipY;
            // The offset starts at zero, and the table builders call SetOffset afterwards to place
            // the sprite.
            this.spriteOffset = Vector3.zero;
        }

        public void SetOffset(Vector3 offset)
        {
            this.spriteOffset = offset;
        }
    }
}
