// Stand-in for TextMesh Pro (namespace TMPro). It is not TextMesh Pro: small own code written from the
// game's calls. Text components only store what is set on them; GetPreferredValues gives a rough size
// from the character count (it only sizes UI).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private const float CharWidth = 10f;
        private const float LineHeight = 20f;

        [SerializeField] private string m_text = string.Empty;

        public string text
        {
            get { return this.m_text; }
            set { this.m_text = value; }
        }

        public float alpha
        {
            get { return this.color.a; }
            set
            {
                Color c = this.color;
                c.a = value;
                this.color = c;
            }
        }

        public bool overrideColorTags { get; set; }

        public Vector2 GetPreferredValues(string text)
        {
            return this.GetPreferredValues(text, 0f, 0f);
        }

        /// <summary>A width of 0 means no wrapping; otherwise lines wrap at that width.</summary>
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            int longest = 0;
            int lines = 0;
            foreach (string line in (text ?? string.Empty).Split('\n'))
            {
                longest = Math.Max(longest, line.Length);
                lines += width > 0f ? Math.Max(1, (int)Math.Ceiling(line.Length * CharWidth / width)) : 1;
            }
            float preferredWidth = longest * CharWidth;
            if (width > 0f)
            {
                preferredWidth = Math.Min(preferredWidth, width);
            }
            return new Vector2(preferredWidth, lines * LineHeight);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = string.Empty;

        public string text
        {
            get { return this.m_Text; }
            set { this.m_Text = value; }
        }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
    }
}
