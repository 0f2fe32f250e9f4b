// Stand-in for UnityEngine.RectTransform (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>A UI transform storing anchors, pivot and size; the anchored position is the local x/y.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return this.localPosition; }
            set { this.localPosition = new Vector3(value.x, value.y, this.localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return this.localPosition; }
            set { this.localPosition = value; }
        }

        public Rect rect
        {
            // The size is always sizeDelta here, whatever the anchors; in Unity, anchors set apart
            // also add their spread times the parent's size.
            get { return new Rect(-this.pivot.x * this.sizeDelta.x, -this.pivot.y * this.sizeDelta.y, this.sizeDelta.x, this.sizeDelta.y); }
        }

        public Vector2 offsetMin
        {
            get { return this.anchoredPosition - Vector2.Scale(this.sizeDelta, this.pivot); }
            set
            {
                Vector2 max = this.offsetMax;
                this.sizeDelta = max - value;
                this.anchoredPosition = value + Vector2.Scale(this.sizeDelta, this.pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return this.anchoredPosition + Vector2.Scale(this.sizeDelta, Vector2.one - this.pivot); }
            set
            {
                Vector2 min = this.offsetMin;
                this.sizeDelta = value - min;
                this.anchoredPosition = min + Vector2.Scale(this.sizeDelta, this.pivot);
            }
        }



        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            RectTransform r = other as RectTransform;
            if (r != null)
            {
                this.anchorMin = r.anchorMin;
                this.anchorMax = r.anchorMax;
                this.pivot = r.pivot;
                this.sizeDelta = r.sizeDelta;
            }
        }
    }
}
