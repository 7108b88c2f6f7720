using System.ComponentModel;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// One stage in the stage sequence. Each item is built with the item to its right, becomes
    /// that item's left neighbour, and registers itself in SequencedItemDictionary under its
    /// state (a later item of the same state replaces an earlier one). The navigator binds to
    /// IsVisible and IsClickable.
    /// </summary>
    public class SequencedItem : INotifyPropertyChanged
    {
        private bool m_IsClickable;
        private bool m_IsVisible;
        private bool m_IsReachable;

        protected SequencedItem(StateEnum state, SequencedItem rightItem, FlickDirection reachableDirection)
        {
            State = state;
            ReachableDirection = reachableDirection;
            // None only marks the ends of the sequence; it can never be flicked to.
            m_IsReachable = state != StateEnum.None;
            RightItem = rightItem;
            if (rightItem != null)
            {
                rightItem.LeftItem = this;
            }
            SequencedItemDictionary.Instance[state] = this;
        }

        public StateEnum State { get; private set; }

        /// <summary>
        /// Where the page sits relative to the previous page in the flick box: Right for the
        /// stages in the left-right chain, Down for a page hanging below another.
        /// </summary>
        public FlickDirection ReachableDirection { get; private set; }

        public SequencedItem LeftItem { get; private set; }

        public SequencedItem RightItem { get; private set; }

        public SequencedItem UpItem { get; set; }

        public SequencedItem DownItem { get; set; }

        public bool IsClickable
        {
            get { return m_IsClickable; }
            set { if (m_IsClickable != value) { m_IsClickable = value; OnPropertyChanged("IsClickable"); } }
        }

        public bool IsVisible
        {
            get { return m_IsVisible; }
            set { if (m_IsVisible != value) { m_IsVisible = value; OnPropertyChanged("IsVisible"); } }
        }

        public bool IsReachable
        {
            get { return m_IsReachable; }
            set { if (m_IsReachable != value) { m_IsReachable = value; OnPropertyChanged("IsReachable"); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
