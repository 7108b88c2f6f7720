// The background task that makes the thumbnails of materials: for each material in
// AttachImageMaterialList it reads the engine's picture of the file, turned as the picture is
// turned and, for a picture marked 3D (two views side by side), only the left view, and reports it
// through TaskWorking with an AttachImageTaskWorkingEventArgs. Setting it on the material is the
// receiver's job (on the UI thread, through Dispatcher).
using System.Collections;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using PreviewControls;
using Qualeno.DataSource.ProjectData;

namespace PbCore
{
    public class AttachImageTaskCommand : TaskCommandBase
    {
        public const int THUMBNAIL_WIDTH = 160;
        public const int THUMBNAIL_HEIGHT = 120;

        private readonly ArrayList m_attachImageMaterialList = new ArrayList();
        private readonly Dispatcher m_dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// The materials (IMaterialAdvanceBase) to make thumbnails of, in order.
        /// </summary>
        public ArrayList AttachImageMaterialList
        {
            get { return m_attachImageMaterialList; }
        }

        /// <summary>
        /// The dispatcher of the thread that made the task.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return m_dispatcher; }
        }

        protected override void Work()
        {
            object[] materials;
            lock (m_attachImageMaterialList.SyncRoot)
            {
                materials = m_attachImageMaterialList.ToArray();
            }
            foreach (object item in materials)
            {
                IMaterialAdvanceBase material = item as IMaterialAdvanceBase;
                if (null != material)
                {
                    OnTaskWorking(new AttachImageTaskWorkingEventArgs(material, MakeThumbnail(material)));
                }
            }
        }

        private static IThumbnailImage MakeThumbnail(IMaterialAdvanceBase material)
        {
            BitmapSource picture = new global::Qualeno.EngineFacade.EngineFacade().GetThumbnail(material.Filename, THUMBNAIL_WIDTH, THUMBNAIL_HEIGHT);
            if (null == picture)
            {
                return null;
            }
            if (TreeDStructureInfoEnum.UnilateralCross2D == material.TreeDFrameStructure && 1 < picture.PixelWidth)
            {
                picture = new CroppedBitmap(picture, new Int32Rect(0, 0, picture.PixelWidth / 2, picture.PixelHeight));
            }
            if (material is IStillPicture && StillOrientationEnum.Landscape != material.Orientation)
            {
                picture = new TransformedBitmap(picture, new RotateTransform(90 * (int)material.Orientation));
            }
            picture.Freeze();
            return new Thumbnail(picture);
        }

        private sealed class Thumbnail : IThumbnailImage
        {
            private readonly ImageSource m_image;

            public Thumbnail(ImageSource image)
            {
                m_image = image;
            }

            public ImageSource StrongImage
            {
                get { return m_image; }
            }
        }
    }
}
