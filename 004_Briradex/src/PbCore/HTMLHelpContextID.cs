// The help topics the pages open the help file at (HtmlHelp context numbers).
namespace PbCore
{
    public enum HTMLHelpContextID
    {
        MIDAS31 = 1,
        SelectTemplatePage,
        EditorStatePage,
        EditorStatePageTimeLine,
    }
}
