namespace PbApplication
{
    /// <summary>
    /// Runs the start-up checkers in CheckerType order and turns the first failure into the start
    /// result: a missing or too old exporter is a set-up fault (ConfigureFail), any other failed
    /// check a failed start (StartUpFail). The MVC licence checker never fails the start; it only
    /// records whether the licence is present.
    /// </summary>
    public class PoolBarCheckerMgr
    {
        private readonly IAppChecker[] m_checkers;
        private CheckerType m_failedChecker = CheckerType.UnKnown;

        public PoolBarCheckerMgr()
            : this(new VCExporterChecker(), new VCExporterVersionChecker(), new WindowScreenChecker(), new MVCLisenceChecker())
        {
        }

        public PoolBarCheckerMgr(params IAppChecker[] checkers)
        {
            m_checkers = checkers;
        }

        /// <summary>
        /// The checker that failed in the last Check, or UnKnown.
        /// </summary>
        public CheckerType FailedChecker
        {
            get { return m_failedChecker; }
        }

        /// <summary>
        /// Stops at the first failed checker; the later ones do not run.
        /// </summary>
        public PELVOVANOriginalResault Check()
        {
            m_failedChecker = CheckerType.UnKnown;
            foreach (IAppChecker checker in m_checkers)
            {
                if (!checker.Check())
                {
                    m_failedChecker = checker.CheckerType;
                    return ResultOf(checker.CheckerType);
                }
            }
            return PELVOVANOriginalResault.Success;
        }

        private static PELVOVANOriginalResault ResultOf(CheckerType checkerType)
        {
            switch (checkerType)
            {
                case CheckerType.VCExporterChecker:
                case CheckerType.VCExporterVersionChecker:
                    return PELVOVANOriginalResault.ConfigureFail;
                default:
                    return PELVOVANOriginalResault.StartUpFail;
            }
        }
    }
}
