using System;

namespace PbCore
{
    /// <summary>
    /// A title of a template (main title, ending) or the caption of a scene.
    /// </summary>
    public interface ITitle
    {
        string DefaultFont { get; }
        string Description { get; set; }
        string Font { get; set; }
        TitleEx TitleEx { get; }
        long TitleType { get; }
    }

    /// <summary>
    /// The plain title: text, font and the extended settings with their defaults.
    /// </summary>
    public class Title : ITitle
    {
        public const long TYPE_MAINTITLE = 0L;
        public const long TYPE_ENDING = 1L;
        public const long TYPE_COMMENT = 2L;

        private TitleEx m_TitleEx = new TitleEx();

        public Title(long titleType, string description, string defaultFont)
        {
            TitleType = titleType;
            Description = description;
            DefaultFont = defaultFont;
            Font = defaultFont;
        }

        public string DefaultFont { get; private set; }
        public string Description { get; set; }
        public string Font { get; set; }
        public long TitleType { get; private set; }

        public TitleEx TitleEx
        {
            get { return m_TitleEx; }
        }

        public Title Clone()
        {
            Title copy = new Title(TitleType, Description, DefaultFont);
            TitleEx ex = m_TitleEx;
            copy.m_TitleEx.SetDefaults(ex.DefaultIsBold, ex.DefaultIsItalic, ex.DefaultIsOver, ex.DefaultTextSize, ex.DefaultTextColor, ex.EdgeColor, ex.DefaultShadowColor);
            copy.CopyFrom(this);
            return copy;
        }

        /// <summary>
        /// Takes text, font and every setting of the other title (its defaults stay).
        /// </summary>
        public void CopyFrom(ITitle other)
        {
            Description = other.Description;
            CopyFont(other, FontInfoType.All);
        }

        /// <summary>
        /// Takes one font setting (or all of them) from the other title.
        /// </summary>
        public void CopyFont(ITitle other, FontInfoType type)
        {
            TitleEx src = other.TitleEx;
            bool all = FontInfoType.All == type;
            if (all || FontInfoType.FontName == type)
            {
                Font = other.Font;
            }
            if (all || FontInfoType.Bold == type)
            {
                m_TitleEx.IsBold = src.IsBold;
            }
            if (all || FontInfoType.Italic == type)
            {
                m_TitleEx.IsItalic = src.IsItalic;
            }
            if (all || FontInfoType.FontSize == type)
            {
                m_TitleEx.TextSize = src.TextSize;
            }
            if (all || FontInfoType.FontColor == type)
            {
                m_TitleEx.TextColor = src.TextColor;
            }
            if (all || FontInfoType.ShadowColor == type)
            {
                m_TitleEx.ShadowColor = src.ShadowColor;
            }
            if (all)
            {
                m_TitleEx.IsOver = src.IsOver;
                m_TitleEx.EdgeColor = src.EdgeColor;
            }
        }
    }

    /// <summary>
    /// Extended title settings. Colours are ABGR values (see ColorEntry); the Default* values are
    /// what the template gave, used by Reset.
    /// </summary>
    public class TitleEx
    {
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsOver { get; set; }
        public ulong TextSize { get; set; }
        public ulong TextColor { get; set; }
        public ulong EdgeColor { get; set; }
        public ulong ShadowColor { get; set; }

        public bool DefaultIsBold { get; private set; }
        public bool DefaultIsItalic { get; private set; }
        public bool DefaultIsOver { get; private set; }
        public ulong DefaultTextSize { get; private set; }
        public ulong DefaultTextColor { get; private set; }
        public ulong DefaultShadowColor { get; private set; }

        /// <summary>
        /// Sets the defaults and the current values alike.
        /// </summary>
        public void SetDefaults(bool bold, bool italic, bool over, ulong textSize, ulong textColor, ulong edgeColor, ulong shadowColor)
        {
            DefaultIsBold = IsBold = bold;
            DefaultIsItalic = IsItalic = italic;
            DefaultIsOver = IsOver = over;
            DefaultTextSize = TextSize = textSize;
            DefaultTextColor = TextColor = textColor;
            DefaultShadowColor = ShadowColor = shadowColor;
            EdgeColor = edgeColor;
        }
    }
}
