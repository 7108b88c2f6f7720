/*
 * Holds one static RoutedCommand per menu or shortcut action (project, editing, playback, speed,
 * volume and help) so that XAML command bindings and code elsewhere share the same instances.
 */
using System.Windows.Input;


namespace PbAreas
{
    public class AccessCommands
    {
        public AccessCommands()
        {
        }

        /// <summary>
        /// WPF matches command bindings by instance, so every caller must use these fields rather
        /// than create new RoutedCommand objects.
        /// </summary>
        public static RoutedCommand NewProjectCmd = new RoutedCommand();
        public static RoutedCommand OpenProjectCmd = new RoutedCommand();
        public static RoutedCommand SaveProjectCmd = new RoutedCommand();
        public static RoutedCommand ExitCmd = new RoutedCommand();

        public static RoutedCommand SelectAllCmd = new RoutedCommand();
        public static RoutedCommand DeleteCmd = new RoutedCommand();
        public static RoutedCommand PlayCmd = new RoutedCommand();
        public static RoutedCommand StopCmd = new RoutedCommand();

        public static RoutedCommand SpeedCmd = new RoutedCommand();
        public static RoutedCommand BackSpeedCmd = new RoutedCommand();
        public static RoutedCommand VolumeUpCmd = new RoutedCommand();
        public static RoutedCommand VolumeDownCmd = new RoutedCommand();
        public static RoutedCommand VolumeOffCmd = new RoutedCommand();
        public static RoutedCommand HelpCmd = new RoutedCommand();
    }
}
