using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using PbResource;

namespace PbApplication
{
    /// <summary>
    /// Command options
    /// </summary>
    [Flags]
    public enum CommandOption
    {
        /// <summary>
        /// UnKnown is -1; the rest number from 0 in declaration order, Material 0 through ShopDemo
        /// 7.
        /// </summary>
        UnKnown = -1,
        Material,
        Directory,
        Project,
        Input,
        Quit,
        TempProject,
        DeleteProject,
        ShopDemo
    }
    public interface ICommandLineCmd
    {
        /// <summary>
        /// CommandValue is typed as object, so a receiver casts it to the type that goes with
        /// CommandOption.
        /// </summary>
        ICommandLineParameter Parameter
        {
            get;
        }

        CommandOption CommandOption
        {
            get;
        }
    }

    /// <summary>
    /// Interface for unifying for message receiving
    /// </summary>
    public interface ICommandReceiver
    {
        /// <summary>
        /// Receives the manager together with the full collection of parsed commands.
        /// </summary>
        void ReceiveCommand(CommandLineMgr commandLineMgr,
                            Collection<ICommandLineCmd> commandCollection);

        bool CanReceiveCommand { get; }

        /// <summary>
        /// Settable, unlike the other members of this interface.
        /// </summary>
        CommandOption FirstStarstOption
        {
            get;
            set;
        }
    }

    /// <summary>
    /// PELVOVAN Original Startup result
    /// </summary>
    public enum PELVOVANOriginalResault
    {
        /// <summary>
        /// Only StartUpFail is negative; Cancel, ConfigureFail and ReStartUp are all positive, so a
        /// sign test cannot tell those apart from each other.
        /// </summary>
        Success = 0,        // Success
        StartUpFail = -1,   // Startup lauch fail Exception
        Cancel = 1,         // Startup Cancel Exception
        ConfigureFail = 2,  // When setup configuration is error
        ReStartUp = 3       // State of need resrart Application
    }

    public interface ICommandLineParameter
    {
        object CommandValue
        {
            get;
        }
    }

    /// <summary>
    /// As a struct, an unset instance has FileName null and IsDeleteProject false.
    /// </summary>
    public struct TempProjectParameterArgs
    {
        public string FileName;
        public bool IsDeleteProject;
    }
}
