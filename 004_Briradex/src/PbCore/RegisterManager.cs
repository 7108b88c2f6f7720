namespace PbCore
{
    /// <summary>
    /// Gives access to the registry reader/writer.
    /// </summary>
    public static class RegisterManager
    {
        private static readonly RegisterEntry s_regEntry = new RegisterEntry();

        public static RegisterEntry RegEntry
        {
            get { return s_regEntry; }
        }
    }
}
