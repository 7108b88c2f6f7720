using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace PbCore
{
    /// <summary>
    /// The program's settings. They live in one plain XML file in the per-user data folder,
    /// %APPDATA%\Briradex\Settings.xml:
    ///   &lt;Settings&gt;&lt;Setting Name="ProjectFolder"&gt;C:\...&lt;/Setting&gt;...&lt;/Settings&gt;
    /// The file is read the first time any setting is used and written by Save (at exit). A
    /// Settings.xml beside the program (data/Settings.xml) gives the defaults of a first start.
    /// </summary>
    public static class PBEnvironment
    {
        private const string SETTINGS_FILE = "Settings.xml";
        private const string ROOT = "Settings";
        private const string ITEM = "Setting";
        private const string NAME = "Name";

        private static readonly object s_lock = new object();
        private static Dictionary<string, string> s_values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        static PBEnvironment()
        {
            Read(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SETTINGS_FILE));
            Read(SettingsFilePath);
        }

        /// <summary>
        /// The per-user settings file.
        /// </summary>
        public static string SettingsFilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Briradex", SETTINGS_FILE);
            }
        }

        /// <summary>
        /// Makes sure the settings are read (the static constructor does the work).
        /// </summary>
        public static void Load()
        {
        }

        /// <summary>
        /// Writes every setting to the per-user file.
        /// </summary>
        public static void Save()
        {
            lock (s_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFilePath));
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement(ROOT);
                doc.AppendChild(root);
                List<string> names = new List<string>(s_values.Keys);
                names.Sort(StringComparer.OrdinalIgnoreCase);
                foreach (string name in names)
                {
                    XmlElement item = doc.CreateElement(ITEM);
                    item.SetAttribute(NAME, name);
                    item.InnerText = s_values[name];
                    root.AppendChild(item);
                }
                doc.Save(SettingsFilePath);
            }
        }

        private static void Read(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                foreach (XmlNode node in doc.SelectNodes("/" + ROOT + "/" + ITEM))
                {
                    XmlElement item = node as XmlElement;
                    if (item != null && item.HasAttribute(NAME))
                    {
                        s_values[item.GetAttribute(NAME)] = item.InnerText;
                    }
                }
            }
            catch (XmlException)
            {
                // A damaged file is ignored; the defaults apply and Save writes a sound one.
            }
        }

        private static string GetString(string name, string defaultValue)
        {
            lock (s_lock)
            {
                string value;
                return s_values.TryGetValue(name, out value) ? value : defaultValue;
            }
        }

        private static void SetString(string name, string value)
        {
            lock (s_lock)
            {
                s_values[name] = value ?? string.Empty;
            }
        }

        private static int GetInt(string name, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(name, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private static double GetDouble(string name, double defaultValue)
        {
            double value;
            return double.TryParse(GetString(name, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        private static bool GetBool(string name, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetString(name, null), out value) ? value : defaultValue;
        }

        private static string GetFolder(string name, Environment.SpecialFolder folder, string sub)
        {
            string value = GetString(name, null);
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }
            string basePath = Environment.GetFolderPath(folder);
            return string.IsNullOrEmpty(sub) ? basePath : Path.Combine(basePath, sub);
        }

        private static string Inv(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        // ---- Start-up: the exporter that the start-up checkers look for.
        public static string VCExporterPath { get { return GetString("VCExporterPath", string.Empty); } set { SetString("VCExporterPath", value); } }
        public static string VCExporterVersion { get { return GetString("VCExporterVersion", string.Empty); } set { SetString("VCExporterVersion", value); } }

        // ---- Folders. The project folder has no closing separator: callers put one before the file name.
        public static string ProjectFolder
        {
            get
            {
                string folder = GetFolder("ProjectFolder", Environment.SpecialFolder.MyDocuments, "Briradex Projects");
                return Path.TrimEndingDirectorySeparator(folder);
            }
            set { SetString("ProjectFolder", value); }
        }
        public static string ExporteFolder { get { return GetFolder("ExporteFolder", Environment.SpecialFolder.MyVideos, null); } set { SetString("ExporteFolder", value); } }
        public static string MyMusicFolder { get { return GetFolder("MyMusicFolder", Environment.SpecialFolder.MyMusic, null); } set { SetString("MyMusicFolder", value); } }
        public static string BgmHistoryFilePath { get { return GetString("BgmHistoryFilePath", string.Empty); } set { SetString("BgmHistoryFilePath", value); } }
        public static string PMBPath { get { return GetString("PMBPath", string.Empty); } set { SetString("PMBPath", value); } }

        // ---- Window geometry, stored by MainFrame on closing.
        public static string WindowMaximize { get { return GetString("WindowMaximize", string.Empty); } set { SetString("WindowMaximize", value); } }
        public static double Width { get { return GetDouble("Width", 1024); } set { SetString("Width", Inv(value)); } }
        public static double Height { get { return GetDouble("Height", 600); } set { SetString("Height", Inv(value)); } }
        public static double Left { get { return GetDouble("Left", 0); } set { SetString("Left", Inv(value)); } }
        public static double Top { get { return GetDouble("Top", 0); } set { SetString("Top", Inv(value)); } }

        // ---- Material and music choices.
        /// <summary>Step length of a split video, in milliseconds.</summary>
        public static ulong AnimationExtendInterval
        {
            get
            {
                ulong value;
                return ulong.TryParse(GetString("AnimationExtendInterval", null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 10000;
            }
            set { SetString("AnimationExtendInterval", value.ToString(CultureInfo.InvariantCulture)); }
        }
        /// <summary>Most materials a project may hold.</summary>
        public static int MaterialMax { get { return GetInt("MaterialMax", 500); } set { SetString("MaterialMax", value.ToString(CultureInfo.InvariantCulture)); } }
        /// <summary>Non-zero: the material folder view also lists sub-folders.</summary>
        public static int CracbTrayReg { get { return GetInt("CracbTrayReg", 0); } set { SetString("CracbTrayReg", value.ToString(CultureInfo.InvariantCulture)); } }
        /// <summary>Non-zero: the music folder is searched one level down.</summary>
        public static int CracbBGMReg { get { return GetInt("CracbBGMReg", 0); } set { SetString("CracbBGMReg", value.ToString(CultureInfo.InvariantCulture)); } }
        public static string FilePathOfMusic { get { return GetString("FilePathOfMusic", string.Empty); } set { SetString("FilePathOfMusic", value); } }
        public static int MusicFileSelectedChannel { get { return GetInt("MusicFileSelectedChannel", 0); } set { SetString("MusicFileSelectedChannel", value.ToString(CultureInfo.InvariantCulture)); } }
        public static int MusicFileSelectedMode { get { return GetInt("MusicFileSelectedMode", 0); } set { SetString("MusicFileSelectedMode", value.ToString(CultureInfo.InvariantCulture)); } }
        public static bool MusicFileAutoPlay { get { return GetBool("MusicFileAutoPlay", false); } set { SetString("MusicFileAutoPlay", value.ToString()); } }
        public static bool MusicFileChorusPlay { get { return GetBool("MusicFileChorusPlay", false); } set { SetString("MusicFileChorusPlay", value.ToString()); } }
        /// <summary>The last chosen template category and template.</summary>
        public static string CategoryID { get { return GetString("CategoryID", string.Empty); } set { SetString("CategoryID", value); } }
        public static string TemplateID { get { return GetString("TemplateID", string.Empty); } set { SetString("TemplateID", value); } }
        /// <summary>Non-zero hides the disc templates.</summary>
        public static int DisableDiscTemplate { get { return GetInt("DisableDiscTemplate", 0); } set { SetString("DisableDiscTemplate", value.ToString(CultureInfo.InvariantCulture)); } }
        /// <summary>Bits of the messages the user chose not to see again.</summary>
        public static int HiddenMessage { get { return GetInt("HiddenMessage", 0); } set { SetString("HiddenMessage", value.ToString(CultureInfo.InvariantCulture)); } }

        // ---- Export options (values from VALUEMEANING).
        public static int UseFor { get { return GetInt("UseFor", VALUEMEANING.RESOLUTIONTYPEHD); } set { SetString("UseFor", value.ToString(CultureInfo.InvariantCulture)); } }
        /// <summary>
        /// An HD type other than AVCHD and HDV is MVC 3D, which needs its licence: without it the HD
        /// export stays AVCHD, whatever the settings file holds.
        /// </summary>
        public static int HDType
        {
            get
            {
                int type = GetInt("HDType", VALUEMEANING.HDTYPEAVCHD);
                bool isMVC = VALUEMEANING.HDTYPEAVCHD != type && VALUEMEANING.HDTYPEHDV != type;
                return isMVC && !PbProjectMgr.IsHaveMVCLisence ? VALUEMEANING.HDTYPEAVCHD : type;
            }
            set { SetString("HDType", value.ToString(CultureInfo.InvariantCulture)); }
        }
        public static int AVCHDQuality { get { return GetInt("AVCHDQuality", VALUEMEANING.AVCHDQUANLITYAVCHD555); } set { SetString("AVCHDQuality", value.ToString(CultureInfo.InvariantCulture)); } }
        public static int MPEG2Quality { get { return GetInt("MPEG2Quality", VALUEMEANING.MPEG2HD); } set { SetString("MPEG2Quality", value.ToString(CultureInfo.InvariantCulture)); } }
        public static int MP4Quality { get { return GetInt("MP4Quality", VALUEMEANING.MP4QUALITYAVCPF30); } set { SetString("MP4Quality", value.ToString(CultureInfo.InvariantCulture)); } }
        public static int Format { get { return GetInt("Format", VALUEMEANING.VIDEOFORMATNTSC); } set { SetString("Format", value.ToString(CultureInfo.InvariantCulture)); } }
        public static int Optimize { get { return GetInt("Optimize", VALUEMEANING.OPTIMIZEOFF); } set { SetString("Optimize", value.ToString(CultureInfo.InvariantCulture)); } }
        /// <summary>1: exported movies are registered with the photo library.</summary>
        public static int RegisterFolder { get { return GetInt("RegisterFolder", 0); } set { SetString("RegisterFolder", value.ToString(CultureInfo.InvariantCulture)); } }
        /// <summary>1: the materials are registered together with the movie.</summary>
        public static int WithMaterials { get { return GetInt("WithMaterials", 0); } set { SetString("WithMaterials", value.ToString(CultureInfo.InvariantCulture)); } }
        public static int WithLabels { get { return GetInt("WithLabels", VALUEMEANING.WITHLABLESNONE); } set { SetString("WithLabels", value.ToString(CultureInfo.InvariantCulture)); } }
        /// <summary>The labels last ticked for an export, stored as one line separated by ';'.</summary>
        public static string[] CheckedLabelsGUID
        {
            get
            {
                string value = GetString("CheckedLabelsGUID", string.Empty);
                return value.Length == 0 ? new string[0] : value.Split(';');
            }
            set { SetString("CheckedLabelsGUID", value == null ? string.Empty : string.Join(";", value)); }
        }
        /// <summary>The web service of the last upload.</summary>
        public static string ServiceType { get { return GetString("ServiceType", string.Empty); } set { SetString("ServiceType", value); } }
        public static bool WebUploadHD { get { return GetBool("WebUploadHD", false); } set { SetString("WebUploadHD", value.ToString()); } }

        // ---- The updater's menu items (shown only when a caption is configured).
        public static string UpdateMenuCaption { get { return GetString("UpdateMenuCaption", string.Empty); } set { SetString("UpdateMenuCaption", value); } }
        public static string HomePageMenuCaption { get { return GetString("HomePageMenuCaption", string.Empty); } set { SetString("HomePageMenuCaption", value); } }
    }
}
