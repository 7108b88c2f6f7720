/*
 * Shows exactly seven upload services as image buttons, button1 to button7 in list order, each
 * with the logo mapped from its ServiceId. A click stores the chosen ServiceId in
 * PbExportManager.SelectedServiceType for the web upload export. The logic matches ServiceButton2
 * apart from the count and the number of click handlers.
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
    /// ServiceButton7.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceButton7 : UserControl
    {
        /// <summary>
        /// One ServiceId per button, index i for button i+1; it stays null unless the list held
        /// exactly seven services.
        /// </summary>
        private string[] serviceString;
        public ServiceButton7(List<IServicesInfo> listService)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates button1 to button7.
            InitPictureButtons(listService);
        }
        //设置图片按扭，然后显示供用户使用
        private void InitPictureButtons(List<IServicesInfo> listService)
        {
            // Any count other than seven, including six or eight, leaves every button empty.
            if (listService.Count == 7)
            {
                // This order fixes which list entry each button shows; for example listService[3]
                // goes to button4.
                Button[] buttonList = new Button[] { button1, button2, button3, button4, button5, button6, button7 };
                //设置图片
                ImageLoader imageLoader = new ImageLoader();
                Image[] pic = new Image[listService.Count];
                serviceString = new string[listService.Count];
                for (int i = 0; i < listService.Count; ++i)
                {
                    pic[i] = new Image();
                    serviceString[i] = string.Empty;
                    // For an unlisted id, StringToUrl returns null and that null path is passed to
                    // GetSource unchanged.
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
            // Same id-to-logo table as ServiceButton2; ids are compared exactly, so "YouTube" with
            // capitals yields null.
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
            // Each handler reads a fixed index: ButtonNClick uses serviceString[N-1].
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
            PbExportManager.SelectedServiceType = serviceString[5];

        }
        private void Button7Click(object sender, RoutedEventArgs e)
        {
            // Last handler, index 6; it needs the seven-entry array built in InitPictureButtons.
            PbExportManager.SelectedServiceType = serviceString[6];

        }

    }
}
