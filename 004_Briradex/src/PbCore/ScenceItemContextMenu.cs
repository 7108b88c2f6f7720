// The context menu of a scene in a story board: Play, and Scene Adjust (left out where the story
// board has no adjusting, and disabled for items that cannot be adjusted, such as titles).
using System.Windows;
using System.Windows.Controls;

namespace PbCore
{
    public class ScenceItemContextMenu : ContextMenu
    {
        private readonly MenuItem m_PlayMenu = new MenuItem();
        private readonly MenuItem m_ScenceAdjustMenu = new MenuItem();

        public event RoutedEventHandler PlayMenuClick;
        public event RoutedEventHandler ScenceAdjustMenuClick;

        public ScenceItemContextMenu()
        {
            m_PlayMenu.Header = "Play";
            m_ScenceAdjustMenu.Header = "Scene Adjust";
            m_PlayMenu.Click += OnPlayMenuClick;
            m_ScenceAdjustMenu.Click += OnScenceAdjustMenuClick;
            Items.Add(m_PlayMenu);
            Items.Add(m_ScenceAdjustMenu);
        }

        public void SetADJButtonEnable(bool isEnable)
        {
            m_ScenceAdjustMenu.IsEnabled = isEnable;
        }

        public void SetStoryBoardUIType(StoryBoardUIEnum uiType)
        {
            m_ScenceAdjustMenu.Visibility = StoryBoardUIEnum.Area_TrimLine == uiType ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnPlayMenuClick(object sender, RoutedEventArgs e)
        {
            if (null != PlayMenuClick)
            {
                PlayMenuClick(this, e);
            }
        }

        private void OnScenceAdjustMenuClick(object sender, RoutedEventArgs e)
        {
            if (null != ScenceAdjustMenuClick)
            {
                ScenceAdjustMenuClick(this, e);
            }
        }
    }
}
