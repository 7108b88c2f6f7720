// A button with two looks chosen by ChangeStatus (for example play/pause or expand/close). The
// content shown is NormalContent or CloseContent.
using System.Windows;
using System.Windows.Controls;

namespace PbControls
{
    public class ChangeButtonBase : Button
    {
        /// <summary>
        /// All three properties share OnLookChanged, so the shown content is worked out again
        /// whenever the status or either content changes.
        /// </summary>
        public static readonly DependencyProperty ChangeStatusProperty =
            DependencyProperty.Register("ChangeStatus", typeof(ChangeStatus), typeof(ChangeButtonBase),
            new FrameworkPropertyMetadata(ChangeStatus.Normal, OnLookChanged));

        public static readonly DependencyProperty NormalContentProperty =
            DependencyProperty.Register("NormalContent", typeof(object), typeof(ChangeButtonBase),
            new FrameworkPropertyMetadata(null, OnLookChanged));

        public static readonly DependencyProperty CloseContentProperty =
            DependencyProperty.Register("CloseContent", typeof(object), typeof(ChangeButtonBase),
            new FrameworkPropertyMetadata(null, OnLookChanged));

        public ChangeStatus ChangeStatus
        {
            get { return (ChangeStatus)GetValue(ChangeStatusProperty); }
            set { SetValue(ChangeStatusProperty, value); }
        }

        public object NormalContent
        {
            get { return GetValue(NormalContentProperty); }
            set { SetValue(NormalContentProperty, value); }
        }

        public object CloseContent
        {
            get { return GetValue(CloseContentProperty); }
            set { SetValue(CloseContentProperty, value); }
        }

        private static void OnLookChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChangeButtonBase button = (ChangeButtonBase)d;
            // Close picks CloseContent and any other status picks NormalContent.
            object look = ChangeStatus.Close == button.ChangeStatus ? button.CloseContent : button.NormalContent;
            // When the content for the current status is null, Content is left unchanged, so the
            // button keeps showing whatever it showed before.
            if (null != look)
            {
                button.Content = look;
            }
        }
    }
}
