/*
 * Carries one UI command: its type, the target element, a direction, a parameter and the object
 * that raised it. Values are set only through the constructors, since every setter is private, so
 * an instance does not change once built.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    public class UIInterCmdArgs
    {
        private object _source;
        private CommandType _commandType;
        private object _param;
        /// <summary>
        /// Constructors that omit a target or a direction keep these defaults, NotSet and Once.
        /// </summary>
        private CommandTarget _uIElment = CommandTarget.NotSet;
        private CommandDirection _direction = CommandDirection.Once;

        /// <summary>
        /// Only this overload sets Source; with the others it stays null. CmdType is left at the
        /// enum's default value unless one of the first two overloads is used.
        /// </summary>
        public UIInterCmdArgs(CommandType cmdType, CommandTarget uiElement, CommandDirection direction, object param, object source)
        {
            this.CmdType = cmdType;
            this.UIElment = uiElement;
            this.Direction = direction;
            this.Param = param;
            this.Source = source;
        }
        public UIInterCmdArgs(CommandType cmdType, CommandTarget uiElement, CommandDirection direction, object param)
        {
            this.CmdType = cmdType;
            this.UIElment = uiElement;
            this.Direction = direction;
            this.Param = param;
        }
        public UIInterCmdArgs(CommandTarget uiElement, CommandDirection direction, object param)
        {
            this.UIElment = uiElement;
            this.Direction = direction;
            this.Param = param;
        }
        public UIInterCmdArgs(CommandTarget uiElement, object param)
        {
            this.UIElment = uiElement;
            this.Param = param;
        }
        /// <summary>
        /// Carries only a parameter, with target NotSet and direction Once.
        /// </summary>
        public UIInterCmdArgs(object param)
        {
            this.Param = param;
        }



        public object Source
        {
            private set { _source = value; }
            get { return _source; }
        }
        public CommandType CmdType
        {
            private set { _commandType = value; }
            get { return _commandType; }
        }
        public CommandTarget UIElment
        {
            private set { _uIElment = value; }
            get { return _uIElment; }
        }
        public  CommandDirection Direction
        {
            private set { _direction = value; }
            get { return _direction; }
        }
        public object Param
        {
            private set { _param = value; }
            get { return _param; }
        }
    }
}
