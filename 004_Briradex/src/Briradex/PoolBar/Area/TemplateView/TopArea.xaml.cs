// The head of the template and music views: the title, the explanation under it and the help
// button, which opens help at the page's topic.
using System;
using System.Windows;
using System.Windows.Controls;
using PbCore;

namespace Briradex.PoolBar.Area.TemplateView
{
    public partial class TopArea : UserControl
    {
        private ICHMHelp m_Help;

        public TopArea()
        {
            InitializeComponent();
        }

        public string MainLabelContent
        {
            set { mainLabel.Text = value; }
        }

        public string SubLabelContent
        {
            set { subLabel.Text = value; }
        }

        public HTMLHelpContextID HTMLHelpContextID { get; set; }

        public void Dispose()
        {
            helpButton.Click -= OnHelpClick;
            m_Help = null;
        }

        private void OnHelpClick(object sender, RoutedEventArgs e)
        {
            if (null == m_Help)
            {
                m_Help = CHMHelpManager.GetVMStoryHelpCHM();
            }
            if (null != m_Help)
            {
                Window window = Window.GetWindow(this);
                m_Help.CallerHwnd = null == window ? IntPtr.Zero : WindowHandleGetter.GetWindowHandle(window);
                m_Help.ContextID = HTMLHelpContextID;
                try
                {
                    m_Help.Show();
                }
                catch (Exception ex)
                {
                    // As the main window's help: a missing help file is logged.
                    SimpleLog.LogError(ex.Message);
                }
            }
        }
    }
}
