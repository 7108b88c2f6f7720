// The settings dialog: the project, export and music folders, the export quality of each format,
// the export file type (use and HD type), TV system and motion smoothing, the frame interval of
// expanded videos in the material tray, whether material and music folders are searched with
// their subfolders, and whether hidden messages show again.
// It edits PBEnvironment; nothing changes until OK. The export manager then reads the new settings.
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Briradex.Export;
using Microsoft.Win32;
using PbCore;
using Poolbar.DataSource.RenderData;

namespace PbControls
{
    public partial class OptionWindow : Window
    {
        /// <summary>
        /// The frame intervals are in milliseconds, so "5 minutes" is 300 * 1000 = 300000.
        /// </summary>
        private const ulong MSEC_PER_SECOND = 1000;

        // The file types offered: HD as AVCHD, HDV or MVC 3D (the HD types), SD as MPEG-2, web as MP4.
        private const int FILETYPE_AVCHD = VALUEMEANING.HDTYPEAVCHD;
        private const int FILETYPE_HDV = VALUEMEANING.HDTYPEHDV;
        /// <summary>
        /// Only AVCHD and HDV share their values with PBEnvironment.HDType; at OK an MVC choice is
        /// stored into HDType as 2, and CurrentFileType maps any HDType other than AVCHD or HDV
        /// back to MVC.
        /// </summary>
        private const int FILETYPE_MVC = 2;
        private const int FILETYPE_MPEG2 = 3;
        private const int FILETYPE_MP4 = 4;

        /// <summary>
        /// Only copies the current PBEnvironment values into the controls; nothing is written back
        /// until OnOkClick.
        /// </summary>
        public OptionWindow()
        {
            InitializeComponent();
            projectFolderBox.Text = PBEnvironment.ProjectFolder;
            exportFolderBox.Text = PBEnvironment.ExporteFolder;
            musicFolderBox.Text = PBEnvironment.MyMusicFolder;

            // The stored quality selects the entry with the same value; if it matches none,
            // nothing is selected, SelectedValue stays null and OK leaves that quality unchanged.
            Fill(mp4QualityCombo, PBEnvironment.MP4Quality, new KeyValuePair<string, int>[]
            {
                new KeyValuePair<string, int>("AVC 640x480, 30p", VALUEMEANING.MP4QUALITYAVCPF30),
                new KeyValuePair<string, int>("AVC 640x480, 60p", VALUEMEANING.MP4QUALITYAVCPF60),
                new KeyValuePair<string, int>("AVC 1920x1080, 60p", VALUEMEANING.MP4QUALITYAVC60PF60),
                new KeyValuePair<string, int>("MPEG-4 320x240, 30p", VALUEMEANING.MP4QUALITYMPEG30),
                new KeyValuePair<string, int>("MPEG-4 320x240, 60p", VALUEMEANING.MP4QUALITYMPEG60),
                new KeyValuePair<string, int>("Low", VALUEMEANING.MP4QUALITYLOW),
                new KeyValuePair<string, int>("SW 720", VALUEMEANING.MP4QUALITYSW720),
                new KeyValuePair<string, int>("SW 360", VALUEMEANING.MP4QUALITYSW360),
            });
            Fill(mpeg2QualityCombo, PBEnvironment.MPEG2Quality, new KeyValuePair<string, int>[]
            {
                new KeyValuePair<string, int>("TV", VALUEMEANING.MPEG2TV),
                new KeyValuePair<string, int>("HD", VALUEMEANING.MPEG2HD),
                new KeyValuePair<string, int>("High", VALUEMEANING.MPEG2HI),
            });
            Fill(avchdQualityCombo, PBEnvironment.AVCHDQuality, new KeyValuePair<string, int>[]
            {
                new KeyValuePair<string, int>("AVCHD (AVCS)", VALUEMEANING.AVCHDQUANLITYAVCSCHD),
                new KeyValuePair<string, int>("AVCHD 2-2-2", VALUEMEANING.AVCHDQUANLITYAVCHD222),
                new KeyValuePair<string, int>("AVCHD 5-5-5", VALUEMEANING.AVCHDQUANLITYAVCHD555),
            });

            List<KeyValuePair<string, int>> fileTypes = new List<KeyValuePair<string, int>>
            {
                new KeyValuePair<string, int>("AVCHD (.m2ts)", FILETYPE_AVCHD),
                new KeyValuePair<string, int>("HDV (.m2t)", FILETYPE_HDV),
                new KeyValuePair<string, int>("MPEG-2 (.mpg)", FILETYPE_MPEG2),
                new KeyValuePair<string, int>("MP4 (.mp4)", FILETYPE_MP4),
            };
            // MVC 3D needs its licence (MVCLisenceChecker).
            if (PbProjectMgr.IsHaveMVCLisence)
            {
                // Index 2 places MVC after HDV and before MPEG-2. The order only affects the
                // display, because the selection goes by value.
                fileTypes.Insert(2, new KeyValuePair<string, int>("MVC 3D (.m2ts)", FILETYPE_MVC));
            }
            // Without the licence there is no MVC entry, so a stored MVC type selects nothing, and
            // OK then keeps UseFor and HDType as they are.
            Fill(fileTypeCombo, CurrentFileType(), fileTypes.ToArray());
            // Any format other than NTSC is shown as PAL (1), so after OK a stored format that is
            // neither NTSC nor 1 becomes 1.
            Fill(formatCombo, VALUEMEANING.VIDEOFORMATNTSC == PBEnvironment.Format ? VALUEMEANING.VIDEOFORMATNTSC : 1, new KeyValuePair<string, int>[]
            {
                new KeyValuePair<string, int>("NTSC", VALUEMEANING.VIDEOFORMATNTSC),
                new KeyValuePair<string, int>("PAL", 1),
            });
            // Any value other than OPTIMIZEOFF shows as checked; OK writes back 1 or OPTIMIZEOFF,
            // not the earlier value.
            optimizeCheck.IsChecked = VALUEMEANING.OPTIMIZEOFF != PBEnvironment.Optimize;
            webUploadHDCheck.IsChecked = PBEnvironment.WebUploadHD;

            // The same steps as the tray's context menu.
            extendIntervalCombo.ItemsSource = new KeyValuePair<string, ulong>[]
            {
                new KeyValuePair<string, ulong>("1 second", 1 * MSEC_PER_SECOND),
                new KeyValuePair<string, ulong>("5 seconds", 5 * MSEC_PER_SECOND),
                new KeyValuePair<string, ulong>("10 seconds", 10 * MSEC_PER_SECOND),
                new KeyValuePair<string, ulong>("1 minute", 60 * MSEC_PER_SECOND),
                new KeyValuePair<string, ulong>("5 minutes", 300 * MSEC_PER_SECOND),
            };
            // A stored interval that is not one of the five steps selects nothing, and OK leaves
            // it unchanged.
            extendIntervalCombo.SelectedValue = PBEnvironment.AnimationExtendInterval;
            // Any nonzero value means subfolders are searched; OK writes back 1 or 0.
            trayRecursionCheck.IsChecked = 0 != PBEnvironment.CracbTrayReg;
            bgmRecursionCheck.IsChecked = 0 != PBEnvironment.CracbBGMReg;

            // The box starts unchecked and can be used only while some message is hidden
            // (HiddenMessage nonzero); leaving it unchecked never hides messages again.
            showMessagesCheck.IsChecked = false;
            showMessagesCheck.IsEnabled = 0 != PBEnvironment.HiddenMessage;
        }

        /// <summary>
        /// The file type of the settings; a use other than SD and web is HD, as the export reads it.
        /// </summary>
        private static int CurrentFileType()
        {
            // UseFor SD gives MPEG-2 and web gives MP4. Any other use is taken as HD: an AVCHD or
            // HDV HDType is returned as it is, since those file types share its values, and every
            // other HDType gives MVC.
            if (VALUEMEANING.RESOLUTIONTYPESD == PBEnvironment.UseFor)
            {
                return FILETYPE_MPEG2;
            }
            if (VALUEMEANING.RESOLUTIONTYPEWEB == PBEnvironment.UseFor)
            {
                return FILETYPE_MP4;
            }
            if (VALUEMEANING.HDTYPEAVCHD == PBEnvironment.HDType || VALUEMEANING.HDTYPEHDV == PBEnvironment.HDType)
            {
                return PBEnvironment.HDType;
            }
            return FILETYPE_MVC;
        }

        /// <summary>
        /// The combo's SelectedValue yields the int of the chosen pair, as OnOkClick casts it to
        /// int.
        /// </summary>
        private static void Fill(ComboBox combo, int current, KeyValuePair<string, int>[] choices)
        {
            combo.ItemsSource = choices;
            combo.SelectedValue = current;
        }

        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            // The button's Tag must hold the TextBox it fills; otherwise the cast throws.
            TextBox box = (TextBox)((Button)sender).Tag;
            OpenFolderDialog dialog = new OpenFolderDialog();
            // The dialog starts at the current folder only if it exists. A cancelled dialog leaves
            // the text as it was.
            if (Directory.Exists(box.Text))
            {
                dialog.InitialDirectory = box.Text;
            }
            // ShowDialog returns a nullable bool, so it is compared with true.
            if (true == dialog.ShowDialog(this))
            {
                box.Text = dialog.FolderName;
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Every folder is checked before anything is written, so a bad folder leaves all
            // settings untouched. An empty box passes and is stored as an empty string.
            foreach (TextBox box in new TextBox[] { projectFolderBox, exportFolderBox, musicFolderBox })
            {
                string folder = box.Text.Trim();
                if (0 < folder.Length && !Directory.Exists(folder))
                {
                    MessageBox.Show(this, string.Format("The folder \"{0}\" does not exist.", folder), Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                    box.Focus();
                    box.SelectAll();
                    // Returning without setting DialogResult keeps the dialog open, with the bad
                    // folder focused and selected.
                    return;
                }
            }
            // The text is trimmed here as it was in the check, so the stored value is the one that
            // was validated.
            PBEnvironment.ProjectFolder = projectFolderBox.Text.Trim();
            PBEnvironment.ExporteFolder = exportFolderBox.Text.Trim();
            PBEnvironment.MyMusicFolder = musicFolderBox.Text.Trim();
            // A null SelectedValue means nothing was selected, and the stored value is kept.
            if (null != mp4QualityCombo.SelectedValue)
            {
                PBEnvironment.MP4Quality = (int)mp4QualityCombo.SelectedValue;
            }
            if (null != mpeg2QualityCombo.SelectedValue)
            {
                PBEnvironment.MPEG2Quality = (int)mpeg2QualityCombo.SelectedValue;
            }
            if (null != avchdQualityCombo.SelectedValue)
            {
                PBEnvironment.AVCHDQuality = (int)avchdQualityCombo.SelectedValue;
            }
            if (null != fileTypeCombo.SelectedValue)
            {
                // MPEG-2 maps to SD and MP4 to web; any other choice is HD with HDType set to the
                // choice, e.g. MVC stores 2. For SD and web, HDType keeps its earlier value.
                int fileType = (int)fileTypeCombo.SelectedValue;
                if (FILETYPE_MPEG2 == fileType)
                {
                    PBEnvironment.UseFor = VALUEMEANING.RESOLUTIONTYPESD;
                }
                else if (FILETYPE_MP4 == fileType)
                {
                    PBEnvironment.UseFor = VALUEMEANING.RESOLUTIONTYPEWEB;
                }
                else
                {
                    PBEnvironment.UseFor = VALUEMEANING.RESOLUTIONTYPEHD;
                    PBEnvironment.HDType = fileType;
                }
            }
            if (null != formatCombo.SelectedValue)
            {
                PBEnvironment.Format = (int)formatCombo.SelectedValue;
            }
            PBEnvironment.Optimize = true == optimizeCheck.IsChecked ? 1 : VALUEMEANING.OPTIMIZEOFF;
            PBEnvironment.WebUploadHD = true == webUploadHDCheck.IsChecked;
            // The export manager keeps the choices it read at an export; it reads these at the next.
            PbExportManager.MovieUseFor = PBEnvironment.UseFor;
            PbExportManager.HDTypeExportMgr = PBEnvironment.HDType;
            PbExportManager.ExportFolderExportMgr = PBEnvironment.ExporteFolder;
            // The type, qualities and video mode the export manager derived are set to their
            // Unknown or Error members.
            PbExportManager.ExportFileType = ExportMediaType.EmtUnknown;
            PbExportManager.AVCHDQuality = RenderAVCHDQuality.ERAVCQError;
            PbExportManager.MPEG2Quality = RenderMPEG2Quality.ERMPEG2QError;
            PbExportManager.MP4AVCQuality = RenderMP4AVCQuality.ERMP4AVCQError;
            PbExportManager.VideoMode = ExportStandar.EsdUnknown;
            // The interval is set again only when a step is selected and differs from the stored
            // one, so the videos are expanded again only on a real change. The largest step,
            // 300000, fits in an int.
            if (null != extendIntervalCombo.SelectedValue && (ulong)extendIntervalCombo.SelectedValue != PBEnvironment.AnimationExtendInterval)
            {
                // Through the material manager, so the expanded videos are expanded again.
                PbMaterialMgr.SetExtendInternal((int)(ulong)extendIntervalCombo.SelectedValue);
            }
            PBEnvironment.CracbTrayReg = true == trayRecursionCheck.IsChecked ? 1 : 0;
            PBEnvironment.CracbBGMReg = true == bgmRecursionCheck.IsChecked ? 1 : 0;
            if (true == showMessagesCheck.IsChecked)
            {
                // Zero makes the hidden messages show again; an unchecked box leaves HiddenMessage
                // as it is.
                PBEnvironment.HiddenMessage = 0;
            }
            // Setting DialogResult closes the window, and ShowDialog returns true to the caller.
            DialogResult = true;
        }
    }
}
