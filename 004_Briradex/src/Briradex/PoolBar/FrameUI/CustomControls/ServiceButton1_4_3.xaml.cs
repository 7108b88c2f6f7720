/*
 * Shows one service logo on a single button and, when that button is clicked, records the
 * service's id in PbExportManager.SelectedServiceType as the export target. The constructor loads
 * the XAML and then fills the button from the service list. The id kept in serviceString is what
 * the click handler later publishes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PbResource;
using Poolbar.DataSource.WebData;

namespace Briradex.PoolBar.FrameUI.CustomControls
{
    /// <summary>
    /// provide buttons of services
    /// </summary>
    public partial class ServiceButton1_4_3 : UserControl
    {
        /// <summary>
        /// Id of the shown service. It stays null unless the list passed in held exactly one entry,
        /// so a click then stores null.
        /// </summary>
        string serviceString;

        public ServiceButton1_4_3(System.Collections.Generic.List<IServicesInfo> listService)
        {
            InitializeComponent();
            // Must follow InitializeComponent, because button1 exists only after the XAML load.
            this.InitPictureButtons(listService);
        }


        private void InitPictureButtons(System.Collections.Generic.List<IServicesInfo> listService)
        {
            // Any other count leaves the button without content and serviceString unset.
            if (listService.Count == 1)
            {
                ImageLoader loader = new ImageLoader();
                Image[] image = new Image[listService.Count];
                image[0] = new Image();
                image[0].Source = loader.GetSource(StringToUrl(listService[0].ServiceId));
                image[0].Stretch = Stretch.Fill;
                this.button1.Content = image[0];
                this.serviceString = listService[0].ServiceId;
            }
        }

        /// <summary>
        /// map the service to it's logo
        /// </summary>
        /// <returns>the image url</returns>
        private string StringToUrl(string image)
        {
            // Maps one of eight fixed service ids to a relative logo path under ServiceButton/.
            // Matching is exact and case-sensitive, and any other id returns null. A null id
            // throws at the first Equals call.
            string select = null;
            if (image.Equals("personalspace"))
            {
                select = @"ServiceButton/serviceLogo_playmemories.png";
            }
            else if (image.Equals("youtube"))
            {
                select = @"ServiceButton/serviceLogo_youtube.png";
            }
            else if (image.Equals("dailymotion"))
            {
                select = @"ServiceButton/serviceLogo_dailymotion.png";
            }
            else if (image.Equals("facebookvideo"))
            {
                select = @"ServiceButton/serviceLogo_facebook.png";
            }
            else if (image.Equals("mixivideo"))
            {
                select = @"ServiceButton/serviceLogo_mixi.png";
            }
            else if (image.Equals("photobucket"))
            {
                select = @"ServiceButton/serviceLogo_photobucket.png";
            }
            else if (image.Equals("picasavideo"))
            {
                select = @"ServiceButton/serviceLogo_picasa.png";
            }
            else if (image.Equals("youku"))
            {
                select = @"ServiceButton/serviceLogo_youku.png";
            }

            return select;
        }

        private void Button1Click(object sender, RoutedEventArgs e)
        {
            Briradex.Export.PbExportManager.SelectedServiceType = this.serviceString;
        }
    }
}
