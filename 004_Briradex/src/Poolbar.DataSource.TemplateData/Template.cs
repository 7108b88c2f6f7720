/*
 * Wraps a library template for one project. The name, file and description fields are read from
 * the source TemplateAdvance on every get. The titles are copied once, in the constructor, each by
 * Clone(), into a list this object owns. FindTitle, Count and enumeration all work on that list,
 * in the source's order.
 */
using System.Collections;
using System.Collections.Generic;
using PbCore;

namespace Poolbar.DataSource.TemplateData
{
    /// <summary>
    /// The template a project uses: the library entry plus its own copies of the titles, which the
    /// user may edit.
    /// </summary>
    public class Template : ITemplate, IEnumerable<ITitle>
    {
        private readonly TemplateAdvance m_Source;
        private readonly List<ITitle> m_Titles = new List<ITitle>();

        public Template(TemplateAdvance source)
        {
            m_Source = source;
            // A null source throws here, when its Titles is read, after m_Source has already been
            // set.
            foreach (Title title in source.Titles)
            {
                m_Titles.Add(title.Clone());
            }
        }

        public TemplateAdvance Source
        {
            get { return m_Source; }
        }

        /// <summary>
        /// These read through on every call, so a later change to the source entry shows here too.
        /// </summary>
        public string AudioFile { get { return m_Source.AudioFile; } }
        public string AudioTitle { get { return m_Source.AudioTitle; } }
        public string CategoryId { get { return m_Source.CategoryId; } }
        public string Description { get { return m_Source.Description; } }
        public string Id { get { return m_Source.Id; } }
        public string MovieFile { get { return m_Source.MovieFile; } }
        public string MusicChannelID { get { return m_Source.MusicChannelID; } }
        public string Name { get { return m_Source.Name; } }
        public string PictureFile { get { return m_Source.PictureFile; } }
        public string ThumbnailPath { get { return m_Source.ThumbnailPath; } }
        public string Uuid { get { return m_Source.Uuid; } }

        /// <summary>
        /// This counts the copied titles, fixed at construction, since nothing here adds or removes
        /// any.
        /// </summary>
        public int Count
        {
            get { return m_Titles.Count; }
        }

        /// <summary>
        /// The first title of the given type, or null.
        /// </summary>
        public ITitle FindTitle(long titleType)
        {
            // The scan runs in list order, so when two titles share a type, the earlier one is
            // returned; each call costs one pass over the list.
            foreach (ITitle title in m_Titles)
            {
                if (titleType == title.TitleType)
                {
                    return title;
                }
            }
            return null;
        }

        public IEnumerator<ITitle> GetEnumerator()
        {
            return m_Titles.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_Titles.GetEnumerator();
        }
    }
}
