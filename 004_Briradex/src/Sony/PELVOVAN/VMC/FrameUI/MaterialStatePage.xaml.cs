using System;
using System.Windows.Controls;
using PbCore;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// The Material stage: the material pool (MaterialArea, with its add-material overlay and
    /// material preview) and the way on to the templates. Materials handed over from the command
    /// line arrive as the AddMaterial command. While the overlay or a preview is open the stage
    /// cannot be left.
    /// </summary>
    public partial class MaterialStatePage : UserControl, StateItem, ILocation, IDisposable, UIInterCmd
    {
        private FlickDirection m_Location;
        private HTMLHelpContextID m_HelpID;
        private bool m_IsOverlayOpen = false;

        public MaterialStatePage()
        {
            InitializeComponent();
            // The item styles (with their templates) come from the main window's style dictionary.
            materialArea.MaterialList.SetResourceReference(ItemsControl.ItemContainerStyleSelectorProperty, "MaterialStyleSelector");
            materialArea.clickEvent += OnOverlayOpening;
            materialArea.closeEvent += OnOverlayClosed;
        }

        public event BackgroundChanged OnSetMainFrameBackground;

        public event SetFlickable OnSetFlickable;

        public event FlickTo OnFlickTo;

        public event RaiseCommandDelegate RaiseCommandEvent;

        public FlickDirection Location
        {
            get { return m_Location; }
            set { m_Location = value; }
        }

        public HTMLHelpContextID HelpID
        {
            get { return m_HelpID; }
            set { m_HelpID = value; }
        }

        public void PrepareData()
        {
        }

        public void OnEnter(StateEnum oldState)
        {
            // Loaded registers the shortcuts the first time; later entries register them again
            // after OnLeave removed them.
            if (materialArea.IsLoaded)
            {
                materialArea.OnIsShortKeyabledChanged();
            }
            materialArea.SetDefaultItem();
        }

        public void OnAnimationEnded(StateEnum oldState)
        {
        }

        public bool OnLeaving(StateEnum nextState)
        {
            return !m_IsOverlayOpen;
        }

        public void OnLeave(StateEnum newState)
        {
            materialArea.Unregistshortkey(null, null);
        }

        public bool HandleCommand(UIInterCmdArgs args)
        {
            if (args != null && args.CmdType == CommandType.AddMaterial)
            {
                MaterialArrayList files = args.Param as MaterialArrayList;
                if (files != null && files.Count > 0)
                {
                    materialArea.ShowAddMaterialProgress(files);
                }
            }
            return true;
        }

        public void Dispose()
        {
            SimpleLog.LogNormal("Material");
            materialArea.clickEvent -= OnOverlayOpening;
            materialArea.closeEvent -= OnOverlayClosed;
            materialArea.Dispose();
        }

        private void OnOverlayOpening()
        {
            m_IsOverlayOpen = true;
        }

        private void OnOverlayClosed()
        {
            m_IsOverlayOpen = false;
        }

        private void FlickToTemplate(object sender, System.Windows.RoutedEventArgs e)
        {
            if (OnFlickTo != null)
            {
                OnFlickTo(StateEnum.Template);
            }
        }
    }
}
