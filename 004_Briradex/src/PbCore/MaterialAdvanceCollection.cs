using System;
using System.Collections.ObjectModel;

namespace PbCore
{
    /// <summary>
    /// The materials of a tray in their order, followers of an expanded video directly after
    /// their header. A list view shows it as it changes.
    /// </summary>
    public class MaterialAdvanceCollection : ObservableCollection<MaterialAdvanceBase>
    {
        /// <summary>Number of videos (headers).</summary>
        public int AnimationCount
        {
            get
            {
                int count = 0;
                foreach (MaterialAdvanceBase material in this)
                {
                    Animation animation = material as Animation;
                    if (null != animation && AnimationExtendType.Header == animation.AnimationExtendType)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>Number of expanded videos.</summary>
        public int ExpandAnimationCount
        {
            get
            {
                int count = 0;
                foreach (MaterialAdvanceBase material in this)
                {
                    Animation animation = material as Animation;
                    if (null != animation && AnimationExtendType.Header == animation.AnimationExtendType && animation.IsExtend)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>Number of materials, the steps of expanded videos not counted.</summary>
        public int MaterialCount
        {
            get { return Count - FollowerCount; }
        }

        private int FollowerCount
        {
            get
            {
                int count = 0;
                foreach (MaterialAdvanceBase material in this)
                {
                    Animation animation = material as Animation;
                    if (null != animation && AnimationExtendType.Extend == animation.AnimationExtendType)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public bool CheckMaterialExist(string filePath)
        {
            return null != FindMaterial(filePath);
        }

        /// <summary>
        /// The material (the header for a video) of the file, paths compared without case; null
        /// when the tray does not hold it.
        /// </summary>
        public IMaterialAdvanceBase FindMaterial(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            foreach (MaterialAdvanceBase material in this)
            {
                if (string.Equals(material.Filename, filePath, StringComparison.OrdinalIgnoreCase))
                {
                    return material;
                }
            }
            return null;
        }

        public int IndexOf(IMaterialAdvanceBase material)
        {
            return base.IndexOf(material as MaterialAdvanceBase);
        }
    }
}
