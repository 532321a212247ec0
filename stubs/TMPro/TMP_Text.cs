// Stand-in for TextMesh Pro: TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_FontAsset and text enums. Not the real library.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum FontWeight { Thin = 100, ExtraLight = 200, Light = 300, Regular = 400, Medium = 500, SemiBold = 600, Bold = 700, Heavy = 800, Black = 900 }

    [Flags]
    public enum FontStyles
    {
        Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32,
        Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512,
    }

    /// <summary>Horizontal part in the low byte (Left 1, Center 2, Right 4, Justified 8, Flush 16, Geometry 32), vertical part above (Top 256, Middle 512, Bottom 1024, Baseline 2048, Midline 4096, Capline 8192).</summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 290,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 546,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1058,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2082,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4130,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8226,
        Converted = 65535,
    }

    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }

    public abstract class TMP_Asset : ScriptableObject { }

    /// <summary>A font: no glyphs, only a name (text metrics are computed from fontSize, see TMP_Text).</summary>
    public class TMP_FontAsset : TMP_Asset { }

    /// <summary>
    /// Text component: state only, nothing is drawn. Sizes are computed from the visible characters (rich-text tags
    /// removed when richText is on): every character is CharacterWidthEm × fontSize wide (× BoldWidthFactor when
    /// bold), and a line is LineHeightEm × fontSize high.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        public const float CharacterWidthEm = 0.5f;
        public const float LineHeightEm = 1.2f;
        public const float BoldWidthFactor = 1.1f;
        private static readonly Regex s_Tag = new Regex(@"<\/?[a-zA-Z#][^<>]*>", RegexOptions.Compiled);

        private string m_Text = string.Empty;
        private float m_FontSize = 36f;

        public virtual string text
        {
            get => m_Text;
            set
            {
                value ??= string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public void SetText(string sourceText, bool syncTextInputBox = true) => text = sourceText;

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        public TMP_FontAsset font { get; set; }
        public Material fontSharedMaterial { get; set; }
        public float fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; SetLayoutDirty(); } }
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        /// <summary>
        /// Auto sizing is only stored here: fontSize is never moved between fontSizeMin and
        /// fontSizeMax, unlike TextMesh Pro, which picks a size in that range to fit the rect.
        /// </summary>
        public bool enableAutoSizing { get; set; }
        public FontStyles fontStyle { get; set; } = FontStyles.Normal;
        public FontWeight fontWeight { get; set; } = FontWeight.Regular;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool richText { get; set; } = true;
        public bool enableWordWrapping { get; set; } = true;
        public TextOverflowModes overflowMode { get; set; } = TextOverflowModes.Overflow;
        public int maxVisibleCharacters { get; set; } = 99999;
        public int maxVisibleLines { get; set; } = 99999;
        public float characterSpacing { get; set; }
        public float lineSpacing { get; set; }

        /// <summary>
        /// The body is empty, so nothing is rebuilt and no text info is produced, unlike TextMesh
        /// Pro, which regenerates the mesh and its textInfo here.
        /// </summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }

        /// <summary>The text as displayed: tags removed when richText is on.</summary>
        public string GetParsedText() => richText ? s_Tag.Replace(m_Text, string.Empty) : m_Text;

        private bool IsBold => (fontStyle & FontStyles.Bold) != 0 || fontWeight >= FontWeight.Bold;
        private float CharWidth => fontSize * CharacterWidthEm * (IsBold ? BoldWidthFactor : 1f) + characterSpacing * 0.01f * fontSize;
        private float LineHeight => fontSize * LineHeightEm + lineSpacing * 0.01f * fontSize;

        public Vector2 GetPreferredValues() => GetPreferredValues(m_Text, float.PositiveInfinity, float.PositiveInfinity);
        public Vector2 GetPreferredValues(string text) => GetPreferredValues(text, float.PositiveInfinity, float.PositiveInfinity);
        public Vector2 GetPreferredValues(float width, float height) => GetPreferredValues(m_Text, width, height);

        /// <summary>Width of the longest line and height of all lines; with word wrapping and a finite width, lines are broken at that width.</summary>
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            // Sizes come from fixed em constants and a character count, and wrapping breaks after
            // a whole number of characters rather than at word boundaries; TextMesh Pro measures
            // each glyph from the font asset and wraps at spaces. Example: fontSize 36 gives 18
            // units per character, so width 100 fits 5 per line, a 12-character line counts as
            // (12+4)/5 = 3 lines, and the result is 90 by 129.6.
            var visible = richText ? s_Tag.Replace(text ?? string.Empty, string.Empty) : (text ?? string.Empty);
            if (visible.Length == 0) return Vector2.zero;
            float cw = CharWidth;
            int perLine = enableWordWrapping && !float.IsInfinity(width) && width > 0f ? Mathf.Max(1, Mathf.FloorToInt(width / Mathf.Max(cw, 0.0001f))) : int.MaxValue;
            int lines = 0, longest = 0;
            foreach (var raw in visible.Split('\n'))
            {
                var line = raw.TrimEnd('\r');
                int len = Math.Min(line.Length, maxVisibleCharacters);
                int wrapped = Math.Max(1, (len + perLine - 1) / Math.Max(1, perLine));
                if (perLine == int.MaxValue) wrapped = 1;
                lines += wrapped;
                longest = Math.Max(longest, Math.Min(len, perLine));
            }
            lines = Math.Min(lines, maxVisibleLines);
            return new Vector2(longest * cw, lines * LineHeight);
        }

        public virtual float preferredWidth => GetPreferredValues(m_Text).x;
        public virtual float preferredHeight
        {
            get
            {
                var rt = rectTransform;
                float w = rt != null && rt.rect.width > 0f ? rt.rect.width : float.PositiveInfinity;
                return GetPreferredValues(m_Text, w, float.PositiveInfinity).y;
            }
        }
        public virtual float minWidth => 0f;
        public virtual float minHeight => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>The world-space variant; same state as the UI one.</summary>
    public class TextMeshPro : TMP_Text { }
}
