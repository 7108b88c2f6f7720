// Remembers where a window was last placed: a registered window reopens where the previous window
// of the same type was closed, as long as that spot is still on the screen. Positions are kept for
// the running session (ItemLifetime.Temporary); nothing is written to disk.
using System;
using System.Collections.Generic;
using System.Windows;

namespace PbCore
{
    public static class PositonItemContainer
    {
        private static readonly Dictionary<Type, Point> s_Positions = new Dictionary<Type, Point>();

        public static void Register(Window window, object lifetime)
        {
            if (null == window)
            {
                return;
            }
            Point position;
            if (s_Positions.TryGetValue(window.GetType(), out position) && IsOnScreen(position))
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = position.X;
                window.Top = position.Y;
                // The caller may set CenterOwner after this; the remembered place wins.
                window.Loaded += delegate
                {
                    window.Left = position.X;
                    window.Top = position.Y;
                };
            }
            window.Closed += delegate
            {
                s_Positions[window.GetType()] = new Point(window.Left, window.Top);
            };
        }

        private static bool IsOnScreen(Point position)
        {
            return position.X >= SystemParameters.VirtualScreenLeft
                && position.Y >= SystemParameters.VirtualScreenTop
                && position.X < SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth
                && position.Y < SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;
        }
    }
}
