using System;
using PbCore;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// Creates the page of each stage, with the help topic of the stages that have one (those the
    /// old template and music views opened; the editor picks its own by its tab).
    /// </summary>
    public static class StateItemFactory
    {
        public static StateItem CreateStateItem(StateEnum state)
        {
            switch (state)
            {
                case StateEnum.Project:
                    return new ProjectStatePage();
                case StateEnum.Material:
                    return new MaterialStatePage();
                case StateEnum.Template:
                    return new TemplateStatePage { HelpID = HTMLHelpContextID.SelectTemplatePage };
                case StateEnum.BGM:
                    return new BGMStatePage { HelpID = HTMLHelpContextID.MIDAS31 };
                case StateEnum.Preview:
                    return new PreviewStatePage();
                case StateEnum.Edit:
                    return new EditorStatePage();
                default:
                    throw new ArgumentOutOfRangeException("state", state, "No page belongs to this state.");
            }
        }
    }
}
