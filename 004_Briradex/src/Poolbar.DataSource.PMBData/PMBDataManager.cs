using System;
using System.Collections.Generic;
using Briradex.Stubs;

namespace Poolbar.DataSource.PMBData
{
    /// <summary>
    /// The files registered in the photo library, read once when the instance is made and kept
    /// until ReleaseResource; the editor asks it which added materials the library knows as 3D.
    /// </summary>
    public class PMBDataManager
    {
        private static PMBDataManager m_Instance;
        private readonly IList<PMBDataItem> m_Items;

        private PMBDataManager()
        {
            m_Items = PhotoLibrary.Files();
        }

        public static PMBDataManager Instance()
        {
            if (null == m_Instance)
            {
                m_Instance = new PMBDataManager();
            }
            return m_Instance;
        }

        public static bool IsHasInstance
        {
            get { return null != m_Instance; }
        }

        public static bool IsHasData
        {
            get { return 0 < Instance().m_Items.Count; }
        }

        public PMBDataItem FindItem(string filePath)
        {
            foreach (PMBDataItem item in m_Items)
            {
                if (PhotoLibrary.SamePath(item.FilePath, filePath))
                {
                    return item;
                }
            }
            return null;
        }

        public void ReleaseResource()
        {
            if (this == m_Instance)
            {
                m_Instance = null;
            }
        }
    }
}
