/*
 * Shows six service logos on six buttons and, on a click, puts that button's service id into
 * PbExportManager.SelectedServiceType. The constructor builds the XAML controls first and then
 * calls InitPictureButtons, which turns each id into a logo path with StringToUrl, loads the image
 * through ImageLoader and keeps the id in serviceString at the button's index. Each click handler
 * reads one fixed index, so button N selects the id of list entry N-1.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Poolbar.DataSource.WebData;
using Briradex.Export;
using PbResource;
    
namespace Briradex.PoolBar.FrameUI.CustomControls
{
    public partial class ServiceButton6_4_3 : UserControl
    {
        /// <summary>
        /// Service ids in button order, created only when the list holds exactly six services.
        /// </summary>
        private string[] serviceString;

        public ServiceButton6_4_3(List<IServicesInfo> listService)
        {
            InitializeComponent();
            InitPictureButtons(listService);
        }

        private void InitPictureButtons(List<IServicesInfo> listService)
        {

            // With any count other than six the buttons keep their XAML content and serviceString
            // stays null.
            if (listService.Count == 6)
            {
                // Buttons are paired with list entries by position, so this order must match the
                // handlers' indexes.
                Button[] btnInst = { button1, button2, button3, button4 ,button5 ,button6};

                ImageLoader imageLoader = new ImageLoader();
                Image[] image = new Image[listService.Count];

                serviceString = new string[listService.Count];

                for (int i = 0; i < listService.Count; ++i)
                {
                    image[i] = new Image();

                    serviceString[i] = String.Empty;

                    // The id chooses a fixed logo path, and an id that StringToUrl does not list
                    // passes a null path to GetSource.
                    image[i].Source = (ImageSource)imageLoader.GetSource(StringToUrl(listService[i].ServiceId));

                    image[i].Stretch = System.Windows.Media.Stretch.Fill;

                    // The new Image replaces whatever content the button had from the XAML.
                    btnInst[i].Content = image[i];

                    // ボタンリソースのservicesとなるよう別途テーブルに入れ込む
                    serviceString[i] = listService[i].ServiceId;
                }
            }
        }

        /// <summary>
        /// An exact, case-sensitive match on the service id gives a logo path under ServiceButton,
        /// and an unmatched id gives null.
        /// </summary>
        private string StringToUrl(string image)
        {
            string url = null;

            if (image.Equals("personalspace"))
            {
              url = "ServiceButton/serviceLogo_playmemories.png";
            }
            else if (image.Equals("youtube"))
            {
                url = "ServiceButton/serviceLogo_youtube.png";
            }
            else if (image.Equals("dailymotion"))
            {
                url = "ServiceButton/serviceLogo_dailymotion.png";
            }
            else if (image.Equals("facebookvideo"))
            {
                url = "ServiceButton/serviceLogo_facebook.png";
            }
            else if (image.Equals("mixivideo"))
            {
                url = "ServiceButton/serviceLogo_mixi.png";
            }
            else if (image.Equals("photobucket"))
            {
                url = "ServiceButton/serviceLogo_photobucket.png";
            }
            else if (image.Equals("picasavideo"))
            {
                url = "ServiceButton/serviceLogo_picasa.png";
            }
            else if (image.Equals("youku"))
            {
                url = "ServiceButton/serviceLogo_youku.png";
            }

            return url;
        }

        private void Button1Click(object sender, RoutedEventArgs e)
        {
            // Reads entry 0, set from listService[0] when the buttons were filled.
            PbExportManager.SelectedServiceType = serviceString[0];
        }

        private void Button2Click(object sender, RoutedEventArgs e)
        {
            PbExportManager.SelectedServiceType = serviceString[1];
        }

        private void Button3Click(object sender, RoutedEventArgs e)
        {
            PbExportManager.SelectedServiceType = serviceString[2];
        }

        private void Button4Click(object sender, RoutedEventArgs e)
        {
            PbExportManager.SelectedServiceType = serviceString[3];
        }

        private void Button5Click(object sender, RoutedEventArgs e)
        {
            PbExportManager.SelectedServiceType = serviceString[4];
        }

        private void Button6Click(object sender, RoutedEventArgs e)
        {
            // The last button maps to entry 5, the sixth service in the list.
            PbExportManager.SelectedServiceType = serviceString[5];
        }

    }

}
