// The web upload's option page: a small window with the buttons of the services that take videos
// (ServiceButton1_4_3 ... ServiceButton7, by the number of services, seven to a row) and, for a 3D
// template, the 3D-to-2D check box (Cover3DTo2D). A click on a service button stores the service
// in PbExportManager.SelectedServiceType and closes the window.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Briradex.Export;
using Briradex.PoolBar.Dialog.ExportDialog;
using PbCore;
using Poolbar.DataSource.WebData;

namespace Briradex.PoolBar.FrameUI.CustomControls
{
    public static class ServiceChooser
    {
        private const int MAX_BUTTONS_IN_ROW = 7;
        private const string VIDEOTYPE = "video";

        /// <summary>
        /// True when the user chose a service; false when the window was closed without one.
        /// </summary>
        public static bool Choose(Window owner)
        {
            List<IServicesInfo> services = new List<IServicesInfo>();
            foreach (IServicesInfo info in PbFacadeManager.CreateHelperFacde().GetAllServiceInfo())
            {
                if (info.ContentType.Contains(VIDEOTYPE))
                {
                    services.Add(info);
                }
            }

            StackPanel content = new StackPanel { Margin = new Thickness(12) };
            for (int i = 0; i < services.Count; i += MAX_BUTTONS_IN_ROW)
            {
                content.Children.Add(CreateButtons(services.GetRange(i, Math.Min(MAX_BUTTONS_IN_ROW, services.Count - i))));
            }
            CheckBox chb3Dto2D = new CheckBox { Content = "Upload a 3D movie as _2D", Margin = new Thickness(0, 8, 0, 0) };
            content.Children.Add(chb3Dto2D);
            Cover3DTo2D cover = new Cover3DTo2D();
            cover.Init3DTo2DCheckBox(chb3Dto2D);
            chb3Dto2D.Click += (sender, e) => cover.OnConvert3dto2DCheckBox_Checked(chb3Dto2D);

            Window window = new Window
            {
                Title = "Upload to the Web",
                Content = content,
                Owner = owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
            };
            Style buttonStyle = new Style(typeof(Button));
            buttonStyle.Setters.Add(new Setter(FrameworkElement.MinWidthProperty, 96.0));
            buttonStyle.Setters.Add(new Setter(FrameworkElement.MinHeightProperty, 48.0));
            buttonStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(2)));
            window.Resources.Add(typeof(Button), buttonStyle);
            // The service button's own handler stores the service first; the click then bubbles here.
            window.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) =>
            {
                if (e.OriginalSource is Button)
                {
                    window.DialogResult = true;
                }
            }));

            PbExportManager.SelectedServiceType = string.Empty;
            bool chosen = true == window.ShowDialog() && !string.IsNullOrEmpty(PbExportManager.SelectedServiceType);
            cover.Save3DTo2DCheck(chb3Dto2D);
            return chosen;
        }

        /// <summary>
        /// The button control made for this number of services (one to seven), each button named
        /// by its service's id.
        /// </summary>
        private static UserControl CreateButtons(List<IServicesInfo> services)
        {
            UserControl buttons;
            switch (services.Count)
            {
                case 1:
                    buttons = new ServiceButton1_4_3(services);
                    break;
                case 2:
                    buttons = new ServiceButton2(services);
                    break;
                case 3:
                    buttons = new ServiceButton3_4_3(services);
                    break;
                case 4:
                    buttons = new ServiceButton4(services);
                    break;
                case 5:
                    buttons = new ServiceButton5(services);
                    break;
                case 6:
                    buttons = new ServiceButton6_4_3(services);
                    break;
                default:
                    buttons = new ServiceButton7(services);
                    break;
            }
            Panel panel = (Panel)buttons.Content;
            for (int i = 0; i < services.Count; i++)
            {
                ((Button)panel.Children[i]).ToolTip = services[i].ServiceId;
            }
            return buttons;
        }
    }
}
