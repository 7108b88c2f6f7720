/*
 * Fills the ImageSource of film entries on a background thread, taking each image from
 * ImageCacheManager at the size given to the constructor. Start walks the whole list from index 0,
 * while StartByIndex walks from the start index to the end and then wraps to the front. Two
 * manual-reset events link the worker to its caller. The worker checks m_endWaitHandle before each
 * entry and keeps going only while it is signaled. It signals m_InWorkWaitHandle when it leaves,
 * and that is what Stop blocks on.
 */
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;

namespace PreviewControls
{
    /// <summary>
    /// フィルム画像取得処理
    /// </summary>
    public class ImageAsynchronous : IImageAsynchronous
    {
        #region Private フィールド

        /// <summary>
        /// フィルム情報 リスト
        /// </summary>
        private IFilmRollList m_Datalist;

        /// <summary>
        /// 画像幅
        /// </summary>
        private uint m_imageWidth;

        /// <summary>
        /// 画像高さ
        /// </summary>
        private uint m_imageHeight;

        /// <summary>
        /// 画像取得のスレッド
        /// </summary>
        private Thread m_InWorkThread;

        /// <summary>
        /// スレッドを終了させるためのハンドル
        /// </summary>
        private ManualResetEvent m_endWaitHandle;

        /// <summary>
        /// プライオリティが”IN“の取得のウエイトハンドル
        /// </summary>
        private ManualResetEvent m_InWorkWaitHandle;

        /// <summary>
        /// プライオリティが”CENTER“の取得のウエイトハンドル
        /// </summary>
        private ManualResetEvent m_CenterWorkWaitHandle;

        /// <summary>
        /// プライオリティが”OUT“の取得のウエイトハンドル
        /// </summary>
        private ManualResetEvent m_OutWorkWaitHandle;

        /// <summary>
        /// インデックス先頭
        /// </summary>
        private int m_StartIndex;

        /// <summary>
        /// 処理完了フラグ
        /// </summary>
        private bool m_IsFinished;

        #endregion

        #region Public メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="list">フィルム情報 リスト</param>
        /// <param name="startIndex">インデックス先頭</param>
        /// <param name="width">画像幅</param>
        /// <param name="height">画像高さ</param>
        public ImageAsynchronous(IFilmRollList list, int startIndex, uint width, uint height)
        {
            // The worker writes ImageSource into the entries of this same list object from its own
            // thread.
            m_Datalist = list;
            m_StartIndex = startIndex;
            m_imageHeight = height;
            m_imageWidth = width;

            // スレッドのストップ用のハンドル
            m_endWaitHandle = new ManualResetEvent(true);

            // プライオリティが”IN“の取得のウエイトハンドル
            m_InWorkWaitHandle = new ManualResetEvent(false);
        }

        /// <summary>
        /// True only after a worker pass gets past its loops; it stays false if the list is null or
        /// the start index is out of range, but a pass broken off by Stop still reaches the line
        /// that sets it.
        /// </summary>
        public bool IsFinished
        {
            get { return m_IsFinished; }
        }

        /// <summary>
        /// 全フィルム画像取得スレッド開始
        /// </summary>
        public void Start()
        {
            // Each call replaces m_InWorkThread with a new thread, so Stop waits on the completion
            // event rather than on a thread object; a pass over the whole list runs below normal
            // priority.
            m_InWorkThread = new Thread(new ThreadStart(InNone));
            m_InWorkThread.Priority = ThreadPriority.BelowNormal;
            m_InWorkThread.Start();
        }

        public void StartByIndex()
        {
            // Same as Start, but runs the wrap-around pass from m_StartIndex at normal priority.
            m_InWorkThread = new Thread(new ThreadStart(GetThumbnailByIndex));
            m_InWorkThread.Priority = ThreadPriority.Normal;
            m_InWorkThread.Start();
        }

        /// <summary>
        /// 画像取得スレッド停止
        /// </summary>
        public void Stop()
        {
            // スレッドを止める
            m_endWaitHandle.Reset();

            // スレッド完了まで待つ
            if (m_InWorkThread != null)
            {
                // Blocks until the worker signals m_InWorkWaitHandle, which GetThumbnailByIndex
                // and InNone do at every exit, early returns included; the worker only sees the
                // reset before its next entry, so one image fetch may still finish first.
                m_InWorkWaitHandle.WaitOne();
            }
        }

        #endregion

        #region Private ワーカスレッド

        /// <summary>
        /// インデックス先頭からのフィルム画像取得
        /// </summary>
        private void GetThumbnailByIndex()
        {
            // An empty list, a negative index or an index at or past Count ends the pass at once,
            // leaving IsFinished false but still releasing Stop.
            if (m_Datalist == null || m_StartIndex < 0 || m_StartIndex >= m_Datalist.Count)
            {
                m_InWorkWaitHandle.Set();
                return;
            }


            IFilmRollList priorityList = m_Datalist.GetList(FlimPriority.None);

            // First leg runs from the start index to the end; with Count 5 and start 3 the two
            // loops visit 3, 4, then 0, 1, 2.
            for (int i = m_StartIndex; i < priorityList.Count; i++)
            {
                // 終了命令が出た場合、すみやかにループから抜ける
                if (!this.m_endWaitHandle.WaitOne(0, true))
                {
                    // WaitOne with a zero timeout only polls, returning false once Stop has reset
                    // the event, and the break then ends this leg.
                    this.m_InWorkWaitHandle.Set();
                    break;
                }

                IImageCacheItem item = priorityList[i].CreateImageItem();
                // Entries with priority Red_In get GetAccurateImage and all others get GetImage,
                // both at the constructor's width and height.
                if (priorityList[i].Priority == FlimPriority.Red_In)
                {
                    priorityList[i].ImageSource = ImageCacheManager.GetAccurateImage(item, m_imageWidth, m_imageHeight);
                }
                else
                {
                    priorityList[i].ImageSource = ImageCacheManager.GetImage(item, m_imageWidth, m_imageHeight);
                }
            }

            // Second leg wraps to the front and stops just before the start index; after a stop in
            // the first leg its first poll fails too, so it breaks at once when m_StartIndex is
            // above zero.
            for (int i = 0; i < m_StartIndex; i++)
            {
                // 終了命令が出た場合、すみやかにループから抜ける
                if (!this.m_endWaitHandle.WaitOne(0, true))
                {
                    this.m_InWorkWaitHandle.Set();
                    break;
                }

                IImageCacheItem item = priorityList[i].CreateImageItem();
                if (priorityList[i].Priority == FlimPriority.Red_In)
                {
                    priorityList[i].ImageSource = ImageCacheManager.GetAccurateImage(item, m_imageWidth, m_imageHeight);
                }
                else
                {
                    priorityList[i].ImageSource = ImageCacheManager.GetImage(item, m_imageWidth, m_imageHeight);
                }
            }
            // Reached both after a full pass and after a stop, so IsFinished does not tell the two
            // apart.
            m_IsFinished = true;
            m_InWorkWaitHandle.Set();
            return;
        }

        /// <summary>
        /// 全フィルム画像取得
        /// </summary>
        private void InNone()
        {
            // With no list the pass ends at once and IsFinished stays false.
            if (m_Datalist == null)
            {
                m_InWorkWaitHandle.Set();
                return;
            }


            IFilmRollList priorityList = m_Datalist.GetList(FlimPriority.None);

            // Visits every entry of the returned list in order, polling the stop event before each
            // one.
            for (int i = 0; i < priorityList.Count; i++)
            {
                // 終了命令が出た場合、すみやかにループから抜ける
                if (!this.m_endWaitHandle.WaitOne(0, true))
                {
                    this.m_InWorkWaitHandle.Set();
                    break;
                }

                IImageCacheItem item = priorityList[i].CreateImageItem();
                if (priorityList[i].Priority == FlimPriority.Red_In)
                {
                    priorityList[i].ImageSource = ImageCacheManager.GetAccurateImage(item, m_imageWidth, m_imageHeight);
                }
                else
                {
                    priorityList[i].ImageSource = ImageCacheManager.GetImage(item, m_imageWidth, m_imageHeight);
                }
            }
            m_IsFinished = true;
            m_InWorkWaitHandle.Set();
            return;
        }

        /// <summary>
        /// Inの画像取得
        /// </summary>
        private void InRun()
        {
            if (m_Datalist == null) return;


            // Walks the list GetList returns for FlimPriority.InAll; entries marked Red_In get the
            // accurate image.
            IFilmRollList priorityList = m_Datalist.GetList(FlimPriority.InAll);

            for (int i = 0; i < priorityList.Count; i++)
            {
                // 終了命令が出た場合、すみやかにループから抜ける
                if (!this.m_endWaitHandle.WaitOne(0, true))
                {
                    this.m_InWorkWaitHandle.Set();
                    break;
                }

                IImageCacheItem item = priorityList[i].CreateImageItem();
                if (priorityList[i].Priority == FlimPriority.Red_In)
                {
                    priorityList[i].ImageSource = ImageCacheManager.GetAccurateImage(item, m_imageWidth, m_imageHeight);
                }
                else
                {
                    priorityList[i].ImageSource = ImageCacheManager.GetImage(item, m_imageWidth, m_imageHeight);
                }
            }
            m_InWorkWaitHandle.Set();
            return;
        }

        /// <summary>
        /// Centerの画像取得
        /// </summary>
        private void CenterRun()
        {
            if (m_Datalist == null) return;


            // Same pattern over the CenterAll list: Red_Center entries get GetAccurateImage, and
            // the pass reports on m_CenterWorkWaitHandle instead of the In handle.
            IFilmRollList priorityList = m_Datalist.GetList(FlimPriority.CenterAll);

            for (int i = 0; i < priorityList.Count; i++)
            {
                // 終了命令が出た場合、すみやかにループから抜ける
                if (!this.m_endWaitHandle.WaitOne(0, true))
                {
                    this.m_CenterWorkWaitHandle.Set();
                    break;
                }

                IImageCacheItem item = priorityList[i].CreateImageItem();
                if (priorityList[i].Priority == FlimPriority.Red_Center)
                {
                    priorityList[i].ImageSource = ImageCacheManager.GetAccurateImage(item, m_imageWidth, m_imageHeight);
                }
                else
                {
                    priorityList[i].ImageSource = ImageCacheManager.GetImage(item, m_imageWidth, m_imageHeight);
                }
            }
            m_CenterWorkWaitHandle.Set();
            return;
        }

        /// <summary>
        /// Outの画像取得
        /// </summary>
        private void OutRun()
        {
            if (m_Datalist == null) return;


            // Same pattern over the OutAll list, with Red_Out entries fetched accurately and
            // completion reported on m_OutWorkWaitHandle.
            IFilmRollList priorityList = m_Datalist.GetList(FlimPriority.OutAll);

            for (int i = 0; i < priorityList.Count; i++)
            {
                // 終了命令が出た場合、すみやかにループから抜ける
                if (!this.m_endWaitHandle.WaitOne(0, true))
                {
                    this.m_OutWorkWaitHandle.Set();
                    break;
                }

                IImageCacheItem item = priorityList[i].CreateImageItem();
                if (priorityList[i].Priority == FlimPriority.Red_Out)
                {
                    priorityList[i].ImageSource = ImageCacheManager.GetAccurateImage(item, m_imageWidth, m_imageHeight);
                }
                else
                {
                    priorityList[i].ImageSource = ImageCacheManager.GetImage(item, m_imageWidth, m_imageHeight);
                }
            }
            m_OutWorkWaitHandle.Set();
            return;
        }

        #endregion
    }
}
