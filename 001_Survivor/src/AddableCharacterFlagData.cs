/*
 * Serializable pairing of a character flag asset with how many of it to add; the constructor sets
 * both fields directly.
 */
using System;
using UnityEngine;

namespace Survivor {
    [Serializable]
    public class AddableCharacterFlagData {
        public CharacterFlagData flagData;
        public int amount = 1;

        public AddableCharacterFlagData(CharacterFlagData flagData, int amount) {
            this.flagData = flagData;
            this.amount = amount;
        }
    }
}
