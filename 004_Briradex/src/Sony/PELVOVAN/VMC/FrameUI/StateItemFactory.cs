using System;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// Creates the page of each stage.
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
                    return new TemplateStatePage();
                case StateEnum.BGM:
                    return new BGMStatePage();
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
