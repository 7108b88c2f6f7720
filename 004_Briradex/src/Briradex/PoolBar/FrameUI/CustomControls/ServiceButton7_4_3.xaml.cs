/*
 * Shows seven service logos on seven buttons and lets a click pick one service for export by
 * writing its id to PbExportManager.SelectedServiceType. After the XAML load, the constructor
 * copies each list entry, in order, onto button1..button7 as a stretched logo image. It keeps the
 * ids in a parallel array, which the seven click handlers index by fixed position.
 */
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
    public partial class ServiceButton7_4_3 : UserControl
    {
        /// <summary>
        /// Holds the seven ids in list order. It is null unless the list had exactly seven entries.
        /// </summary>
        string[] serviceString;

        /// <summary>
        /// the constructor
        /// </summary>
        /// <param name="listService">a service list</param>
        public ServiceButton7_4_3(System.Collections.Generic.List<IServicesInfo> listService)
        {
            InitializeComponent();
            // Runs after InitializeComponent, since the seven buttons exist only once the XAML is
            // loaded.
            this.InitPictureButtons(listService);
        }


        /// <summary>
        /// to set the picture and the content of the buttons according to the list
        /// </summary>
        /// <param name="listService">a service list</param>
        private void InitPictureButtons(System.Collections.Generic.List<IServicesInfo> listService)
        {
            // Exactly seven entries are required. A shorter or longer list leaves every button
            // empty and serviceString null.
            if (listService.Count == 7)
            {
                // Array order fixes the pairing: list entry 3 (index 2), for example, lands on
                // button3 and is published by Button3Click.
                Button[] button = { this.button1, this.button2, this.button3, this.button4, this.button5, this.button6, this.button7 };
                ImageLoader loader = new ImageLoader();
                Image[] image = new Image[listService.Count];
                this.serviceString = new string[listService.Count];
                for (int i = 0; i < listService.Count; i++)
                {
                    image[i] = new Image();
                    this.serviceString[i] = string.Empty;
                    image[i].Source = loader.GetSource(StringToUrl(listService[i].ServiceId));
                    // Fill stretches the logo to the button's size without keeping its aspect
                    // ratio.
                    image[i].Stretch = Stretch.Fill;
                    button[i].Content = image[i];
                    this.serviceString[i] = listService[i].ServiceId;
                }
            }
        }

        /// <summary>
        /// map the service to it's logo
        /// </summary>
        /// <returns>the image url</returns>
        private string StringToUrl(string image)
        {
            // Returns the logo path for one of eight known ids, compared exactly and
            // case-sensitively. An id outside that set yields null.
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
            // Handler N publishes serviceString[N-1], and each click replaces whatever selection
            // was stored before.
            Briradex.Export.PbExportManager.SelectedServiceType = this.serviceString[0];
        }

        private void Button2Click(object sender, RoutedEventArgs e)
        {
            Briradex.Export.PbExportManager.SelectedServiceType = this.serviceString[1];
        }

        private void Button3Click(object sender, RoutedEventArgs e)
        {
            Briradex.Export.PbExportManager.SelectedServiceType = this.serviceString[2];
        }

        private void Button4Click(object sender, RoutedEventArgs e)
        {
            Briradex.Export.PbExportManager.SelectedServiceType = this.serviceString[3];
        }

        private void Button5Click(object sender, RoutedEventArgs e)
        {
            Briradex.Export.PbExportManager.SelectedServiceType = this.serviceString[4];
        }

        private void Button6Click(object sender, RoutedEventArgs e)
        {
            Briradex.Export.PbExportManager.SelectedServiceType = this.serviceString[5];
        }

        private void Button7Click(object sender, RoutedEventArgs e)
        {
            // Index 6 is the last of the seven entries.
            Briradex.Export.PbExportManager.SelectedServiceType = this.serviceString[6];
        }
    }
}
