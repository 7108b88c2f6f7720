/*
 * Turns one command-line value into a command object. GetCommandOption classifies the value by
 * testing the quit, input, temp and delete switches first and then treating it as a path to a
 * supported media file, a project or a folder. BuildMaterialCommand then validates the value with
 * CommandBuildChecker and builds the matching command with its parameter. Switch-style options
 * read their operands from a ReadOnlyCollection<string> passed as args[0], whose element 0 is the
 * switch itself. When classification or validation fails, null is returned, so callers must handle
 * a missing command.
 */
using System.Collections.ObjectModel;
using System.Collections;
using System;
using PbCore;
using System.IO;

namespace PbApplication
{
    public static class CommandBuilder
    {
        /// <summary>
        /// Callers choosing Input, TempProject or DeleteProject must pass at least one argument,
        /// because args[0] is read before any check; other options ignore args. commandValue is
        /// used here exactly as given, because the current-directory join in GetCommandOption
        /// changes only that method's own copy of the string.
        /// </summary>
        public static ICommandLineCmd BuildMaterialCommand(string commandValue, params object[] args)
        {
            CommandOption commandOption = GetCommandOption(commandValue);
            ICommandLineCmd commandLineCmd = null;


            switch (commandOption)
            {
                case CommandOption.Quit:
                    commandLineCmd = new QuitCommand();
                    break;
                case CommandOption.Input:
                    // Starting at index 1 skips the switch, and each later entry that passes the
                    // Input check is kept. A null collection builds nothing, but a collection
                    // whose paths all fail still yields an InputCommand with an empty list.
                    ReadOnlyCollection<string> strInternalList = args[0] as ReadOnlyCollection<string>;
                    ArrayList strList = new ArrayList();
                    if (strInternalList != null)
                    {
                        for (int i = 1; i < strInternalList.Count; i++)
                        {
                            if(CommandBuildChecker.Check(strInternalList[i], CommandOption.Input))
                            {
                                strList.Add(strInternalList[i]);
                            }
                        }
                        commandLineCmd = new InputCommand(new InputParameter(strList));
                    }
                    break;
                case CommandOption.Material:
                    if (CommandBuildChecker.Check(commandValue, CommandOption.Material))
                        commandLineCmd = new MaterialCommand(new MaterialParameter(commandValue));
                    break;
                case CommandOption.Directory:
                    if (CommandBuildChecker.Check(commandValue, CommandOption.Directory))
                    {
                        FileFinder find = new FileFinder();
                        // Only the top level of the folder is scanned, for pictures and videos
                        // (FileFinder finds music too); a folder with none yields no command.
                        find.FoundFile(new string[] { commandValue }, DirectoryLevel.Single);
                        MaterialArrayList files = new MaterialArrayList();
                        foreach (string file in find.MaterialList)
                        {
                            if (FileChecker.IsOfType(file, FileType.SupportFile))
                                files.Add(file);
                        }
                        if (files.Count > 0)
                            commandLineCmd = new DirectoryCommand(new DirectoryParameter(files));
                    }
                    break;
                case CommandOption.Project:
                    if (CommandBuildChecker.Check(commandValue, CommandOption.Project))
                        commandLineCmd = new ProjectCommand(new ProjectParameter(commandValue));
                    break;
                case CommandOption.TempProject:
                    ReadOnlyCollection<string> strList2 = args[0] as ReadOnlyCollection<string>;
                    TempProjectParameterArgs tempProjectParameterArgs = new TempProjectParameterArgs();
                    if (strList2 != null)
                    {
                        tempProjectParameterArgs.IsDeleteProject = false;
                        // With three or more entries the path is read from index 2 and the project
                        // is flagged for deletion, e.g. ["/tmp", a, p] gives FileName p and
                        // IsDeleteProject true. Exactly two entries read the path from index 1 and
                        // leave the flag false.
                        if (strList2.Count > 2)//is delete
                        {
                            tempProjectParameterArgs.IsDeleteProject = true;
                            if (CommandBuildChecker.Check(strList2[2], CommandOption.Project))
                            {
                                tempProjectParameterArgs.FileName = strList2[2];
                                commandLineCmd = new TempProjectParameterCommand(new TempProjectParameter(tempProjectParameterArgs));
                            }
                        }
                        else if (strList2.Count > 1)
                        {
                            // With only the "/tmp" switch present there is no path at index 1,
                            // so no command is built.
                            if (CommandBuildChecker.Check(strList2[1], CommandOption.Project))
                            {
                                tempProjectParameterArgs.FileName = strList2[1];
                                commandLineCmd = new TempProjectParameterCommand(new TempProjectParameter(tempProjectParameterArgs));
                            }
                        }
                    }

                    break;
                case CommandOption.DeleteProject:
                    ReadOnlyCollection<string> strDeleteProjectList = args[0] as ReadOnlyCollection<string>;
                    // The project path is the entry after the switch. Fewer than two entries, or a
                    // path that fails the Project check, leaves the result null.
                    if (strDeleteProjectList != null && strDeleteProjectList.Count > 1 && CommandBuildChecker.Check(strDeleteProjectList[1], CommandOption.Project))
                    {
                        commandLineCmd = new DeleteProjectCommand(new DeleteProjectParameter(strDeleteProjectList[1]));
                    }
                    break;
                case CommandOption.UnKnown:
                    // Even an unrecognised value becomes a command, as long as it passes the
                    // UnKnown check.
                    if (CommandBuildChecker.Check(commandValue, CommandOption.UnKnown))
                        commandLineCmd = new UnKnownCommand(new UnKnownParameter(commandValue));
                    break;
                case CommandOption.ShopDemo:
                    commandLineCmd = new ShopDemoCommand();
                    break;
            }

            return commandLineCmd;
        }

        /// <summary>
        /// Order matters: the switches are tested first, then the value is treated as a path.
        /// </summary>
        internal static CommandOption GetCommandOption(string commnadValue)
        {
            // Matching ignores case through ToLower, and quit is accepted bare or with a '-', '/'
            // or '\' prefix, so "/QUIT" returns Quit.
            if ("quit".Equals(commnadValue.ToLower()) ||
                "-quit".Equals(commnadValue.ToLower()) ||
                "/quit".Equals(commnadValue.ToLower()) ||
                "\\quit".Equals(commnadValue.ToLower()))
                return CommandOption.Quit;

            if ("/input".Equals(commnadValue.ToLower()))
            {
                return CommandOption.Input;
            }

            if ("/tmp".Equals(commnadValue.ToLower()))
                return CommandOption.TempProject;

            if ("/delete".Equals(commnadValue.ToLower()))
                return CommandOption.DeleteProject;

            // A value with no colon is taken as relative and joined to the current directory, e.g.
            // "a.jpg" becomes "<cwd>\a.jpg".
            if (-1 >= commnadValue.IndexOf(":"))
            {
                commnadValue = Path.Combine(Directory.GetCurrentDirectory(), commnadValue);
            }

            // CheckFile receives the joined path, so a relative name is tested against the current
            // directory. Any value that fails all three path tests is UnKnown.
            if (FileChecker.CheckFile(commnadValue, FileType.SupportFile))
                return CommandOption.Material;

            if (FileChecker.CheckFile(commnadValue, FileType.VMCreatorProject))
                return CommandOption.Project;

            if (Directory.Exists(commnadValue))
                return CommandOption.Directory;

            return CommandOption.UnKnown;
        }
    }
}
