// Stand-in for Unity's UI graphics (Graphic, MaskableGraphic, Image, RawImage, Text, VertexHelper); a plain stand-in, not Unity.
// Nothing is drawn: a graphic stores its colour, material, sprite and text settings.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        private static Material defaultGraphicMaterial;
        private Material customMaterial;

        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return this.transform as RectTransform; }
        }

        /// <summary>The material set on the graphic, else the shared default UI material.</summary>
        public virtual Material material
        {
            get
            {
                if (this.customMaterial != null)
                {
                    return this.customMaterial;
                }
                if (defaultGraphicMaterial == null)
                {
                    defaultGraphicMaterial = new Material();
                }
                return defaultGraphicMaterial;
            }
            set
            {
                this.customMaterial = value;
                this.SetMaterialDirty();
            }
        }

        public virtual Material materialForRendering
        {
            // Unity passes the material through the IMaterialModifier components on the object,
            // such as Mask; this stub returns material unchanged.
            get { return this.material; }
        }

        public virtual void SetMaterialDirty()
        {
        }

        public virtual void SetVerticesDirty()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }

        /// <summary>
        /// Unity resizes the rect transform to the sprite's pixel size; this stub leaves the size
        /// as it is.
        /// </summary>
        public void SetNativeSize()
        {
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture2D texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
    }
}
