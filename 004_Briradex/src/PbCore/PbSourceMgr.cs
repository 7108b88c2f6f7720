using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Poolbar.DataSource.ProjectData;
using Qualeno.DataSource.ProjectData;

namespace PbCore
{
    /// <summary>
    /// The scenes of the current project's timeline as the editor works on them: the current
    /// scene, the scene titles (saved or undone as a whole), replacing a scene's material and the
    /// thumbnails of the story board. Scenes made from the same video share their caption: a font
    /// change on one goes to the others too.
    /// </summary>
    public class PbSourceMgr
    {
        private const uint THUMBNAIL_WIDTH = 160;
        private static readonly string[] PHOTO_EXTENSIONS = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" };

        private static readonly SourceAdvanceCollection s_Collection = new SourceAdvanceCollection();
        private static MovieTimeline s_Timeline;
        private static int s_CurrentIndex = -1;
        private static List<Title> s_SavedTitles = new List<Title>();

        private static readonly Queue<int> s_AttachQueue = new Queue<int>();
        private static Dispatcher s_AttachDispatcher;
        private static bool s_IsAttachSuspended;

        public static bool IsClosedTxtDlg { get; set; }
        public static Briradex.QualeNo.Area.Material.MaterialArea MeterialArea { get; set; }

        /// <summary>
        /// The scenes of the project's timeline (empty without one).
        /// </summary>
        public static SourceAdvanceCollection GetSourceCollection()
        {
            MovieTimeline timeline = null == PbProjectMgr.CurrentProject ? null : PbProjectMgr.CurrentProject.TimelineObject as MovieTimeline;
            if (!ReferenceEquals(timeline, s_Timeline))
            {
                Fill(timeline);
            }
            return s_Collection;
        }

        public static SourceAdvance GetCurrentSource()
        {
            SourceAdvanceCollection scenes = GetSourceCollection();
            return 0 <= s_CurrentIndex && s_CurrentIndex < scenes.Count ? scenes[s_CurrentIndex] : null;
        }

        public static int GetCurrentSourceIndex()
        {
            return s_CurrentIndex;
        }

        public static void SetCurrentSource(int index)
        {
            s_CurrentIndex = index;
        }

        /// <summary>
        /// Lets go of the scenes, before the timeline is destroyed or replaced.
        /// </summary>
        public static void ClearOldCollection()
        {
            StopAttachImage();
            Fill(null);
        }

        /// <summary>
        /// Gives the scene its own caption object, when it shares one with other scenes.
        /// </summary>
        public static void CloneComment(int index)
        {
            Source scene = SceneAt(index);
            if (null == scene || null == scene.Title)
            {
                return;
            }
            foreach (SourceAdvance other in GetSourceCollection())
            {
                if (!ReferenceEquals(other.Source, scene) && ReferenceEquals(other.Source.Title, scene.Title))
                {
                    scene.Title = ((Title)scene.Title).Clone();
                    return;
                }
            }
        }

        /// <summary>
        /// Copies the font setting of the scene's caption to the captions of the other scenes of
        /// the same video.
        /// </summary>
        public static void UpdateSameComment(int index, FontInfoType type)
        {
            Source scene = SceneAt(index);
            if (null != scene)
            {
                s_Timeline.UpdateSameComment(scene, type);
            }
        }

        /// <summary>
        /// Puts the caption size of the other scenes of the same video back to the size they had,
        /// so their caption layout stays as it was.
        /// </summary>
        public static void SetOriginalTextSize(int index, ulong textSize)
        {
            Source scene = SceneAt(index);
            if (null == scene)
            {
                return;
            }
            foreach (Source other in s_Timeline.SameComment(scene))
            {
                other.Title.TitleEx.TextSize = textSize;
            }
        }

        /// <summary>
        /// Keeps the scene titles as they are now; UndoTitleCollection comes back to this.
        /// </summary>
        public static void SaveTitleCollection()
        {
            List<Title> saved = new List<Title>();
            foreach (SourceAdvance item in GetSourceCollection())
            {
                saved.Add(null == item.Title ? null : ((Title)item.Title).Clone());
            }
            s_SavedTitles = saved;
        }

        public static void UndoTitleCollection()
        {
            SourceAdvanceCollection scenes = GetSourceCollection();
            for (int i = 0; i < scenes.Count && i < s_SavedTitles.Count; i++)
            {
                if (null != scenes[i].Title && null != s_SavedTitles[i])
                {
                    ((Title)scenes[i].Title).CopyFrom(s_SavedTitles[i]);
                }
            }
        }

        /// <summary>
        /// The scene shows the new material from the frame given (of a video), for the same time.
        /// </summary>
        public static void ReplaceSource(IMaterialAdvanceBase material, SourceAdvance scene, ulong frameBegin, object oldMaterial)
        {
            Source source = scene.Source;
            bool isVideo = MaterialType.StillPicture != material.Type && MaterialType.Still != material.Type;
            source.Type = isVideo ? SourceType.Video : SourceType.Image;
            source.MaterialFile = material.Filename;
            source.ActiveRange = new SourceRange(isVideo ? MovieTimeline.FrameToMsec(frameBegin) : 0, source.TimelineRange.TimeDuration);
            scene.Thumbnail = null;
            int index = s_Collection.IndexOf(scene);
            if (null != s_AttachDispatcher && 0 <= index)
            {
                QueueAttach(index, 1);
            }
        }

        /// <summary>
        /// Moves the scene at from to the place to (ForwardExcute), or swaps the two.
        /// </summary>
        internal static void MoveSource(int from, int to, bool exchange)
        {
            SourceAdvanceCollection scenes = GetSourceCollection();
            if (from < 0 || to < 0 || from >= scenes.Count || to >= scenes.Count || from == to)
            {
                return;
            }
            IList<Source> order = s_Timeline.Scenes;
            if (exchange)
            {
                Source first = order[from];
                order[from] = order[to];
                order[to] = first;
                // Two moves, not replaces: the story board keeps its items (and the selection).
                scenes.Move(from, to);
                int back = from < to ? to - 1 : to + 1;
                if (back != from)
                {
                    scenes.Move(back, from);
                }
            }
            else
            {
                Source moved = order[from];
                order.RemoveAt(from);
                order.Insert(to, moved);
                scenes.Move(from, to);
            }
            s_Timeline.Layout();
        }

        /// <summary>
        /// Gives the scenes from start on their thumbnails, one at a time while the UI is idle.
        /// </summary>
        public static void AttachImage(int start, int count, PbControls.StoryBoardListView storyBoard)
        {
            s_AttachDispatcher = storyBoard.Dispatcher;
            QueueAttach(start, count);
        }

        public static void SuspendAttachImage()
        {
            s_IsAttachSuspended = true;
        }

        public static void ResumeAttachImage()
        {
            s_IsAttachSuspended = false;
            PostAttach();
        }

        public static void StopAttachImage()
        {
            lock (s_AttachQueue)
            {
                s_AttachQueue.Clear();
            }
        }

        /// <summary>
        /// A picture of the material at most width x height, turned as the material is turned; its
        /// StrongImage is null when it cannot be read.
        /// </summary>
        public static void GetStillImage(object material, uint width, uint height, out IThumbnailImage image)
        {
            ImageSource picture = ReadPicture(MaterialFile(material), width, height);
            IMaterialAdvanceBase turned = material as IMaterialAdvanceBase;
            if (picture is BitmapSource && null != turned && StillOrientationEnum.Landscape != turned.Orientation)
            {
                TransformedBitmap bitmap = new TransformedBitmap((BitmapSource)picture, new RotateTransform(90 * (int)turned.Orientation));
                bitmap.Freeze();
                picture = bitmap;
            }
            image = new StillImage(picture);
        }

        private static void Fill(MovieTimeline timeline)
        {
            s_Timeline = timeline;
            s_CurrentIndex = -1;
            s_Collection.Clear();
            s_Collection.ClearPlayList();
            if (null != timeline)
            {
                foreach (Source scene in timeline.Scenes)
                {
                    s_Collection.Add(new SourceAdvance(scene));
                }
            }
            SaveTitleCollection();
        }

        private static Source SceneAt(int index)
        {
            SourceAdvanceCollection scenes = GetSourceCollection();
            return 0 <= index && index < scenes.Count ? scenes[index].Source : null;
        }

        private static void QueueAttach(int start, int count)
        {
            lock (s_AttachQueue)
            {
                for (int i = start; i < start + count; i++)
                {
                    s_AttachQueue.Enqueue(i);
                }
            }
            PostAttach();
        }

        private static void PostAttach()
        {
            if (null != s_AttachDispatcher)
            {
                s_AttachDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(AttachNext));
            }
        }

        private static void AttachNext()
        {
            if (s_IsAttachSuspended)
            {
                return;
            }
            int index;
            lock (s_AttachQueue)
            {
                if (0 == s_AttachQueue.Count)
                {
                    return;
                }
                index = s_AttachQueue.Dequeue();
            }
            if (index < s_Collection.Count && null == s_Collection[index].Thumbnail)
            {
                SourceAdvance item = s_Collection[index];
                item.Thumbnail = ReadPicture(item.Source.MaterialFile, THUMBNAIL_WIDTH, THUMBNAIL_WIDTH);
            }
            PostAttach();
        }

        private static string MaterialFile(object material)
        {
            if (material is IMaterialAdvanceBase)
            {
                return ((IMaterialAdvanceBase)material).Filename;
            }
            if (material is Poolbar.DataSource.ProjectData.IMaterial)
            {
                return ((Poolbar.DataSource.ProjectData.IMaterial)material).Filename;
            }
            return material as string;
        }

        /// <summary>
        /// Decodes a photo at most width x height. Other files (videos) give null.
        /// </summary>
        private static ImageSource ReadPicture(string file, uint width, uint height)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file)
                || Array.IndexOf(PHOTO_EXTENSIONS, Path.GetExtension(file).ToLowerInvariant()) < 0)
            {
                return null;
            }
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(Path.GetFullPath(file));
                image.DecodePixelWidth = (int)width;
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception e) when (e is NotSupportedException || e is FileFormatException || e is IOException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }

        private class StillImage : IThumbnailImage
        {
            public StillImage(ImageSource image)
            {
                StrongImage = image;
            }

            public ImageSource StrongImage { get; private set; }
        }
    }
}
