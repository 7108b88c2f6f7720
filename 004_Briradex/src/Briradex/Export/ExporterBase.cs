/*
 * Runs a three-step export (prepare, run, finish) whose steps subclasses fill in, and records the
 * result that the progress window reports. Export stores the owner window and calls BeforeExport.
 * Only on ErSucceeded does it start a worker thread for SaveExportSetting and call DoExport, and
 * AfterExport runs in every case. The final result reaches m_ExportResult only through
 * OnExportFinished, so a subclass must hook its progress window with AttachFinishHandler before
 * that window finishes. SaveExportSetting reads the current export type and options from
 * PbExportManager and PbProjectMgr and submits numbered event entries through a newly created
 * helper facade.
 */
using System.Windows;
using Poolbar.DataSource.TemplateData;
using Poolbar.DataSource.RenderData;
using PbCore;
using Poolbar.HelperFacade;

namespace Briradex.Export
{
    public abstract class ExporterBase
    {
        //表示Before状态的返回值
        private ExportResult m_BeforeResult = ExportResult.ErError;
        //表示Upload状态的返回值
        private ExportResult m_ExportResult = ExportResult.ErError;
        //表示拥有此对话框的窗口
        private Window m_OwnerWindow;

        protected abstract ExportResult BeforeExport();
        protected abstract void DoExport();
        protected abstract ExportResult AfterExport();
        public abstract bool IsAvailable();

        /// <summary>
        /// receive the export result explictly from exporter when export over.
        /// 通过显示声明，让Exporter自己控制，而不通过指针简洁的传送，降低耦合度
        /// </summary>
        protected void OnExportFinished(IExportProgressWindow sender, ExportProgressFinishedEventArgs e)
        {
            // The result comes from the event args, and the handler unsubscribes at once, so one
            // attach delivers one result.
            m_ExportResult = e.ExportFinishedResult;
            DetachFinishHandler(sender);
        }

        protected void AttachFinishHandler(IExportProgressWindow window)
        {
            // Must be attached before the progress window can finish; a finished event raised
            // earlier leaves m_ExportResult unchanged.
            window.ExportFinishedEvent += OnExportFinished;
        }

        protected void DetachFinishHandler(IExportProgressWindow window)
        {
            window.ExportFinishedEvent -= OnExportFinished;
        }

        public ExportResult Export(Window ownerWindow)
        {
            // Set first so DoExport can make the progress dialog a child of this window.
            OwnerWindow = ownerWindow;
            m_BeforeResult = BeforeExport();
            //成功完成了Export的准备工作（比如，调用RenderFacade中BeforeExport）

            if (ExportResult.ErSucceeded == m_BeforeResult)
            {
                //另起一个线程，保存Upload选项，以便下次使用。
                System.Threading.Thread saveExportSetting = new System.Threading.Thread(new System.Threading.ThreadStart(SaveExportSetting));
                // The thread is not joined, so entries may still be going out while DoExport shows
                // its dialog, or even after Export returns.
                saveExportSetting.Start();
                //显示Export进度条，并调用RenderFacade的Export方法，开始大规模的数据Copy;
                DoExport();
            }

            // Runs even when BeforeExport failed and no export took place; its return value is
            // discarded, and Export returns m_ExportResult instead. For example, a failed
            // BeforeExport on a new instance yields ErError.
            AfterExport();

            return m_ExportResult;
        }

        /// <summary>
        /// Same value Export returns, so a subclass's AfterExport can check whether the export
        /// succeeded.
        /// </summary>
        public ExportResult ExportRet
        {
            get
            {
                return m_ExportResult;
            }
        }

        public Window OwnerWindow
        {
            get { return m_OwnerWindow; }
            set { m_OwnerWindow = value; }
        }

        /// <summary>
        /// 保存每种输出方式的设定
        /// </summary>
        private void SaveExportSetting()
        {
            //控制保存的部分，保存设定
            switch (PbExportManager.CurrentExportType)
            {
                // Runs on the worker thread started by Export, so these reads of PbExportManager
                // happen while DoExport is in progress.
                case ExportOptionType.EotExportFile:
                    SaveExportFileSetting();
                    break;
                case ExportOptionType.EotWebUpload:
                    SaveWebUploadSetting();
                    break;
                case ExportOptionType.EotExportToDisc:
                    SaveExportToDiscSetting();
                    break;
                // Any other export type saves no options, but entry 40 below is still submitted.
                default: break;
            }

            //打点日志
            ITemplate renderedSubObject = PbProjectMgr.CurrentProject.TemplateObject;
            // Entry 40 carries the current template's MovieFile and is sent for every export type;
            // it needs PbProjectMgr.CurrentProject to be set.
            PbFacadeManager.CreateHelperFacde().SubmitEventTemplateEntry(40, renderedSubObject.MovieFile);
        }

        /// <summary>
        /// 保存导出文件的设定
        /// </summary>
        private void SaveExportFileSetting()
        {
            // Set only by the three cases that save options, so entries 41 and 42 are skipped for
            // EotBlueRayDisc, EotSagittarius, EotMVCFile and any other type.
            bool isSubmitClickExportEvent = false;

            switch (PbExportManager.ExportFileType)
            {
                // AVCHD, HDV and MVC disc share one entry set; SaveExportBDSetting tells them
                // apart again by ExportFileType.
                case ExportMediaType.EotAVCHDFile:
                case ExportMediaType.EotHDVFile:
                case ExportMediaType.EotMVCDisc:
                    isSubmitClickExportEvent = true;
                    SaveExportBDSetting();
                    break;
                case ExportMediaType.EotDVD:
                    isSubmitClickExportEvent = true;
                    SaveExportDVDSetting();
                    break;
                case ExportMediaType.EotMP4Video:
                    isSubmitClickExportEvent = true;
                    SaveExportWebSetting();
                    break;
                case ExportMediaType.EotBlueRayDisc:
                case ExportMediaType.EotSagittarius:
                case ExportMediaType.EotMVCFile:
                default:
                    break;
            }

            if (isSubmitClickExportEvent)
            {
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(41);
                // Entry 42 depends on the 3D-to-2D checkbox and is only ever sent together with
                // entry 41.
                if (PbProjectMgr.Is3DTo2DCheckBoxChecked)
                {
                    PbFacadeManager.CreateHelperFacde().SubmitEventEntry(42);
                }
            }
        }

        /// <summary>
        ///  保存WEB文件的设定
        /// </summary>
        private static void SaveExportWebSetting()
        {
            //打点日志
            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(55);
            // Quality goes out as its ToString text under entry 56; the video mode picks 57 for
            // NTSC and 58 for every other standard.
            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(56, PbExportManager.MP4AVCQuality.ToString());
            if (ExportStandar.ExportStandarNtsc == PbExportManager.VideoMode)
            {
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(57);
            }
            else
            {
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(58);
            }

            //PMB是否安装
            if (PbExportManager.IsPMBInstalled)
            {
                //是否需要自动登录
                if (PbExportManager.IsForceToRegisterFolder || (1 == PBEnvironment.RegisterFolder))
                {
                    //是否标记相片
                    if (0 != PbExportManager.WithLabels)
                    {
                        // Entry 59 needs all three conditions: PMB installed, either a forced
                        // register folder or PBEnvironment.RegisterFolder equal to 1, and a
                        // nonzero WithLabels.
                        PbFacadeManager.CreateHelperFacde().SubmitEventEntry(59);
                    }
                }
            }
        }

        /// <summary>
        /// 保存DVD文件的设定
        /// </summary>
        private static void SaveExportDVDSetting()
        {
            //打点日志
            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(43);
            // Same pattern as the web settings, using entries 43 to 47 and reporting MPEG2Quality.
            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(44, PbExportManager.MPEG2Quality.ToString());
            if (ExportStandar.ExportStandarNtsc == PbExportManager.VideoMode)
            {
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(45);
            }
            else
            {
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(46);
            }
            //PMB是否安装
            if (PbExportManager.IsPMBInstalled)
            {
                //是否需要自动登录
                if (PbExportManager.IsForceToRegisterFolder || (1 == PBEnvironment.RegisterFolder))
                {
                    //是否标记相片
                    if (0 != PbExportManager.WithLabels)

                    {
                        PbFacadeManager.CreateHelperFacde().SubmitEventEntry(47);
                    }
                }
            }
        }

        /// <summary>
        /// 保存BD文件的设定
        /// </summary>
        private static void SaveExportBDSetting()
        {
            //打点日志
            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(48);
            // Both sides are cast to int; AVCHD reports its real quality, while HDV and MVC report
            // fixed strings under entry 50.
            if ((int)ExportMediaType.EotAVCHDFile == (int)PbExportManager.ExportFileType)
            {
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(49, "AVCHD");
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(50, PbExportManager.AVCHDQuality.ToString());
            }
            else if ((int)ExportMediaType.EotHDVFile == (int)PbExportManager.ExportFileType)
            {
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(49, "HDV");
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(50, "HDV_25");
            }
            else
            {
                //默认是(int)ExportMediaType.EotMVCDisc == (int)PbExportManager.ExportFileType
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(49, "MVC");
                // This branch takes any type other than AVCHD and HDV; when called from
                // SaveExportFileSetting that can only be EotMVCDisc.
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(50, "MVC_28");

            }
            if (ExportStandar.ExportStandarNtsc == PbExportManager.VideoMode)
            {
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(51);
            }
            else
            {
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(52);
            }
            //PMB是否安装
            if (PbExportManager.IsPMBInstalled)
            {
                //是否需要自动登录
                if (PbExportManager.IsForceToRegisterFolder || (1 == PBEnvironment.RegisterFolder))
                {
                    //是否标记相片
                    if (0 != PbExportManager.WithLabels)
                    {
                        // Entry 54 follows the same three-part check as the DVD and web label
                        // entries.
                        PbFacadeManager.CreateHelperFacde().SubmitEventEntry(54);
                    }
                }
            }
            //是否画质提升
            if (RenderEnhanceVideo.EnhanceVideoOn == PbExportManager.EnhanceVideo)
            {
                // Entry 53 is submitted last, and only when EnhanceVideo is EnhanceVideoOn.
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(53);
            }
        }

        /// <summary>
        /// Sends entry 60, then under entry 61 the service id that the ServiceButton2 and
        /// ServiceButton7 click handlers stored in SelectedServiceType; entry 65 follows when the
        /// 3D-to-2D checkbox is checked.
        /// </summary>
        private void SaveWebUploadSetting()
        {
            //打点日志
            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(60);
            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(61, PbExportManager.SelectedServiceType);
            if (PbProjectMgr.Is3DTo2DCheckBoxChecked)
            {
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(65);
            }
        }

        private void SaveExportToDiscSetting()
        {
            // Entry 67 is sent before 66, and only when PBEnvironment.WithMaterials equals 1;
            // entry 66 goes out for every disc export.
            if (1 == PBEnvironment.WithMaterials)
            {
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(67);
            }
            //打点日志
            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(66);
        }

    }
}
