/*
 * Save builds the whole XmlDocument in memory from the project, the tray's materials and the
 * timeline's own XML, and only then writes it to disk. Load parses the file into a new PbProject
 * and a list of re-added materials, handing each Material element to MaterialOf, which asks
 * PbMaterialMgr for the file and then lays the stored attributes over it. Enum and number
 * attributes go through EnumOf and Number, so a missing or unreadable value becomes a default
 * instead of an exception. Save and Load share ROOT and the attribute names, which must stay the
 * same on both sides.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Poolbar.DataSource.ProjectData;
using Poolbar.EngineFacade;
using PreviewControls;

namespace PbCore
{
    /// <summary>
    /// The project file (.vmp), plain XML:
    ///   &lt;VMCreatorProject Version="1"&gt;
    ///     &lt;Settings Aspect= MovieLength= VoiceChoice= TacticOrder= MixRate= BadShot= /&gt;
    ///     &lt;Template Uuid= /&gt;
    ///     &lt;Music File= /&gt;
    ///     &lt;Materials&gt;
    ///       &lt;Material Type="StillPicture" File= Date= Structure= Orientation= /&gt;
    ///       &lt;Material Type="Video" File= Date= Structure= Length= [Step=] /&gt;  (Step: expanded)
    ///     &lt;/Materials&gt;
    ///     &lt;Timeline ...&gt;  (MovieTimeline.ToXml: the scenes and their titles; only once made)
    ///   &lt;/VMCreatorProject&gt;
    /// Lengths are milliseconds; the steps of an expanded video are not written but made again.
    /// </summary>
    internal static class ProjectFile
    {
        public const string ROOT = "VMCreatorProject";
        private const string VERSION = "1";

        /// <summary>
        /// Writes the project and its materials (in tray order). False when the file cannot be
        /// written; an existing file is then left as it was.
        /// </summary>
        public static bool Save(PbProject project, IEnumerable<MaterialAdvanceBase> materials, string path)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(ROOT);
            root.SetAttribute("Version", VERSION);
            doc.AppendChild(root);

            XmlElement settings = Append(root, "Settings");
            // Enums are written by name, which EnumOf parses back; numbers use the invariant
            // culture, so Number reads them whatever culture the user runs.
            settings.SetAttribute("Aspect", project.Aspect.ToString());
            settings.SetAttribute("MovieLength", project.MovieLength.ToString(CultureInfo.InvariantCulture));
            settings.SetAttribute("VoiceChoice", project.VoiceChoice.ToString());
            settings.SetAttribute("TacticOrder", project.TacticOrder.ToString());
            settings.SetAttribute("MixRate", project.MixRate.ToString(CultureInfo.InvariantCulture));
            settings.SetAttribute("BadShot", project.BadShot.ToString());
            Append(root, "Template").SetAttribute("Uuid", project.TemplateUuid);
            // A project without music writes an empty File, which Load turns into an empty
            // AudioFile and UserAudio_None.
            Append(root, "Music").SetAttribute("File", project.AudioFile ?? string.Empty);

            XmlElement list = Append(root, "Materials");
            foreach (MaterialAdvanceBase material in materials)
            {
                Animation video = material as Animation;
                // Entries whose extend type is Extend are skipped; the video they were expanded
                // from writes its step length as Step, and Load returns that length with the
                // material so it can be expanded again.
                if (null != video && AnimationExtendType.Extend == video.AnimationExtendType)
                {
                    continue;
                }
                XmlElement element = Append(list, "Material");
                element.SetAttribute("Type", material.Type.ToString());
                element.SetAttribute("File", material.Filename);
                element.SetAttribute("Date", Convert.ToString(material.DateTime, CultureInfo.InvariantCulture));
                element.SetAttribute("Structure", material.TreeDFrameStructure.ToString());
                // Only non-video materials get Orientation and only videos get Length; Load
                // applies Orientation just to a StillPicture and Length just to an Animation.
                if (null == video)
                {
                    element.SetAttribute("Orientation", material.Orientation.ToString());
                }
                else
                {
                    element.SetAttribute("Length", video.MediaLength.ToString(CultureInfo.InvariantCulture));
                    if (video.IsExtend)
                    {
                        element.SetAttribute("Step", video.Timelength.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }

            MovieTimeline timeline = project.TimelineObject as MovieTimeline;
            if (null != timeline)
            {
                // The timeline writes its own element, which Load finds by
                // MovieTimeline.ELEMENT_NAME; a project without a MovieTimeline gets none.
                root.AppendChild(timeline.ToXml(doc));
            }

            // The document goes to path plus .tmp and is then moved over path with overwrite on,
            // so a failure while writing leaves any existing file at path untouched.
            string temp = path + ".tmp";
            try
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(temp, writerSettings))
                {
                    doc.Save(writer);
                }
                File.Move(temp, path, true);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                // The temp file is removed on failure; errors while removing it are swallowed so
                // the method still returns false.
                try
                {
                    File.Delete(temp);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
                return false;
            }
        }

        /// <summary>
        /// Reads a project file: the project, and its materials in order, each expanded video
        /// followed by the step length it was expanded with (0: not expanded). Materials whose
        /// file is gone are left out and counted in missing, and so are their scenes (no timeline
        /// when none is left). False when the file is no project.
        /// </summary>
        public static bool Load(string path, out PbProject project, out List<KeyValuePair<MaterialAdvanceBase, ulong>> materials, out int missing)
        {
            project = null;
            materials = new List<KeyValuePair<MaterialAdvanceBase, ulong>>();
            missing = 0;
            XmlDocument doc = new XmlDocument();
            // With no resolver, a DTD or external entity named in the file is not fetched while
            // loading.
            doc.XmlResolver = null;
            try
            {
                doc.Load(path);
            }
            catch (Exception e) when (e is XmlException || e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return false;
            }
            XmlElement root = doc.DocumentElement;
            // Well-formed XML with another root is refused too; project stays null in both false
            // cases.
            if (null == root || ROOT != root.Name)
            {
                return false;
            }

            project = new PbProject();
            // Filename is stored as a full path, so a relative path given to Load still points at
            // the file later.
            project.Filename = Path.GetFullPath(path);
            // Without a Settings element the project keeps its constructor values; with one, a
            // missing MovieLength or MixRate becomes 0 through Number, while a missing enum keeps
            // the current value.
            XmlElement settings = root["Settings"];
            if (null != settings)
            {
                project.Aspect = EnumOf(settings.GetAttribute("Aspect"), project.Aspect);
                project.MovieLength = (long)Number(settings.GetAttribute("MovieLength"));
                project.VoiceChoice = EnumOf(settings.GetAttribute("VoiceChoice"), project.VoiceChoice);
                project.TacticOrder = EnumOf(settings.GetAttribute("TacticOrder"), project.TacticOrder);
                project.MixRate = (uint)Number(settings.GetAttribute("MixRate"));
                // Matches the "True" that bool.ToString wrote, in any case; anything else, a
                // missing attribute included, gives false.
                project.BadShot = bool.TrueString.Equals(settings.GetAttribute("BadShot"), StringComparison.OrdinalIgnoreCase);
            }
            XmlElement template = root["Template"];
            project.TemplateUuid = null == template ? string.Empty : template.GetAttribute("Uuid");
            XmlElement music = root["Music"];
            project.AudioFile = null == music ? string.Empty : music.GetAttribute("File");
            // Music read from a project is classified against the template once it is chosen.
            project.AudioType = 0 < project.AudioFile.Length ? UserAudioType.PROJECT : UserAudioType.UserAudio_None;

            XmlElement list = root["Materials"];
            if (null != list)
            {
                foreach (XmlElement element in list.SelectNodes("Material"))
                {
                    MaterialAdvanceBase material = MaterialOf(element);
                    if (null == material)
                    {
                        missing++;
                        continue;
                    }
                    // A missing Step gives 0, the value that marks a video as not expanded.
                    materials.Add(new KeyValuePair<MaterialAdvanceBase, ulong>(material, Number(element.GetAttribute("Step"))));
                }
            }

            XmlElement timeline = root[MovieTimeline.ELEMENT_NAME];
            if (null != timeline)
            {
                try
                {
                    // When FromXml throws one of the caught exceptions, TimelineObject stays as
                    // the new PbProject set it.
                    project.TimelineObject = MovieTimeline.FromXml(timeline);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
                {
                    // A timeline that cannot be read is made again from the materials.
                }
            }
            return true;
        }

        /// <summary>
        /// Re-adds one material through PbMaterialMgr.AddMaterial and restores the saved attributes
        /// on it; gives null, which Load counts as missing, when AddMaterial gives none, and the
        /// reported error is dropped.
        /// </summary>
        private static MaterialAdvanceBase MaterialOf(XmlElement element)
        {
            string file = element.GetAttribute("File");
            FacadeException error;
            MaterialAdvanceBase material = PbMaterialMgr.AddMaterial(file, out error);
            if (null == material)
            {
                return null;
            }
            Animation video = material as Animation;
            ulong length = Number(element.GetAttribute("Length"));
            // When the video's MediaLength comes back 0 but the file stored one, e.g.
            // Length="12000", the material is rebuilt as a new Animation carrying 12000 ms.
            if (null != video && 0 == video.MediaLength && 0 < length)
            {
                material = new Animation(file, video.IsOriginal3D, length);
            }
            string date = element.GetAttribute("Date");
            // An empty Date keeps the date AddMaterial gave the material.
            if (0 < date.Length)
            {
                material.DateTime = date;
            }
            // A material that is 3D by itself keeps the structure it was read with; only the
            // others take the saved Structure, Normal when unreadable.
            if (!material.IsOriginal3D)
            {
                material.TreeDFrameStructure = EnumOf(element.GetAttribute("Structure"), TreeDStructureInfoEnum.Normal);
            }
            StillPicture still = material as StillPicture;
            if (null != still)
            {
                still.SetOrientation(EnumOf(element.GetAttribute("Orientation"), StillOrientationEnum.Landscape));
            }
            return material;
        }

        private static XmlElement Append(XmlElement parent, string name)
        {
            // Creating through parent.OwnerDocument keeps the new element in the document it is
            // appended to, which AppendChild requires.
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(element);
            return element;
        }

        private static T EnumOf<T>(string text, T defaultValue) where T : struct
        {
            T value;
            // Enum.TryParse accepts names and numbers alike; IsDefined then rejects numbers
            // outside the enum, so "99" gives defaultValue, as do an empty or unknown name.
            return Enum.TryParse(text, out value) && Enum.IsDefined(typeof(T), value) ? value : defaultValue;
        }

        private static ulong Number(string text)
        {
            ulong value;
            // Only non-negative whole numbers parse: "", "-5", "1.5" or a value above
            // ulong.MaxValue all give 0.
            return ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
