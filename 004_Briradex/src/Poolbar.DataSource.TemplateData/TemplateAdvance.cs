using System.Collections.Generic;
using Poolbar.DataSource.MusicData;

namespace Poolbar.DataSource.TemplateData
{
    /// <summary>
    /// One entry of the template library, as the catalogue gives it, with its place (category
    /// index, index within the category) and the titles it puts on a movie.
    /// </summary>
    public class TemplateAdvance : ITemplate
    {
        public const string STEREOSCOPIC_3D = "3D";

        private List<PbCore.Title> m_Titles = new List<PbCore.Title>();

        public string AudioFile { get; internal set; }
        public string AudioTitle { get; internal set; }
        public string CategoryId { get; internal set; }
        public int CategoryIndex { get; internal set; }
        public string Description { get; internal set; }
        public string Id { get; internal set; }
        public bool IsSplittor { get; internal set; }
        public string MovieFile { get; internal set; }
        public string MusicChannelID { get; internal set; }
        public string Name { get; internal set; }
        public string PictureFile { get; internal set; }
        public string Stereoscopic { get; internal set; }
        public int TemplateIndex { get; internal set; }
        public string ThumbnailPath { get; internal set; }
        public string Uuid { get; internal set; }

        /// <summary>
        /// The tracks of the template's music channel; null until PbChannelMgr.FillChannelExMusic.
        /// </summary>
        public IEnumerable<IMusicData> MusicCollection { get; internal set; }

        public bool Is3D
        {
            get { return STEREOSCOPIC_3D == Stereoscopic; }
        }

        /// <summary>
        /// The titles as the catalogue defines them; a Template takes copies.
        /// </summary>
        internal List<PbCore.Title> Titles
        {
            get { return m_Titles; }
        }
    }
}
