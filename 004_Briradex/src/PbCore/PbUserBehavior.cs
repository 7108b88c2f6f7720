namespace PbCore
{
    /// <summary>
    /// Usage-report ids grouped by where the behaviour happens; sent through the helper facade.
    /// </summary>
    public static class PbUserBehavior
    {
        public static class BehaviorIdCheckUtil
        {
            public static class BehaviorEventId
            {
                public enum VMCEvent : uint
                {
                    // The movie settings are done and the timeline is made next.
                    SettingComplete = 22,
                }
            }
        }
    }
}
