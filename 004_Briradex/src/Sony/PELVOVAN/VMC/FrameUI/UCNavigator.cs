using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// The stage bar at the top of the main window: one button per stage of the left-right
    /// sequence. A button shows while its stage item IsVisible, can be pressed while it
    /// IsClickable, and asks for its stage through NavigateToState. The current stage is bold.
    /// </summary>
    public class UCNavigator : UserControl
    {
        private readonly StackPanel m_Panel = new StackPanel();
        private readonly ObservableCollection<SequencedItem> m_SourceItems = new ObservableCollection<SequencedItem>();

        public UCNavigator()
        {
            m_Panel.Orientation = Orientation.Horizontal;
            this.Content = m_Panel;
            // The main window docks it last in its top dock, which stretches the last child over
            // the rest of the window; kept at its own height it leaves the pages below free.
            this.VerticalAlignment = VerticalAlignment.Top;
        }

        public event FlickTo NavigateToState;

        public ObservableCollection<SequencedItem> SourceItems
        {
            get { return m_SourceItems; }
        }

        /// <summary>
        /// Builds the buttons from SourceItems.
        /// </summary>
        public void InitItems()
        {
            m_Panel.Children.Clear();
            foreach (SequencedItem item in m_SourceItems)
            {
                Button button = new Button();
                button.Name = "navi" + item.State;
                button.Content = GetStageName(item.State);
                button.Tag = item.State;
                button.DataContext = item;
                button.Margin = new Thickness(0, 0, 10, 0);
                button.SetBinding(UIElement.IsEnabledProperty, new Binding("IsClickable"));
                button.SetBinding(UIElement.VisibilityProperty, new Binding("IsVisible") { Converter = new BooleanToVisibilityConverter() });
                button.Click += this.OnClickItem;
                m_Panel.Children.Add(button);
            }
        }

        /// <summary>
        /// The indexes count from Begin (0).
        /// </summary>
        public void OnStateChanged(int oldIndex, int newIndex)
        {
            foreach (Button button in m_Panel.Children)
            {
                bool isCurrent = (int)(StateEnum)button.Tag - (int)StateEnum.Begin == newIndex;
                button.FontWeight = isCurrent ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        private void OnClickItem(object sender, RoutedEventArgs e)
        {
            if (this.NavigateToState != null)
            {
                this.NavigateToState((StateEnum)((Button)sender).Tag);
            }
        }

        private static string GetStageName(StateEnum state)
        {
            switch (state)
            {
                case StateEnum.Project:
                    return "Project";
                case StateEnum.Material:
                    return "Material";
                case StateEnum.Template:
                    return "Template";
                case StateEnum.BGM:
                    return "Music";
                case StateEnum.Preview:
                    return "Preview";
                default:
                    return "Edit";
            }
        }
    }
}
