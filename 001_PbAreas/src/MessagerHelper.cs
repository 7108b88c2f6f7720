/*
 * Converts between the checked state of a ToggleButton or MenuItem and a ConditionControlStatus,
 * in both directions, so callers can pass control state through messages as a single value.
 */
using System.Windows;
using System.Windows.Controls;
using PbCore;
using System.Windows.Controls.Primitives;


namespace PbAreas
{
    /// <summary>
    /// 业务封装类
    /// </summary>
    public static class MessagerHelper
    {
        public static ConditionControlStatus GetToggleButtonStatus(ToggleButton tButton)
        {
            ConditionControlStatus status = ConditionControlStatus.Release;
            // IsChecked is a nullable bool, and Value throws InvalidOperationException when the
            // button is in its indeterminate (null) state, so callers must only pass two-state
            // buttons.
            if (tButton.IsChecked.Value)
            {
                status = ConditionControlStatus.Pressed;
            }

            return status;
        }

        public static ConditionControlStatus GetMenuItemStatus(MenuItem menuItem)
        {
            ConditionControlStatus status = ConditionControlStatus.Release;
            if (menuItem.IsChecked)
            {
                status = ConditionControlStatus.Pressed;
            }

            return status;
        }


        public static void ChangeToggleButtonStatus(ToggleButton tButton, ConditionControlStatus status)
        {
            // Only Pressed and Release are handled; any other status value leaves IsChecked as it
            // was, and ChangeMenuStatus below follows the same rule.
            switch (status)
            {
                case ConditionControlStatus.Pressed:
                    tButton.IsChecked = true;
                    break;

                case ConditionControlStatus.Release:
                    tButton.IsChecked = false;
                    break;
            }
        }


        public static void ChangeMenuStatus(MenuItem menuItem, ConditionControlStatus status)
        {
            switch (status)
            {
                case ConditionControlStatus.Pressed:
                    menuItem.IsChecked = true;
                    break;

                case ConditionControlStatus.Release:
                    menuItem.IsChecked = false;
                    break;
            }
        }
    }
}
