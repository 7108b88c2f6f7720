/*
 * Fills three buttons with service logos and, on a click, stores that button's service id in
 * PbExportManager.SelectedServiceType. The constructor hands the service list to
 * InitPictureButtons, which maps each id to a logo path with StringToUrl, loads it through
 * ImageLoader and records the id in serviceString. The click handlers rely on that index order:
 * button1 reads entry 0, button2 entry 1 and button3 entry 2.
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
    public partial class ServiceButton3_4_3 : UserControl
    {
        /// <summary>
        /// Holds the service ids by button position, and stays null unless the list had exactly
        /// three entries.
        /// </summary>
        private string[] serviceString;

        public ServiceButton3_4_3(List<IServicesInfo> listService)
        {
            InitializeComponent();
            InitPictureButtons(listService);
        }
        
       private void InitPictureButtons(List<IServicesInfo> listService)
        {

            // Any other count leaves the buttons as InitializeComponent built them and creates no
            // id table.
            if (listService.Count == 3)
            {
                // The order of this array fixes which list entry each button shows and which id
                // its click handler reads.
                Button[] btnInst = { button1, button2, button3 };

                ImageLoader imageLoader = new ImageLoader();
                Image[] image = new Image[listService.Count];

                serviceString = new string[listService.Count];

                for (int i = 0; i < listService.Count; ++i)
                {
                    image[i] = new Image();

                    serviceString[i] = String.Empty;

                    // Each id maps to a fixed relative logo path, and ids that StringToUrl does
                    // not know give a null path.
                    image[i].Source = (ImageSource)imageLoader.GetSource(StringToUrl(listService[i].ServiceId));

                    // Fill stretches the logo to the button's size without keeping its aspect.
                    image[i].Stretch = System.Windows.Media.Stretch.Fill;

                    btnInst[i].Content = image[i];

                    // ボタンリソースのservicesとなるよう別途テーブルに入れ込む
                    serviceString[i] = listService[i].ServiceId;
                }
            }
        }
       
       /// <summary>
       /// Compares the id exactly and case-sensitively against a fixed set and returns a path under
       /// ServiceButton, or null when nothing matches.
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
            // Entry 0 is listService[0], because the buttons were filled in list order.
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
    }
}
