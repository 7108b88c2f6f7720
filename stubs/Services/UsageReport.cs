// Stand-in for the maker's usage-report (KPI) service behind the helper facade's
// SubmitEventEntry / SubmitEventTemplateEntry: each report is appended to UsageReport.log in the
// per-user data folder (StandInStore) instead of being sent.
namespace Briradex.Stubs
{
    public static class UsageReport
    {
        public const string LOG_NAME = "UsageReport.log";

        public static void Submit(string kind, uint eventId, string text)
        {
            StandInStore.AppendLog(LOG_NAME, kind, eventId, text ?? string.Empty);
        }
    }
}
