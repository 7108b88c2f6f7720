/*
 * Plain data holder for a font choice: a family name plus bold and italic flags, with no
 * validation and no change notification.
 */
namespace Briradex.PoolBar.Area.Preview
{
    public class FontsInfo
    {
        private string fontName;

        public string FontName
        {
            get { return fontName; }
            set { fontName = value; }
        }
        private bool isBold;

        public bool IsBold
        {
            get { return isBold; }
            set { isBold = value; }
        }
        private bool isItalic;

        public bool IsItalic
        {
            get { return isItalic; }
            set { isItalic = value; }
        }

    }
}
