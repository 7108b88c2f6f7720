/*
 * Checker kinds and page values, plus IAppChecker: each checker names its CheckerType and answers
 * Check with a bool.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PbApplication
{
    [Flags]
    public enum CheckerType
    {
        UnKnown = -1,
        /// <summary>
        /// Values count up by one from 0 to MVCLisenceChecker at 8.
        /// </summary>
        DifferentUserChecker = 0,
        GuestChecker,
        PELVOVANChecker,
        VCExporterChecker,
        VCExporterVersionChecker,
        MakingTimelineChecker,
        WindowScreenChecker,
		SystemDPIChecker,
        MVCLisenceChecker
    }

    public enum DisplayPage
    {
        All = -1,
        /// <summary>
        /// Each page value is a distinct power of two.
        /// </summary>
        GroupInfoAnalysis = 8,
        AnimationAnalysis = 16,
        StillPictureAnalysis = 32,
        MusicAnalysis = 64
    }

    public interface IAppChecker
    {
        bool Check();
        CheckerType CheckerType
        {
            get;
        }
    }
}
