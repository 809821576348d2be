// Stand-in for the Unity engine (UnityEngine.UI): Text, Image and RawImage, with the text enums of UnityEngine. Nothing
// is drawn: a Text keeps its string and font settings, reports a preferred size estimated from its length and font size,
// and is listed in what the screen shows while it is visible; an Image keeps its sprite, fill and type.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        int layoutPriority { get; }
    }

    /// <summary>The font settings of a Text.</summary>
    [Serializable]
    public class FontData : ISerializationCallbackReceiver
    {
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize;
        [SerializeField] FontStyle m_FontStyle;
        [SerializeField] bool m_BestFit;
        [SerializeField] int m_MinSize;
        [SerializeField] int m_MaxSize;
        [SerializeField] TextAnchor m_Alignment;
        [SerializeField] bool m_AlignByGeometry;
        [SerializeField] bool m_RichText;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow;
        [SerializeField] VerticalWrapMode m_VerticalOverflow;
        [SerializeField] float m_LineSpacing;

        public static FontData defaultFontData => new FontData
        {
            m_FontSize = 14, m_LineSpacing = 1f, m_FontStyle = FontStyle.Normal, m_BestFit = false, m_MinSize = 10, m_MaxSize = 40,
            m_Alignment = TextAnchor.UpperLeft, m_HorizontalOverflow = HorizontalWrapMode.Wrap, m_VerticalOverflow = VerticalWrapMode.Truncate, m_RichText = true, m_AlignByGeometry = false,
        };

        public Font font { get => m_Font; set => m_Font = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
        public bool richText { get => m_RichText; set => m_RichText = value; }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set => m_HorizontalOverflow = value; }
        public float lineSpacing { get => m_LineSpacing; set => m_LineSpacing = value; }

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            m_FontSize = Mathf.Clamp(m_FontSize, 0, 300);
            m_MinSize = Mathf.Clamp(m_MinSize, 0, m_FontSize);
            m_MaxSize = Mathf.Clamp(m_MaxSize, m_FontSize, 300);
        }
    }

    /// <summary>A label. The screen lists its text (rich-text tags removed) while it is visible.</summary>
    public class Text : MaskableGraphic, ILayoutElement, IScreenText
    {
        // Rough metrics of a proportional font: the average advance of a glyph and the height of a line, per point of size.
        internal const float kAdvancePerPoint = 0.5f;
        internal const float kLinePerPoint = 1.15f;
        static readonly Regex s_RichTag = new Regex(@"</?(b|i|size(=[^>]*)?|color(=[^>]*)?|material(=[^>]*)?|quad[^>]*)>", RegexOptions.IgnoreCase);

        [SerializeField] FontData m_FontData = FontData.defaultFontData;
        [SerializeField] protected string m_Text = string.Empty;

        protected Text() { }

        public virtual string text
        {
            get => m_Text;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(m_Text)) return;
                    m_Text = "";
                    SetVerticesDirty();
                }
                else if (m_Text != value)
                {
                    m_Text = value;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        public Font font { get => m_FontData.font; set { if (m_FontData.font == value) return; m_FontData.font = value; SetAllDirty(); } }
        public int fontSize { get => m_FontData.fontSize; set { if (m_FontData.fontSize == value) return; m_FontData.fontSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public FontStyle fontStyle { get => m_FontData.fontStyle; set { if (m_FontData.fontStyle == value) return; m_FontData.fontStyle = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public TextAnchor alignment { get => m_FontData.alignment; set { if (m_FontData.alignment == value) return; m_FontData.alignment = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool supportRichText { get => m_FontData.richText; set { if (m_FontData.richText == value) return; m_FontData.richText = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public HorizontalWrapMode horizontalOverflow { get => m_FontData.horizontalOverflow; set { if (m_FontData.horizontalOverflow == value) return; m_FontData.horizontalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public float lineSpacing { get => m_FontData.lineSpacing; set { if (m_FontData.lineSpacing == value) return; m_FontData.lineSpacing = value; SetVerticesDirty(); SetLayoutDirty(); } }

        public override Texture mainTexture
        {
            get
            {
                if (font != null && font.material != null && font.material.mainTexture != null) return font.material.mainTexture;
                if (m_Material != null) return m_Material.mainTexture;
                return base.mainTexture;
            }
        }

        /// <summary>The canvas's scale factor (text is laid out at screen resolution).</summary>
        public float pixelsPerUnit
        {
            get
            {
                var c = canvas;
                if (c == null) return 1f;
                if (font == null || font.dynamic) return c.scaleFactor;
                if (m_FontData.fontSize <= 0 || font.fontSize <= 0) return 1f;
                return font.fontSize / (float)m_FontData.fontSize;
            }
        }

        /// <summary>The text as it shows: rich-text tags removed when rich text is on.</summary>
        internal string VisibleText => supportRichText ? s_RichTag.Replace(m_Text ?? "", "") : (m_Text ?? "");

        // ---- layout ----
        public virtual float minWidth => 0f;
        public virtual float minHeight => 0f;
        public virtual int layoutPriority => 0;

        float Advance => Math.Max(0, fontSize) * kAdvancePerPoint;
        float LineHeight => Math.Max(0, fontSize) * kLinePerPoint * lineSpacing;

        /// <summary>The width the text takes on one line per paragraph: its longest paragraph.</summary>
        public virtual float preferredWidth
        {
            get
            {
                float w = 0f;
                foreach (var line in VisibleText.Split('\n')) w = Math.Max(w, line.Length * Advance);
                return w;
            }
        }

        /// <summary>The height of the text wrapped to the rect's width (when it wraps): lines times the line height.</summary>
        public virtual float preferredHeight
        {
            get
            {
                var s = VisibleText;
                if (s.Length == 0) return 0f;
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                bool wrap = horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f && Advance > 0f;
                int lines = 0;
                foreach (var para in s.Split('\n')) lines += wrap ? WrappedLineCount(para, width) : 1;
                return lines * LineHeight;
            }
        }

        /// <summary>Greedy word wrap: words move to the next line when they do not fit; a longer word breaks.</summary>
        int WrappedLineCount(string para, float width)
        {
            int perLine = Math.Max(1, (int)Math.Floor(width / Advance));
            int lines = 1, used = 0;
            foreach (var word in para.Split(' '))
            {
                int len = word.Length;
                int need = used == 0 ? len : used + 1 + len;
                if (need <= perLine) { used = need; continue; }
                if (used > 0) { lines++; used = 0; }
                while (len > perLine) { lines++; len -= perLine; }
                used = len;
            }
            return lines;
        }

        /// <summary>One quad per visible character, laid on lines of the rect's width.</summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            if (font == null) return;
            var r = GetPixelAdjustedRect();
            Color32 c = color;
            float x = r.xMin, y = r.yMax, adv = Advance, lh = LineHeight;
            foreach (var ch in VisibleText)
            {
                if (ch == '\n' || (horizontalOverflow == HorizontalWrapMode.Wrap && x + adv > r.xMax && x > r.xMin)) { x = r.xMin; y -= lh; if (ch == '\n') continue; }
                if (!char.IsWhiteSpace(ch))
                {
                    int start = toFill.currentVertCount;
                    toFill.AddVert(new Vector3(x, y - lh), c, Vector2.zero);
                    toFill.AddVert(new Vector3(x, y), c, Vector2.up);
                    toFill.AddVert(new Vector3(x + adv, y), c, Vector2.one);
                    toFill.AddVert(new Vector3(x + adv, y - lh), c, Vector2.right);
                    toFill.AddTriangle(start, start + 1, start + 2);
                    toFill.AddTriangle(start + 2, start + 3, start);
                }
                x += adv;
            }
        }

        // ---- the screen ----
        /// <summary>The text; a toggle's label (on the toggle or its child) shows the check mark first: "[x] " on, "[ ] " off.</summary>
        string IScreenText.ScreenText
        {
            get
            {
                var text = VisibleText;
                var toggle = GetComponent<Toggle>() ?? transform.parent?.GetComponent<Toggle>();
                if (toggle == null || !toggle.isActiveAndEnabled || text.Length == 0) return text;
                return (toggle.isOn ? "[x] " : "[ ] ") + text;
            }
        }
        /// <summary>Visible: enabled, not transparent (color and cross-fade alpha), under an enabled canvas, not faded out by a canvas group.</summary>
        bool IScreenText.OnScreen
        {
            get
            {
                if (!isActiveAndEnabled || color.a <= 0f) return false;
                var cr = GetComponent<CanvasRenderer>();
                if (cr != null && cr.GetAlpha() <= 0f) return false;
                if (UIHierarchy.CanvasOf(gameObject) == null || UIHierarchy.UnderDisabledCanvas(gameObject)) return false;
                return UIHierarchy.GroupAlpha(gameObject) > 0f;
            }
        }

        public override string ToString() => m_Text;
    }

    /// <summary>A sprite on the UI, drawn simple, sliced, tiled or filled.</summary>
    public class Image : MaskableGraphic, ISerializationCallbackReceiver, ILayoutElement, ICanvasRaycastFilter
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] bool m_FillCenter = true;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [Range(0, 1)] [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_FillClockwise = true;
        [SerializeField] int m_FillOrigin;
        float m_AlphaHitTestMinimumThreshold;

        protected Image() { }

        public Sprite sprite { get => m_Sprite; set { if (ReferenceEquals(m_Sprite, value)) return; m_Sprite = value; SetAllDirty(); } }
        /// <summary>A sprite shown instead of sprite (the sprite-swap transition uses it); reads back the sprite shown.</summary>
        public Sprite overrideSprite { get => activeSprite; set { if (ReferenceEquals(m_OverrideSprite, value)) return; m_OverrideSprite = value; SetAllDirty(); } }
        Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;
        public Type type { get => m_Type; set { if (m_Type == value) return; m_Type = value; SetVerticesDirty(); } }

        public override Texture mainTexture
        {
            get
            {
                if (activeSprite != null && activeSprite.texture != null) return activeSprite.texture;
                if (m_Material != null && m_Material.mainTexture != null) return m_Material.mainTexture;
                return WhiteTexture;
            }
        }

        /// <summary>Sprite pixels per UI unit: the sprite's pixels per unit over the canvas's reference.</summary>
        public float pixelsPerUnit
        {
            get
            {
                float spritePpu = activeSprite != null ? activeSprite.pixelsPerUnit : 100f;
                float refPpu = canvas != null ? canvas.referencePixelsPerUnit : 100f;
                return refPpu > 0f ? spritePpu / refPpu : 1f;
            }
        }

        public virtual void OnBeforeSerialize() { }
        public virtual void OnAfterDeserialize()
        {
            if (m_FillOrigin < 0) m_FillOrigin = 0;
            m_FillAmount = Mathf.Clamp01(m_FillAmount);
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            if (activeSprite == null || m_Type != Type.Filled) { base.OnPopulateMesh(toFill); return; }
            // A filled image covers the filled part of its rect.
            var r = GetPixelAdjustedRect();
            if (m_FillMethod == FillMethod.Horizontal) r.width *= m_FillAmount;
            else if (m_FillMethod == FillMethod.Vertical) r.height *= m_FillAmount;
            toFill.Clear();
            if (m_FillAmount <= 0f) return;
            Color32 c = color;
            toFill.AddVert(new Vector3(r.xMin, r.yMin), c, Vector2.zero);
            toFill.AddVert(new Vector3(r.xMin, r.yMax), c, Vector2.up);
            toFill.AddVert(new Vector3(r.xMax, r.yMax), c, Vector2.one);
            toFill.AddVert(new Vector3(r.xMax, r.yMin), c, Vector2.right);
            toFill.AddTriangle(0, 1, 2);
            toFill.AddTriangle(2, 3, 0);
        }

        public virtual float minWidth => 0f;
        public virtual float minHeight => 0f;
        public virtual int layoutPriority => 0;
        public virtual float preferredWidth => activeSprite == null ? 0f : activeSprite.rect.width / pixelsPerUnit;
        public virtual float preferredHeight => activeSprite == null ? 0f : activeSprite.rect.height / pixelsPerUnit;

        /// <summary>With no alpha threshold every point of the rect takes the ray; a threshold of 1 or more refuses all.</summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            if (m_AlphaHitTestMinimumThreshold <= 0f) return true;
            if (m_AlphaHitTestMinimumThreshold > 1f) return false;
            return activeSprite != null;
        }
    }

    /// <summary>A texture on the UI.</summary>
    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        protected RawImage() { }

        public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetVerticesDirty(); SetMaterialDirty(); } }

        public override Texture mainTexture
        {
            get
            {
                if (m_Texture != null) return m_Texture;
                if (m_Material != null && m_Material.mainTexture != null) return m_Material.mainTexture;
                return WhiteTexture;
            }
        }
    }
}
