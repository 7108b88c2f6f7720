/*
 * Shows two service logos on a pair of buttons and records which service the user picks. The
 * constructor runs InitPictureButtons after InitializeComponent, because the buttons it fills come
 * from the XAML. Each service id is mapped to a logo path by StringToUrl, loaded through
 * ImageLoader and stored in serviceString at the button's index. The click handlers then copy the
 * id at index 0 or 1 into PbExportManager.SelectedServiceType.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Briradex.PoolBar.FrameUI.DataModule.Project;
using Briradex.Export;
using Poolbar.DataSource.WebData;
using PbResource;

namespace Briradex.PoolBar.FrameUI.CustomControls
{
    /// <summary>
    /// ServiceButton2_4_3.xaml The logic of interaction
    /// </summary>
    public partial class ServiceButton2_4_3 : UserControl
    {
        /// <summary>
        /// Service ids by button position: index 0 belongs to button1 and index 1 to button2; only
        /// InitPictureButtons assigns this array.
        /// </summary>
        string[] serviceString;

        /// <summary>
        /// Constructor
        /// <param name="listService"> List service to support</param>
        /// </summary>
        public ServiceButton2_4_3(List<IServicesInfo> listService)
        {
            InitializeComponent();
            InitPictureButtons(listService);
        }

        /// <summary>
        /// Initialize the log image
        /// </summary>
        /// <param name="listService">List of support service (two services)</param>
        private void InitPictureButtons(List<IServicesInfo> listService)
        {
            //Set the logo image of each service on its button
            if (listService.Count==2)
            {
                // Buttons are filled only when the list holds exactly two services; any other
                // count leaves the buttons as the XAML defines them and serviceString unassigned.
                Button[] ButtonList = { button1, button2 };
                ImageLoader imageLoader = new ImageLoader();
                Image[] imageList = new Image[listService.Count];
                serviceString = new string[listService.Count];
                for (int i = 0; i < listService.Count; i++)
                {
                    imageList[i] = new Image();
                    // The entry stays empty until its image is loaded and placed on the button,
                    // and only then takes the service id.
                    serviceString[i] = string.Empty;
                    imageList[i].Source = imageLoader.GetSource(StringToUrl(listService[i].ServiceId)) as ImageSource;
                    imageList[i].Stretch = Stretch.Fill;
                    ButtonList[i].Content = imageList[i];
                    serviceString[i] = listService[i].ServiceId;
                }
            }
        }

        /// <summary>
        /// Maps a service id to a relative logo path by exact, case-sensitive match, so "YouTube"
        /// finds nothing; an id outside the known set returns null, and a null id throws
        /// NullReferenceException from Equals.
        /// </summary>
        private string StringToUrl(string image)
        {
            string result = null;
            //Return the image resource based on the serviceID
            if (image.Equals("personalspace"))
            {
                result = @"ServiceButton/serviceLogo_playmemories.png";
            }
            else if (image.Equals("youtube"))
            {
                result = @"ServiceButton/serviceLogo_youtube.png";
            }
            else if (image.Equals("dailymotion"))
            {
                result = @"ServiceButton/serviceLogo_dailymotion.png";


            }
            else if (image.Equals("facebookvideo"))
            {
                result = @"ServiceButton/serviceLogo_facebook.png";
            }
            else if (image.Equals("mixivideo"))
            {
                result = @"ServiceButton/serviceLogo_mixi.png";
            }
            else if (image.Equals("photobucket"))
            {
                result = @"ServiceButton/serviceLogo_photobucket.png";
            }
            else if (image.Equals("picasavideo"))
            {
                result = @"ServiceButton/serviceLogo_picasa.png";
            }
            else if (image.Equals("youku"))
            {
                result = @"ServiceButton/serviceLogo_youku.png";
            }

            return result;
        }

        /// <summary>
        /// Both handlers read serviceString by fixed index, so the order of listService decides
        /// which service each button reports.
        /// </summary>
        private void Button1Click(object sender, RoutedEventArgs e)
        {
            //Record the service clicked
            PbExportManager.SelectedServiceType = serviceString[0];
        }

        private void Button2Click(object sender, RoutedEventArgs e)
        {
            //Record the service clicked
            PbExportManager.SelectedServiceType = serviceString[1];
        }
    }
}
