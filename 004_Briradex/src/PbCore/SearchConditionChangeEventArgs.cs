// The SearchConditionChanged message: which search condition and whether it is now pressed.
namespace PbCore
{
    /// <summary>
    /// Both values are set once in the constructor and have no setters, so every receiver reads
    /// what the sender passed.
    /// </summary>
    public class SearchConditionChangeEventArgs : MessageEventArgs
    {
        private readonly SearchConditionType m_searchConditionType;
        private readonly ConditionControlStatus m_conditionControlStatus;

        /// <summary>
        /// Neither value is checked; SearchConditionType has no members, so only a cast or default
        /// value can be passed here.
        /// </summary>
        public SearchConditionChangeEventArgs(SearchConditionType searchConditionType, ConditionControlStatus conditionControlStatus)
        {
            m_searchConditionType = searchConditionType;
            m_conditionControlStatus = conditionControlStatus;
        }

        public SearchConditionType SearchConditionType
        {
            get { return m_searchConditionType; }
        }

        public ConditionControlStatus ConditionControlStatus
        {
            get { return m_conditionControlStatus; }
        }
    }
}
