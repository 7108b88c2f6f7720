/*
 * Fills the four buttons from the XAML with service logo images and records, per button, the
 * service id that a click publishes to PbExportManager.SelectedServiceType. The constructor passes
 * the service list to InitPictureButtons, which maps each ServiceId to a logo path through
 * StringToUrl and loads it with ImageLoader. List position decides the button: entry 0 goes to
 * button1 and to serviceString[0], which Button1Click reads, and so on up to entry 3.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using PbResource;
using Briradex.Export;
using Poolbar.DataSource.WebData;

namespace Briradex.PoolBar.FrameUI.CustomControls
{
    /// <summary>
    /// ServiceButton4.xaml の相互作用ロジック
    /// </summary>
    public partial class ServiceButton4 : UserControl
    {
        /// <summary>
        /// Service ids in button order, filled by InitPictureButtons; index i belongs to button
        /// i+1.
        /// </summary>
        string[] serviceString;

        public ServiceButton4(List<IServicesInfo> listService)
        {
            InitializeComponent();
            InitPictureButtons(listService);
        }

        /// <summary>
        /// 画像ボタンを初期化
        /// </summary>
        private void InitPictureButtons(List<IServicesInfo> listService)
        {
            // Only a list of exactly four services is applied; with any other count the buttons
            // keep their XAML content and serviceString stays unassigned.
            if (listService.Count != 4)
            {
                return;
            }

            //ボタン配列
            Button[] buttons ={
                button1,
                button2,
                button3,
                button4
            };
            ImageLoader helper = new ImageLoader();
            Image[] serviceImages = new Image[listService.Count];
            serviceString = new String[listService.Count];
            for (int iCount = 0; iCount < listService.Count; iCount++)
            {
                serviceImages[iCount] = new Image();
                serviceString[iCount] = string.Empty;
                // A ServiceId with no match in StringToUrl passes a null path to GetSource.
                serviceImages[iCount].Source = helper.GetSource(StringToUrl(listService[iCount].ServiceId));
					// Fill stretches the logo over the button's content area without keeping its
					// aspect ratio.
					serviceImages[iCount].Stretch = System.Windows.Media.Stretch.Fill;
                buttons[iCount].Content = serviceImages[iCount];
                serviceString[iCount] = listService[iCount].ServiceId;
                
            }
        }

        /// <summary>
        /// 文字列からURLに変換
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private string StringToUrl(string image)
        {
            // Maps a known service id to a relative logo path under ServiceButton/ by exact,
            // case-sensitive comparison; any other id leaves str null, and the id itself must not
            // be null because Equals is called on it.
            string str = null;
            if (image.Equals("personalspace"))
            {
                str = "ServiceButton/serviceLogo_playmemories.png";
            }
            else if (image.Equals("youtube"))
            {
                str = "ServiceButton/serviceLogo_youtube.png";
            }
            else if (image.Equals("dailymotion"))
            {
                str = "ServiceButton/serviceLogo_dailymotion.png";
            }
            else if (image.Equals("facebookvideo"))
            {
                str = "ServiceButton/serviceLogo_facebook.png";
            }
            else if (image.Equals("mixivideo"))
            {
                str = "ServiceButton/serviceLogo_mixi.png";
            }
            else if (image.Equals("photobucket"))
            {
                str = "ServiceButton/serviceLogo_photobucket.png";
            }
            else if (image.Equals("picasavideo"))
            {
                str = "ServiceButton/serviceLogo_picasa.png";
            }
            else if (image.Equals("youku"))
            {
                str = "ServiceButton/serviceLogo_youku.png";
            }
            return str;
        }

        private void Button1Click(object sender, RoutedEventArgs e)
        {          
            // Publishes the id of the first service as the export selection; the other three
            // handlers do the same for indexes 1 to 3.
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

        
    }
}
