using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using PbCore;

namespace Poolbar.DataSource.TemplateData
{
    /// <summary>
    /// The template library and the current template. The library is the catalogue
    /// Templates/Templates.xml beside the program: categories of templates, each with its sample
    /// movie, music and picture (paths relative to the catalogue), its music channel and its
    /// titles; and the music channels with their tracks.
    /// </summary>
    public class PbTemplateMgr
    {
        private static readonly object s_Lock = new object();
        private static readonly string s_LibraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "Templates.xml");
        private static TemplateAdvanceCollection s_Templates;
        private static List<TemplateCategory> s_Categories;
        private static List<MusicChannel> s_Channels;
        private static Template s_CurrentTemplate;

        public static int CurrentCategoryIndex { get; private set; }
        public static int CurrentTemplateIndex { get; private set; }
        public static bool IsCurrent3DTemplate { get; set; }

        /// <summary>
        /// 1 once the template stage has set the template.
        /// </summary>
        public static int isFromTemplateSet { get; set; }

        /// <summary>
        /// The view the template stage asked for; the library has one view of all templates.
        /// </summary>
        public static DataViewMode DataViewMode { get; private set; }

        public static TemplateAdvanceCollection GetTemplateCollection()
        {
            Load();
            return s_Templates;
        }

        public static IList<TemplateCategory> GetCategoryCollection()
        {
            Load();
            return s_Categories.AsReadOnly();
        }

        public static void SetDataViewMode(DataViewMode mode)
        {
            DataViewMode = mode;
        }

        public static TemplateAdvanceCollection GetDataViewCollection()
        {
            return GetTemplateCollection();
        }

        /// <summary>
        /// Makes the template at (category, index within category) current, with fresh titles.
        /// Unknown indices leave the current template as it was.
        /// </summary>
        public static void SetCurrentTemplate(int categoryIndex, int templateIndex)
        {
            foreach (TemplateAdvance item in GetTemplateCollection())
            {
                if (!item.IsSplittor && categoryIndex == item.CategoryIndex && templateIndex == item.TemplateIndex)
                {
                    SetCurrent(new Template(item));
                    return;
                }
            }
        }

        /// <summary>
        /// The current template; before any choice, the template last set on the template stage
        /// (PBEnvironment.CategoryID, TemplateID), or the first template of the library when the
        /// library has no such template.
        /// </summary>
        public static Template GetCurrentTemplate()
        {
            if (null == s_CurrentTemplate)
            {
                TemplateAdvance start = null;
                foreach (TemplateAdvance item in GetTemplateCollection())
                {
                    if (!item.IsSplittor && (null == start || (PBEnvironment.CategoryID == item.CategoryId && PBEnvironment.TemplateID == item.Id)))
                    {
                        start = item;
                    }
                }
                if (null != start)
                {
                    SetCurrent(new Template(start));
                }
            }
            return s_CurrentTemplate;
        }

        /// <summary>
        /// A new Template for the library entry with this uuid, or null when the library has none.
        /// </summary>
        public static Template FindTemplate(string uuid)
        {
            foreach (TemplateAdvance item in GetTemplateCollection())
            {
                if (!item.IsSplittor && string.Equals(uuid, item.Uuid, StringComparison.OrdinalIgnoreCase))
                {
                    return new Template(item);
                }
            }
            return null;
        }

        /// <summary>
        /// After a project load: its template becomes current (with the titles it saved) and the
        /// indices point at its library entry.
        /// </summary>
        public static void SetOldProjectTemplateIndex()
        {
            ITemplate projectTemplate = PbProjectMgr.CurrentProject.TemplateObject;
            Template template = projectTemplate as Template;
            if (null == template)
            {
                template = FindTemplate(projectTemplate.Uuid);
            }
            if (null != template)
            {
                SetCurrent(template);
            }
        }

        /// <summary>
        /// Copies of the current template's titles, to undo title edits with.
        /// </summary>
        public static void CloneTitleCollection(out List<ITitle> titles)
        {
            titles = new List<ITitle>();
            foreach (ITitle title in GetCurrentTemplate())
            {
                titles.Add(((Title)title).Clone());
            }
        }

        /// <summary>
        /// Puts the current template's titles back as the copies hold them.
        /// </summary>
        public static void UndoTitleCollection(List<ITitle> titles)
        {
            if (null == titles)
            {
                return;
            }
            int index = 0;
            foreach (ITitle title in GetCurrentTemplate())
            {
                if (index < titles.Count)
                {
                    ((Title)title).CopyFrom(titles[index]);
                }
                index++;
            }
        }

        internal static IList<MusicChannel> GetChannels()
        {
            Load();
            return s_Channels;
        }

        private static void SetCurrent(Template template)
        {
            s_CurrentTemplate = template;
            CurrentCategoryIndex = template.Source.CategoryIndex;
            CurrentTemplateIndex = template.Source.TemplateIndex;
            IsCurrent3DTemplate = template.Source.Is3D;
        }

        private static void Load()
        {
            lock (s_Lock)
            {
                if (null != s_Templates)
                {
                    return;
                }
                TemplateAdvanceCollection templates = new TemplateAdvanceCollection();
                List<TemplateCategory> categories = new List<TemplateCategory>();
                List<MusicChannel> channels = new List<MusicChannel>();
                if (File.Exists(s_LibraryPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(s_LibraryPath);
                    string baseDir = Path.GetDirectoryName(Path.GetFullPath(s_LibraryPath));
                    foreach (XmlElement channel in doc.DocumentElement.SelectNodes("Channel"))
                    {
                        channels.Add(ReadChannel(channel, baseDir));
                    }
                    foreach (XmlElement category in doc.DocumentElement.SelectNodes("Category"))
                    {
                        ReadCategory(category, categories.Count, baseDir, categories, templates);
                    }
                }
                s_Channels = channels;
                s_Categories = categories;
                s_Templates = templates;
            }
        }

        private static MusicChannel ReadChannel(XmlElement element, string baseDir)
        {
            MusicChannel channel = new MusicChannel(element.GetAttribute("Id"), element.GetAttribute("Name"), FullPath(baseDir, element.GetAttribute("Picture")));
            foreach (XmlElement music in element.SelectNodes("Music"))
            {
                channel.Files.Add(FullPath(baseDir, music.GetAttribute("File")));
            }
            return channel;
        }

        private static void ReadCategory(XmlElement element, int categoryIndex, string baseDir, List<TemplateCategory> categories, TemplateAdvanceCollection templates)
        {
            string categoryId = element.GetAttribute("Id");
            bool is3D = TemplateAdvance.STEREOSCOPIC_3D == element.GetAttribute("Stereoscopic");
            categories.Add(new TemplateCategory(categoryIndex, element.GetAttribute("Name"), is3D));
            int templateIndex = 0;
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement entry = node as XmlElement;
                if (null == entry)
                {
                    continue;
                }
                TemplateAdvance item = new TemplateAdvance();
                item.CategoryId = categoryId;
                item.CategoryIndex = categoryIndex;
                if ("Splittor" == entry.Name)
                {
                    item.IsSplittor = true;
                    item.TemplateIndex = -1;
                    templates.Add(item);
                    continue;
                }
                item.TemplateIndex = templateIndex++;
                item.Id = entry.GetAttribute("Id");
                item.Uuid = entry.GetAttribute("Uuid");
                item.Name = entry.GetAttribute("Name");
                item.Description = entry.GetAttribute("Description");
                item.MovieFile = FullPath(baseDir, entry.GetAttribute("Movie"));
                item.PictureFile = FullPath(baseDir, entry.GetAttribute("Picture"));
                item.ThumbnailPath = item.PictureFile;
                item.AudioFile = FullPath(baseDir, entry.GetAttribute("Audio"));
                item.AudioTitle = entry.GetAttribute("AudioTitle");
                item.MusicChannelID = entry.GetAttribute("Channel");
                item.Stereoscopic = is3D ? TemplateAdvance.STEREOSCOPIC_3D : string.Empty;
                foreach (XmlElement title in entry.SelectNodes("Title"))
                {
                    item.Titles.Add(ReadTitle(title));
                }
                templates.Add(item);
            }
        }

        /// <summary>
        /// Title colours are written ARGB in the catalogue and kept ABGR.
        /// </summary>
        private static Title ReadTitle(XmlElement element)
        {
            Title title = new Title(long.Parse(element.GetAttribute("Type"), CultureInfo.InvariantCulture), element.GetAttribute("Text"), element.GetAttribute("Font"));
            title.TitleEx.SetDefaults(
                "true" == element.GetAttribute("Bold"),
                "true" == element.GetAttribute("Italic"),
                "true" == element.GetAttribute("Over"),
                ulong.Parse(element.GetAttribute("Size"), CultureInfo.InvariantCulture),
                ColorEntry.ARGBtoABGR(ReadColor(element, "Color")),
                ColorEntry.ARGBtoABGR(ReadColor(element, "Edge")),
                ColorEntry.ARGBtoABGR(ReadColor(element, "Shadow")));
            return title;
        }

        private static ulong ReadColor(XmlElement element, string name)
        {
            string text = element.GetAttribute(name);
            return string.IsNullOrEmpty(text) ? 0 : ulong.Parse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        private static string FullPath(string baseDir, string relative)
        {
            return string.IsNullOrEmpty(relative) ? string.Empty : Path.GetFullPath(Path.Combine(baseDir, relative));
        }
    }

    /// <summary>
    /// A music channel of the library: a named set of tracks with a picture.
    /// </summary>
    internal class MusicChannel
    {
        private readonly List<string> m_Files = new List<string>();

        public MusicChannel(string id, string name, string picture)
        {
            Id = id;
            Name = name;
            Picture = picture;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Picture { get; private set; }

        public List<string> Files
        {
            get { return m_Files; }
        }
    }
}
