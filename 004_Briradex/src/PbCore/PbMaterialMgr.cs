using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Poolbar.DataSource.ProjectData;
using Poolbar.EngineFacade;
using PreviewControls;
using Qualeno.DataSource.ProjectData;

namespace PbCore
{
    /// <summary>
    /// The materials: the project's tray (GetMaterialCollection) and the folder view's pool of
    /// files on offer ("Iexplore"). Makes materials of files, expands videos into steps, turns
    /// pictures, sets the 3D state and fixes the order the materials take in the movie
    /// (SaveAllPriority). The project file is read and written by PbProjectMgr.
    /// </summary>
    public partial class PbMaterialMgr
    {
        private static readonly string[] PICTURE_EXTENSIONS = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff", ".mpo" };
        // A multi-picture file holds the left and right views of a 3D photo.
        private const string STEREO_PICTURE_EXTENSION = ".mpo";

        private static readonly MaterialAdvanceCollection s_Materials = new MaterialAdvanceCollection();
        private static readonly MaterialAdvanceCollection s_IexploreMaterials = new MaterialAdvanceCollection();
        private static readonly List<MaterialAdvanceBase> s_PriorityOrder = new List<MaterialAdvanceBase>();
        private static readonly Random s_Random = new Random();
        private static bool s_IexploreByTakenDate;
        private static ItemsControl s_BindingItemsControl;
        private static IMaterialAdvanceBase s_CurrentPlayMaterial;
        private static event ExtendIntervalChangedEventHandler s_ExtendIntervalChanged;

        /// <summary>
        /// Set when the project list starts a new project; the music stage then drops the choice
        /// of the project before and takes the template's music.
        /// </summary>
        public static bool m_IsBackToProject;

        public static MaterialAdvanceCollection GetMaterialCollection()
        {
            return s_Materials;
        }

        public static MaterialAdvanceCollection GetIexploreMaterialCollection()
        {
            return s_IexploreMaterials;
        }

        /// <summary>
        /// Number of materials in the project's tray (steps of expanded videos not counted).
        /// </summary>
        public static int GetMaterialNum()
        {
            return s_Materials.MaterialCount;
        }

        /// <summary>
        /// Makes the material of a file: a still picture or a video. Null, with the error, when
        /// the file is missing or of a kind the program does not take. The material is not put
        /// in a tray.
        /// </summary>
        public static MaterialAdvanceBase AddMaterial(string filePath, out FacadeException error)
        {
            error = null;
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                error = new FacadeException(Poolbar.EngineFacade.ErrorId.FAIL_FILE_NOT_FOUND_ERROR, filePath);
                return null;
            }
            if (!FileChecker.IsOfType(filePath, FileType.SupportFile))
            {
                error = new FacadeException(Poolbar.EngineFacade.ErrorId.FAIL_ADD_MATERIAL_EXCEPTION_ERROR, filePath);
                return null;
            }
            string extension = Path.GetExtension(filePath).ToLowerInvariant();
            if (Array.IndexOf(PICTURE_EXTENSIONS, extension) >= 0)
            {
                return new StillPicture(filePath, STEREO_PICTURE_EXTENSION == extension);
            }
            return new Animation(filePath, false, ReadVideoLength(filePath));
        }

        /// <summary>
        /// Adds the material of a file to the folder view's pool, in the pool's order; gives it
        /// (null when the file gave none).
        /// </summary>
        public static MaterialAdvanceBase AddIexploreMaterial(string filePath, out FacadeException error)
        {
            MaterialAdvanceBase material = AddMaterial(filePath, out error);
            if (null != material)
            {
                int place = s_IexploreMaterials.Count;
                while (0 < place && 0 < CompareInIexplore(s_IexploreMaterials[place - 1], material))
                {
                    place--;
                }
                s_IexploreMaterials.Insert(place, material);
            }
            return material;
        }

        /// <summary>
        /// Orders the folder view's pool by file name, or by the date taken (then by name); the
        /// steps of an expanded video stay after it. Materials added later keep the order.
        /// </summary>
        public static void SortIexploreMaterials(bool byTakenDate)
        {
            s_IexploreByTakenDate = byTakenDate;
            List<MaterialAdvanceBase> order = new List<MaterialAdvanceBase>(s_IexploreMaterials);
            order.Sort(CompareInIexplore);
            for (int i = 0; i < order.Count; i++)
            {
                int at = s_IexploreMaterials.IndexOf(order[i]);
                if (at != i)
                {
                    s_IexploreMaterials.Move(at, i);
                }
            }
        }

        private static int CompareInIexplore(MaterialAdvanceBase x, MaterialAdvanceBase y)
        {
            Animation videoX = x as Animation;
            Animation videoY = y as Animation;
            MaterialAdvanceBase headerX = null == videoX ? x : (MaterialAdvanceBase)videoX.Header;
            MaterialAdvanceBase headerY = null == videoY ? y : (MaterialAdvanceBase)videoY.Header;
            int result = s_IexploreByTakenDate ? ShootingDate(headerX).CompareTo(ShootingDate(headerY)) : 0;
            if (0 == result)
            {
                // As the folder's files are listed (ArrayList.Sort).
                result = string.Compare(headerX.Filename, headerY.Filename, StringComparison.CurrentCulture);
            }
            if (0 == result)
            {
                result = (null == videoX ? 0 : videoX.StartPoint).CompareTo(null == videoY ? 0 : videoY.StartPoint);
            }
            return result;
        }

        public static void ClearIexploreMaterial()
        {
            s_IexploreMaterials.Clear();
        }

        /// <summary>
        /// Takes a material out of the tray that holds it; a video goes with all its steps.
        /// </summary>
        public static void RemoveMaterial(IMaterialAdvanceBase material)
        {
            IAnimation animation = material as IAnimation;
            if (null != animation)
            {
                material = animation.Header;
            }
            MaterialAdvanceCollection collection = CollectionOf(material);
            if (null == collection)
            {
                return;
            }
            RemoveFollowers(collection, material as Animation);
            collection.Remove((MaterialAdvanceBase)material);
            s_PriorityOrder.Remove((MaterialAdvanceBase)material);
            if (ReferenceEquals(s_CurrentPlayMaterial, material))
            {
                s_CurrentPlayMaterial = null;
            }
        }

        /// <summary>
        /// Empties the project's tray.
        /// </summary>
        public static void RemoveClearMaterial()
        {
            s_Materials.Clear();
            s_PriorityOrder.Clear();
            s_CurrentPlayMaterial = null;
        }

        #region turning pictures
        /// <summary>
        /// Turns a picture a quarter anticlockwise.
        /// </summary>
        public static void TurnLeft(IStillPicture picture)
        {
            StillPicture still = picture as StillPicture;
            if (null != still)
            {
                still.Turn(false);
            }
        }

        /// <summary>
        /// Turns a picture a quarter clockwise.
        /// </summary>
        public static void TrunRight(IStillPicture picture)
        {
            StillPicture still = picture as StillPicture;
            if (null != still)
            {
                still.Turn(true);
            }
        }

        /// <summary>
        /// Turns the picture shown in the preview clockwise and gives its turned picture.
        /// </summary>
        public static IThumbnailImage PreviewTrunRightImage(IStillPicture picture)
        {
            TrunRight(picture);
            return TurnThumbnail(picture as MaterialAdvanceBase, 90);
        }

        public static IThumbnailImage PreviewTurnLeftImage(IStillPicture picture)
        {
            TurnLeft(picture);
            return TurnThumbnail(picture as MaterialAdvanceBase, -90);
        }

        private static IThumbnailImage TurnThumbnail(MaterialAdvanceBase material, double angle)
        {
            if (null == material || null == material.ThumbnailImage)
            {
                return null;
            }
            BitmapSource source = material.ThumbnailImage.StrongImage as BitmapSource;
            if (null == source)
            {
                return material.ThumbnailImage;
            }
            TransformedBitmap turned = new TransformedBitmap(source, new RotateTransform(angle));
            turned.Freeze();
            IThumbnailImage thumbnail = new TurnedThumbnail(turned);
            material.ThumbnailImage = thumbnail;
            return thumbnail;
        }

        private class TurnedThumbnail : IThumbnailImage
        {
            private readonly ImageSource m_Image;

            public TurnedThumbnail(ImageSource image)
            {
                m_Image = image;
            }

            public ImageSource StrongImage
            {
                get { return m_Image; }
            }
        }
        #endregion

        /// <summary>
        /// Marks a material (not a 3D file by itself) as 3D or back to 2D: a picture then holds
        /// its two views side by side, a video is stereoscopic.
        /// </summary>
        public static void SetTo3DLogic(object material, bool isTo3D)
        {
            MaterialAdvanceBase advance = material as MaterialAdvanceBase;
            if (null == advance || advance.IsOriginal3D)
            {
                return;
            }
            if (!isTo3D)
            {
                advance.TreeDFrameStructure = TreeDStructureInfoEnum.Normal;
            }
            else if (advance is IStillPicture)
            {
                advance.TreeDFrameStructure = TreeDStructureInfoEnum.UnilateralCross2D;
            }
            else
            {
                advance.TreeDFrameStructure = TreeDStructureInfoEnum.Stereoscopic3D;
            }
        }

        #region expanding videos
        /// <summary>
        /// Number of steps a video of this length takes at this interval.
        /// </summary>
        private static int StepCount(ulong length, ulong interval)
        {
            if (0 == interval || 0 == length)
            {
                return 1;
            }
            return (int)((length + interval - 1) / interval);
        }

        /// <summary>
        /// Whether expanding the video would put more items in its tray than it may show.
        /// </summary>
        public static bool IsBeyondThumbnailMax(IAnimation animation)
        {
            Animation header = null == animation ? null : animation.Header as Animation;
            MaterialAdvanceCollection collection = CollectionOf(header);
            if (null == collection || header.IsExtend)
            {
                return false;
            }
            int steps = StepCount(header.MediaLength, PBEnvironment.AnimationExtendInterval);
            return collection.Count + steps - 1 > PBEnvironment.MaterialMax;
        }

        /// <summary>
        /// Splits a video into steps of extendInterval ms: its followers go right after it in its
        /// tray. A video no longer than one step stays as it is.
        /// </summary>
        public static void ExtendOneAnimation(IAnimation animation, ulong extendInterval)
        {
            Animation header = null == animation ? null : animation.Header as Animation;
            MaterialAdvanceCollection collection = CollectionOf(header);
            if (null == collection || header.IsExtend)
            {
                return;
            }
            int steps = StepCount(header.MediaLength, extendInterval);
            if (steps < 2)
            {
                return;
            }
            int index = collection.IndexOf(header);
            for (int i = 1; i < steps; i++)
            {
                ulong start = (ulong)i * extendInterval;
                ulong length = Math.Min(extendInterval, header.MediaLength - start);
                collection.Insert(index + i, new Animation(header, start, length));
            }
            header.SetExpanded(steps, extendInterval);
        }

        /// <summary>
        /// Joins an expanded video (a header, or one of its steps) again: its followers leave the
        /// tray. The interval the video was expanded with is not needed: the followers are found
        /// by their header.
        /// </summary>
        public static void CloseOneAnimation(object animation, ulong extendInterval)
        {
            IAnimation video = animation as IAnimation;
            Animation header = null == video ? null : video.Header as Animation;
            MaterialAdvanceCollection collection = CollectionOf(header);
            if (null == collection || !header.IsExtend)
            {
                return;
            }
            RemoveFollowers(collection, header);
            header.SetExpanded(1, header.MediaLength);
        }

        /// <summary>
        /// Sets the step length (ms) of expanded videos and tells the trays, which expand their
        /// videos again.
        /// </summary>
        public static void SetExtendInternal(int extendMsec)
        {
            ulong old = PBEnvironment.AnimationExtendInterval;
            if (extendMsec <= 0 || old == (ulong)extendMsec)
            {
                return;
            }
            PBEnvironment.AnimationExtendInterval = (ulong)extendMsec;
            ExtendIntervalChangedEventHandler handler = s_ExtendIntervalChanged;
            if (null != handler)
            {
                handler(new ExtendIntervalChangedEventArgs(old));
            }
        }

        public static void RegisteExtendIntervalChanged(ExtendIntervalChangedEventHandler handler)
        {
            s_ExtendIntervalChanged += handler;
        }

        public static void UnRegisteExtendIntervalChanged(ExtendIntervalChangedEventHandler handler)
        {
            s_ExtendIntervalChanged -= handler;
        }

        private static void RemoveFollowers(MaterialAdvanceCollection collection, Animation header)
        {
            if (null == header)
            {
                return;
            }
            for (int i = collection.Count - 1; i >= 0; i--)
            {
                Animation follower = collection[i] as Animation;
                if (null != follower && AnimationExtendType.Extend == follower.AnimationExtendType && ReferenceEquals(follower.Header, header))
                {
                    collection.RemoveAt(i);
                }
            }
        }
        #endregion

        #region order in the movie
        /// <summary>
        /// Fixes the order the project's materials take in the movie, by the project's order
        /// rule: as arranged in the tray, by shooting date, or shuffled.
        /// </summary>
        public static void SaveAllPriority()
        {
            List<MaterialAdvanceBase> order = new List<MaterialAdvanceBase>(s_Materials);
            TacticOrderOfMaterials rule = null == PbProjectMgr.CurrentProject
                ? TacticOrderOfMaterials.Arranged
                : PbProjectMgr.CurrentProject.TacticOrder;
            if (TacticOrderOfMaterials.ShootingDate == rule)
            {
                // A stable sort keeps the steps of a video (same date) in their order.
                order = order.OrderBy(m => ShootingDate(m)).ToList();
            }
            else if (TacticOrderOfMaterials.Random == rule)
            {
                for (int i = order.Count - 1; i > 0; i--)
                {
                    int j = s_Random.Next(i + 1);
                    MaterialAdvanceBase swap = order[i];
                    order[i] = order[j];
                    order[j] = swap;
                }
            }
            s_PriorityOrder.Clear();
            s_PriorityOrder.AddRange(order);
        }

        /// <summary>
        /// The date a material was taken: the file's date ("s" form) or the photo library's
        /// (written as that culture writes dates); the earliest date when it has none.
        /// </summary>
        private static DateTime ShootingDate(MaterialAdvanceBase material)
        {
            string text = Convert.ToString(material.DateTime, CultureInfo.InvariantCulture);
            DateTime date;
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// The project's materials in the order SaveAllPriority fixed; the tray order before it
        /// ran, and materials added since come last.
        /// </summary>
        public static IList<MaterialAdvanceBase> GetPriorityMaterials()
        {
            List<MaterialAdvanceBase> order = new List<MaterialAdvanceBase>();
            foreach (MaterialAdvanceBase material in s_PriorityOrder)
            {
                if (s_Materials.Contains(material))
                {
                    order.Add(material);
                }
            }
            foreach (MaterialAdvanceBase material in s_Materials)
            {
                if (!order.Contains(material))
                {
                    order.Add(material);
                }
            }
            return order;
        }
        #endregion

        #region the views
        /// <summary>
        /// The list that shows the tray now (the preview steps through its items); null unbinds.
        /// A list not yet bound is bound to the materials of the tray (IMaterialTrayUI) it is in.
        /// </summary>
        public static void BindingItemsControl(ItemsControl itemsControl)
        {
            s_BindingItemsControl = itemsControl;
            DependencyObject owner = itemsControl;
            while (null != owner && !(owner is IMaterialTrayUI))
            {
                owner = LogicalTreeHelper.GetParent(owner);
            }
            if (null != owner && null == itemsControl.ItemsSource)
            {
                itemsControl.ItemsSource = ((IMaterialTrayUI)owner).MaterialCollection;
            }
        }

        public static ItemsControl GetBindingItemsControl()
        {
            return s_BindingItemsControl;
        }

        /// <summary>
        /// Lets the engine play the current play material in the preview's area.
        /// </summary>
        public static void BindPlayWindow(Border playArea)
        {
            PbProjectMgr.BindPlayWindow(playArea);
        }

        public static void SetCurrentPlayMaterial(IMaterialAdvanceBase material)
        {
            s_CurrentPlayMaterial = material;
        }

        public static IMaterialAdvanceBase GetCurrentPlayMaterial()
        {
            return s_CurrentPlayMaterial;
        }

        /// <summary>
        /// The trays show their materials as pictures.
        /// </summary>
        public static DataViewMode GetDataViewMode()
        {
            return DataViewMode.Symbol;
        }

        /// <summary>
        /// Pictures of music files (cover art) by file path, kept while the music stage is used.
        /// </summary>
        public static Dictionary<string, BitmapSource> GetBGMThumbnails()
        {
            return Thumbnails.BGM;
        }

        /// <summary>
        /// Pictures of the folder view's files by path, kept while the folder is shown.
        /// </summary>
        public static Dictionary<string, ImageSource> GetFileThumbnails()
        {
            return Thumbnails.Files;
        }

        // Apart, so that the material logic does not load WPF.
        private static class Thumbnails
        {
            public static readonly Dictionary<string, BitmapSource> BGM = new Dictionary<string, BitmapSource>(StringComparer.OrdinalIgnoreCase);
            public static readonly Dictionary<string, ImageSource> Files = new Dictionary<string, ImageSource>(StringComparer.OrdinalIgnoreCase);
        }
        #endregion

        /// <summary>
        /// The tray that holds the material, null when none does.
        /// </summary>
        private static MaterialAdvanceCollection CollectionOf(IMaterialAdvanceBase material)
        {
            if (null == material)
            {
                return null;
            }
            if (s_Materials.IndexOf(material) >= 0)
            {
                return s_Materials;
            }
            return s_IexploreMaterials.IndexOf(material) >= 0 ? s_IexploreMaterials : null;
        }

        /// <summary>
        /// Length of a video in milliseconds as the engine reads it, 0 while unknown.
        /// </summary>
        private static ulong ReadVideoLength(string filePath)
        {
            long length = PbFacadeManager.CreateFacade().GetMediaLength(filePath);
            return 0 < length ? (ulong)length : 0;
        }
    }
}
