/*
 * Shows five fixed buttons, each with a logo picked by a service id, and clicking one stores that
 * id as the export manager's selected service type. The constructor builds the XAML parts first,
 * then fills the buttons from the service list. Logos and ids are set only when the list has
 * exactly five entries. serviceString keeps the ids by button position, and each click handler
 * reads its own fixed index from it.
 */
using System.Windows.Controls;

namespace Briradex.PoolBar.FrameUI.CustomControls
{
    using System;
    using System.Windows;
    using Poolbar.DataSource.WebData;
    using System.Collections.Generic;
    using Poolbar.HelperFacade;
    using Poolbar.EngineFacade;

    /// <summary>
    /// Interaction logic for ServiceButton5.xaml
    /// </summary>
    public partial class ServiceButton5 : UserControl
    {
        /// <summary>
        /// Service ids in button order, so index 0 belongs to button1 and index 4 to button5. It is
        /// assigned only when the list holds five services.
        /// </summary>
        private string[] serviceString; 

        public ServiceButton5(List<IServicesInfo> listService)
        {
            InitializeComponent();
            // Must run after InitializeComponent, because button1 to button5 are created by the
            // XAML load.
            InitPictureButtons(listService);
        }

        private void InitPictureButtons(List<IServicesInfo> listService)
        {
            // The array order ties list position i to a button, so listService[0] fills button1.
            var buttons = new Button[] { button1, button2, button3, button4, button5 };

            //根据service list的长度，添加按钮。
            if (listService.Count == 5)
            {
                PbResource.ImageLoader imageLoader = new PbResource.ImageLoader();
                Image[] listImages = new Image[listService.Count];
                serviceString = new string[listService.Count];

                for (int i = 0; i < listService.Count; ++i)
                {
                    listImages[i] = new Image();
                    serviceString[i] = "";
                    // StringToUrl turns the id into a relative logo path, which the image loader
                    // resolves. An id it does not know yields null, and that null is passed to
                    // GetSource.
                    listImages[i].Source = imageLoader.GetSource(StringToUrl(listService[i].ServiceId));
                    listImages[i].Stretch = System.Windows.Media.Stretch.Fill;
                    buttons[i].Content = listImages[i];
                    serviceString[i] = listService[i].ServiceId;
                }
            }
        }

        /// <summary>
        /// Maps an id to a logo path by exact, case-sensitive match, e.g. "youtube" gives
        /// "ServiceButton/serviceLogo_youtube.png"; "YouTube" or any unlisted id returns null.
        /// </summary>
        private string StringToUrl(string image)
        {
            string retValue = null;

            if (image.Equals("personalspace"))
            {
                retValue = "ServiceButton/serviceLogo_playmemories.png";
            }
            else if (image.Equals("youtube"))
            {
                retValue = "ServiceButton/serviceLogo_youtube.png";
            }
            else if (image.Equals("dailymotion"))
            {
                retValue = "ServiceButton/serviceLogo_dailymotion.png";
            }
            else if (image.Equals("facebookvideo"))
            {
                retValue = "ServiceButton/serviceLogo_facebook.png";
            }
            else if (image.Equals("mixivideo"))
            {
                retValue = "ServiceButton/serviceLogo_mixi.png";
            }
            else if (image.Equals("photobucket"))
            {
                retValue = "ServiceButton/serviceLogo_photobucket.png";
            }
            else if (image.Equals("picasavideo"))
            {
                retValue = "ServiceButton/serviceLogo_picasa.png";
            }
            else if (image.Equals("youku"))
            {
                retValue = "ServiceButton/serviceLogo_youku.png";
            }

            return retValue;
        }

        private void Button1Click(object sender, RoutedEventArgs e)
        {
            // Index 0 is the id of the first service in the list given to the constructor.
            Briradex.Export.PbExportManager.SelectedServiceType = serviceString[0];
        }

        private void Button2Click(object sender, RoutedEventArgs e)
        {
            Briradex.Export.PbExportManager.SelectedServiceType = serviceString[1];
        }

        private void Button3Click(object sender, RoutedEventArgs e)
        {
            Briradex.Export.PbExportManager.SelectedServiceType = serviceString[2];
        }

        private void Button4Click(object sender, RoutedEventArgs e)
        {
            Briradex.Export.PbExportManager.SelectedServiceType = serviceString[3];
        }

        private void Button5Click(object sender, RoutedEventArgs e)
        {
            Briradex.Export.PbExportManager.SelectedServiceType = serviceString[4];
        }
    }
}
