using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace PbApplication
{
    /// <summary>
    /// Turns a command line (the program's own, or one a second start handed over) into one
    /// command per argument and hands the batch to the receiver. The switches /input, /tmp and
    /// /delete must come first and take the rest of the line: the builder reads their paths from
    /// the whole list, so only the switch itself is built then.
    /// </summary>
    public class CommandLineMgr
    {
        private static readonly string[] LINE_SWITCHES = { "/input", "/tmp", "/delete" };

        private ICommandReceiver m_receiver;
        private readonly Collection<ICommandLineCmd> m_commands = new Collection<ICommandLineCmd>();
        private CommandOption m_currentCommandOption = CommandOption.UnKnown;

        public CommandLineMgr(ICommandReceiver receiver)
        {
            m_receiver = receiver;
        }

        public ICommandReceiver Receiver
        {
            get { return m_receiver; }
            set { m_receiver = value; }
        }

        /// <summary>
        /// The kind of the batch: the option of its first command, where a folder or an unknown
        /// file counts as material (the receiver adds those within a material batch).
        /// </summary>
        public CommandOption CurrentCommandOption
        {
            get { return m_currentCommandOption; }
        }

        /// <summary>
        /// Replaces the batch by the commands of the arguments; arguments that fail their check
        /// give no command.
        /// </summary>
        public CommandOption Collect(IList<string> arguments)
        {
            m_commands.Clear();
            m_currentCommandOption = CommandOption.UnKnown;
            if (arguments == null || arguments.Count == 0)
            {
                return m_currentCommandOption;
            }

            ReadOnlyCollection<string> args = new ReadOnlyCollection<string>(arguments);
            if (IsLineSwitch(args[0]))
            {
                // A switch with nothing after it names no file.
                if (args.Count > 1)
                {
                    Add(CommandBuilder.BuildMaterialCommand(args[0], args));
                }
            }
            else
            {
                foreach (string argument in args)
                {
                    Add(CommandBuilder.BuildMaterialCommand(argument, args));
                }
            }

            if (m_commands.Count > 0)
            {
                m_currentCommandOption = m_commands[0].CommandOption;
                if (CommandOption.Directory == m_currentCommandOption || CommandOption.UnKnown == m_currentCommandOption)
                {
                    m_currentCommandOption = CommandOption.Material;
                }
            }
            return m_currentCommandOption;
        }

        /// <summary>
        /// The program's own command line: the receiver learns the first option, then gets the
        /// batch.
        /// </summary>
        public void Start(IList<string> arguments)
        {
            Collect(arguments);
            if (null != m_receiver)
            {
                m_receiver.FirstStarstOption = m_currentCommandOption;
            }
            Submit();
        }

        /// <summary>
        /// A command line handed over by a second start.
        /// </summary>
        public void Receive(IList<string> arguments)
        {
            Collect(arguments);
            Submit();
        }

        /// <summary>
        /// Hands the batch to the receiver; false when there is nothing to hand or no receiver
        /// takes it.
        /// </summary>
        public bool Submit()
        {
            if (m_commands.Count == 0 || null == m_receiver || !m_receiver.CanReceiveCommand)
            {
                return false;
            }
            m_receiver.ReceiveCommand(this, m_commands);
            return true;
        }

        /// <summary>
        /// Arguments naming an existing file or folder are made full paths, because the program
        /// works from its own folder; the switch words (Input to ShopDemo) stay as they are, though
        /// a file or folder of that name may exist.
        /// </summary>
        public static string[] ToFullPaths(IList<string> args)
        {
            string[] result = new string[args.Count];
            for (int i = 0; i < args.Count; i++)
            {
                bool isPath = CommandOption.Input > CommandBuilder.GetCommandOption(args[i]) && (File.Exists(args[i]) || Directory.Exists(args[i]));
                result[i] = isPath ? Path.GetFullPath(args[i]) : args[i];
            }
            return result;
        }

        private void Add(ICommandLineCmd command)
        {
            if (null != command)
            {
                m_commands.Add(command);
            }
        }

        private static bool IsLineSwitch(string argument)
        {
            foreach (string lineSwitch in LINE_SWITCHES)
            {
                if (string.Equals(lineSwitch, argument, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
