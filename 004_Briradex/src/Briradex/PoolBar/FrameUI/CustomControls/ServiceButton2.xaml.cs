/*
 * Shows exactly two upload services as image buttons and records the user's pick. The constructor
 * builds the XAML content, then fills button1 and button2 from the service list in order, mapping
 * each ServiceId to a logo path. A click copies that button's ServiceId into
 * PbExportManager.SelectedServiceType, which SaveWebUploadSetting later submits.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PbResource;
using Poolbar.DataSource.WebData;
using Briradex.Export;

namespace Briradex.PoolBar.FrameUI.CustomControls
{
    /// <summary>
    /// ServiceButton2.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceButton2 : UserControl
    {
        /// <summary>
        /// Holds the ServiceIds by button position; it is filled only when the list has exactly two
        /// entries and is otherwise left null.
        /// </summary>
        private string[] serviceString;

        public ServiceButton2(List<IServicesInfo> listService)
        {
            InitializeComponent();
            // Runs after InitializeComponent because it uses the named buttons from the XAML.
            InitPictureButtons(listService);
        }
        //设置图片按扭，然后显示供用户使用
        private void InitPictureButtons(List<IServicesInfo> listService)
        {
            // Any other count leaves both buttons without content.
            if (listService.Count == 2)
			{
                Button[] buttonList = new Button[] { button1, button2 };
                //设置图片
                ImageLoader imageLoader = new ImageLoader();
                Image[] pic = new Image[listService.Count];
                serviceString = new string[listService.Count];
                for (int i = 0; i < listService.Count; ++i)
                {
                    pic[i] = new Image();
                    serviceString[i] = string.Empty;
                    // The logo is looked up by ServiceId, for example "youtube" gives
                    // "ServiceButton/serviceLogo_youtube.png"; the image is stretched to fill the
                    // button.
                    pic[i].Source = (System.Windows.Media.ImageSource)imageLoader.GetSource(StringToUrl(listService[i].ServiceId));
                    pic[i].Stretch = System.Windows.Media.Stretch.Fill;
                    buttonList[i].Content = pic[i];
                    serviceString[i] = listService[i].ServiceId;
                }
            }
        }
        //把产品类型，转化为图片的url。
        private string StringToUrl(string image)
        {
            // Returns null for any id outside the eight listed, and matching is case-sensitive
            // through string.Equals.
            string imageUrl = null;
            if (image.Equals("personalspace"))
            {
                imageUrl = "ServiceButton/serviceLogo_playmemories.png";
            }
            else if (image.Equals("youtube"))
            {
                imageUrl = "ServiceButton/serviceLogo_youtube.png";
            }
            else if (image.Equals("dailymotion"))
            {
                imageUrl = "ServiceButton/serviceLogo_dailymotion.png";
            }
            else if (image.Equals("facebookvideo"))
            {
                imageUrl = "ServiceButton/serviceLogo_facebook.png";
            }
            else if (image.Equals("mixivideo"))
            {
                imageUrl = "ServiceButton/serviceLogo_mixi.png";
            }
            else if (image.Equals("photobucket"))
            {
                imageUrl = "ServiceButton/serviceLogo_photobucket.png";
            }
            else if (image.Equals("picasavideo"))
            {
                imageUrl = "ServiceButton/serviceLogo_picasa.png";
            }
            else if (image.Equals("youku"))
            {
                imageUrl = "ServiceButton/serviceLogo_youku.png";
            }
            return imageUrl;
        }
        private void Button1Click(object sender, RoutedEventArgs e)
        {
            // Index 0 belongs to button1; the handler relies on serviceString having been filled
            // by InitPictureButtons.
            PbExportManager.SelectedServiceType = serviceString[0];
        }
        private void Button2Click(object sender, RoutedEventArgs e)
        {
            // Index 1 belongs to button2, the second service in the list passed to the
            // constructor.
            PbExportManager.SelectedServiceType = serviceString[1];
        }
    }
}
