/*
 * Hosts a full-size lightbox preview of one material: an image shown in a bordered play area that
 * grows out of a source rectangle on open and shrinks back into another on close. The
 * previewInitial overloads set the still-or-video flag and call MediaInit, which records whether
 * the file or its thumbnail is gone. It then sizes and places playBorder through
 * setPreviewAreaSize and getImageLeftTopPosition. Both helpers fit the image's aspect ratio into a
 * preview area ActualWidth-280 wide and materialPreviewRow tall. LightBoxAnimation animates a
 * scale and translate group on playBorder, and its completion handlers either settle the final
 * layout or clear every binding. Most properties raise PropertyChanged for the XAML bindings, and
 * the Remove and StillPicture setters keep a paired flag as their inverse.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Qualeno.DataSource.ProjectData;
using PbResource;

namespace PreviewControls
{
 	#region public class	(flickElement.Xaml.cs) CLASS

    public partial class FlickElement : UserControl, INotifyPropertyChanged
    {
        #region 常量组
        
        private const double VOLUMEMAXIMUM = 100;
        
        //Qualeno_Material_Preview
        private const string WAITHOOK_KEY = "Qualeno_Material_Preview";
        /// <summary>
        /// Length in milliseconds of the open and close lightbox animations, and of the opacity
        /// fade applied to materialGrid on close.
        /// </summary>
        private const uint FADE_ANIMATION_TIME_FROMMILLISECONDS = 500;
        private const uint SWITCH_MATERIAL_TIME_FROMMILLISECONDS = 1;
        #endregion
        
        #region 变量组
        
        //图像的完整路径
        private IThumbnailImage m_ImagePath;
        //材质对应的对象
        private PbCore.IMaterialAdvanceBase m_Material;
        //影音媒体总时间
        private String m_TotalTime;
        //影音媒体当前时间
        private String m_PassedTime;
        //是否是静态图
        private bool m_IsStillPicture;
        //材质是否被选中
        private bool m_IsMaterialChecked;

        private String m_materialName = String.Empty;

        private String m_materialTime = String.Empty;
        // 声明事件
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both Beyond flags start true. Only their public setters change them, and each setter
        /// raises PropertyChanged.
        /// </summary>
        private bool m_NextIsBeyond = true;

        private bool m_PreIsBeyond = true;

        private bool m_IsVedio = true;

        private int m_playRate = 1;

        private bool m_isMaterialExist = true;

        private bool m_isThumbnailExist = true;

        private bool m_isMaterialRemove = false;

        private bool m_isThumbnailRemove = false;

        #endregion
        
        #region 属性组

        /// <summary>
        /// Public field rather than a property so that ClosePreview can pass it as the out argument
        /// of BeforeCloseEvent. It holds the screen rectangle the close animation shrinks into.
        /// </summary>
        public Rect ClosePoint = new Rect();

        // Using a DependencyProperty as the backing store for CanvasLeft.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CanvasLeftProperty =
            DependencyProperty.Register(
                "CanvasLeft",
                typeof(Double),
                typeof(FlickElement),
                new FrameworkPropertyMetadata(0.0,
                    new PropertyChangedCallback(OnCanvasLeftValueChanged)));

        // Using a RoutedEvent as the backing store for CanvasLeftValueChanged.  This enables animation, styling, binding, etc...
        public static readonly RoutedEvent CanvasLeftValueChangedEvent =
            EventManager.RegisterRoutedEvent(
                "CanvasLeftValueChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<Double>),
                typeof(FlickElement));

        public Double CanvasLeft
        {
            get { return (Double)GetValue(CanvasLeftProperty); }
            set { SetValue(CanvasLeftProperty, value); }
        }

        /// <summary>
        /// Static callback required by the dependency property system. It wraps the old and new
        /// values in routed-event args and forwards them to the instance's virtual overload, so
        /// subclasses can intercept the raise.
        /// </summary>
        private static void OnCanvasLeftValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FlickElement control = (FlickElement)obj;
            RoutedPropertyChangedEventArgs<double> e =
                new RoutedPropertyChangedEventArgs<double>((double)args.OldValue, (double)args.NewValue,
                    FlickElement.CanvasLeftValueChangedEvent);

            control.OnCanvasLeftValueChanged(e);
        }

        public event RoutedPropertyChangedEventHandler<double> CanvasLeftValueChanged
        {
            add { AddHandler(CanvasLeftValueChangedEvent, value); }
            remove { RemoveHandler(CanvasLeftValueChangedEvent, value); }
        }

        protected virtual void OnCanvasLeftValueChanged(RoutedPropertyChangedEventArgs<double> args)
        {
            RaiseEvent(args);
        }

        public MaterialTempContent TempContent
        {
            get { return tempContent; }
            set { tempContent = value; }
        }
        // 触发事件的方
        protected virtual void OnPropertyChanged(String propertyName)
        {
            // Reads the event field directly, so with no subscriber nothing is raised and no
            // exception occurs.
            if (PropertyChanged != null)
            {
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        public IThumbnailImage ImagePath
        {
            get { return m_ImagePath; }
            set { m_ImagePath = value;
            OnPropertyChanged("ImagePath");
            }
        }

        public PbCore.IMaterialAdvanceBase Material
        {
            get { return m_Material; }
            set { m_Material = value;
            OnPropertyChanged("Material");
            }
        }

        /// <summary>
        /// The setter stores the full path. The getter hands back only what ShortFileNameConverter
        /// produces from it, so bindings never see the stored value itself.
        /// </summary>
        public String MaterialName
        {
            get
            {
                return PbCore.ShortFileNameConverter.GetShortFileName(m_materialName);
            }
            set { m_materialName = value;
            OnPropertyChanged("MaterialName");
            }
        }

        public String MaterialTime
        {
            get {
                // Null or empty stored text yields an empty string. Otherwise the text must parse
                // under the invariant culture, or DateTime.Parse throws FormatException on every
                // read.
                if (!string.IsNullOrEmpty(m_materialTime))
                {
                    DateTime aDateTime = DateTime.Parse(m_materialTime, CultureInfo.InvariantCulture);

                    // Builds a composite format "{0:yyyy/MM/dd <short time pattern>}", with the
                    // time part taken from the language loader. Because string.Format receives no
                    // provider, the "/" separators and the time pattern are applied with the
                    // current culture.
                    StringBuilder aDateFormat = new StringBuilder("{0:");
                    aDateFormat.Append("yyyy/MM/dd"); //shortdate
                    aDateFormat.Append(" "); //pace
                    aDateFormat.Append(PbResource.LanguageLoader.GetLanguageShortTimeFormateString()); //shorttime
                    aDateFormat.Append("}"); //vbrace

                    String aDateTimeString = string.Format(aDateFormat.ToString(), aDateTime);

                    return aDateTimeString;
                }
                return string.Empty;
            }
            set { m_materialTime = value;
            OnPropertyChanged("MaterialTime");
            }
        }

        public String TotalTime
        {
            get { return m_TotalTime; }
            set { m_TotalTime = value;
            OnPropertyChanged("TotalTime");
            }
        }

        public String PassedTime
        {
            get { return m_PassedTime; }
            set { m_PassedTime = value;
            OnPropertyChanged("PassedTime");
            }
        }

        public bool NextIsBeyond
        {
            get { return m_NextIsBeyond; }
            set { m_NextIsBeyond = value;
            OnPropertyChanged("NextIsBeyond");
            }
        }

        public bool PreIsBeyond
        {
            get { return m_PreIsBeyond; }
            set { m_PreIsBeyond = value;
            OnPropertyChanged("PreIsBeyond");
            }
        }
        /// <summary>
        /// Setting this also sets IsVedio to its inverse. Set it before any sizing call, because
        /// the layout helpers use IsVedio to choose between ImageSource and ThumbnailImage
        /// dimensions.
        /// </summary>
        public bool StillPicture
        {
            get { return m_IsStillPicture; }
            set {m_IsStillPicture = value;
            IsVedio = !value;
            OnPropertyChanged("StillPicture");
            }
        }

        public bool IsVedio
        {
            get { return m_IsVedio; }
            set { m_IsVedio = value;
            OnPropertyChanged("IsVedio");
            }
        }

        public bool IsMaterialChecked
        {
            get { return m_IsMaterialChecked; }
            set { m_IsMaterialChecked = value;
            OnPropertyChanged("IsMaterialChecked");
            }
        }

        public int PlayRate
        {
            get { return m_playRate; }
            set { m_playRate = value;
            OnPropertyChanged("PlayRate");
            }
        }

        /// <summary>
        /// Also sets IsMaterialExist to the inverse. The pair stays complementary only as long as
        /// callers write the Remove property and not IsMaterialExist directly.
        /// </summary>
        public bool IsMaterialRemove
        {
            get { return m_isMaterialRemove; }
            set { m_isMaterialRemove = value;
            IsMaterialExist = !value;
            OnPropertyChanged("IsMaterialRemove");
            }
        }

        public bool IsMaterialExist
        {
            get { return m_isMaterialExist; }
            set { m_isMaterialExist = value;
            OnPropertyChanged("IsMaterialExist");
            }
        }

        /// <summary>
        /// Also sets IsThumbnailExist to the inverse. The same one-way pairing holds as for
        /// IsMaterialRemove.
        /// </summary>
        public bool IsThumbnailRemove
        {
            get { return m_isThumbnailRemove; }
            set { m_isThumbnailRemove = value;
            IsThumbnailExist = !value;
            OnPropertyChanged("IsThumbnailRemove");
            }
        }

        public bool IsThumbnailExist
        {
            get { return m_isThumbnailExist; }
            set { m_isThumbnailExist = value;
            OnPropertyChanged("IsThumbnailExist");
            }
        }

        public event AnimationPreviewEventHandler AnimationPreviewed;

        protected virtual void OnAnimationPreviewed(EventArgs e)
        {
            if (AnimationPreviewed != null)
            {
                AnimationPreviewed(this, e);
            }
        }

        public event StillPicturePreviewEventHandler StillPicturePreviewed;

        protected virtual void OnStillPicturePreviewed(EventArgs e)
        {
            if (StillPicturePreviewed != null)
            {
                StillPicturePreviewed(this, e);
            }
        }

        public event PreviewMutedEventHandler PreviewMuted;

        protected virtual void OnPreviewMuted(PreviewMutedEventArgs e)
        {
            if (PreviewMuted != null)
            {
                PreviewMuted(this, e);
            }
        }

        /// <summary>
        /// Signature of the hook ClosePreview calls before closing. The handler receives the
        /// checked state and must return the rectangle the lightbox should shrink back into.
        /// </summary>
        public delegate void BeforeCloseLightBox(bool ischecked, out Rect closePoint);
        
        #endregion
        
        #region 函数组
        /// <summary>
        /// 构造函数
        /// </summary>
        public FlickElement()
        {
            InitializeComponent();
        }

        #region 自定义事件
        /// <summary>
        /// Bubbling routed event raised by ClosePreview right after the close animation starts, not
        /// when that animation ends.
        /// </summary>
        public static readonly RoutedEvent CloseEvent = EventManager.RegisterRoutedEvent(
            "CloseEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FlickElement));

        // Provide CLR accessors for the event
        public event RoutedEventHandler Close
        {
            add { AddHandler(CloseEvent, value); }
            remove { RemoveHandler(CloseEvent, value); }
        }

        // This method raises the Close event
        void RaiseCloseEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(CloseEvent);
            RaiseEvent(newEventArgs);
        }

        #endregion
        /// <summary>
        /// 某素材预览初始化
        /// </summary>
        /// <param name="material">需要预览的素材</param>
        public void MediaInit(PbCore.IMaterialAdvanceBase material)
        {
            // A null material leaves all state untouched, including the flags and the current
            // layout.
            if (material == null)
            {
                return;
            }

            // Both flags are reset first so a previous material's state cannot carry over. A
            // missing file sets only IsMaterialRemove, and a present file lacking ImageSource or
            // ThumbnailImage sets IsThumbnailRemove.
            IsMaterialRemove = false;
            IsThumbnailRemove = false;
            if (!File.Exists(((IMaterial)material).Filename))
            {
                IsMaterialRemove = true;
            }
            else
            {
                if (material.ImageSource == null || material.ThumbnailImage == null)
                {
                    IsThumbnailRemove = true;
                }
            }
            // The flags must already be final at this point. The sizing helpers use them to fall
            // back to 820x615 instead of reading image dimensions that may be null.
            setPreviewAreaSize(material);
            Point topLeft = getImageLeftTopPosition(material);
            playBorder.SetValue(Canvas.LeftProperty, topLeft.X);
            playBorder.SetValue(Canvas.TopProperty, topLeft.Y);
            // Each property set here raises its own change notification. Material is assigned
            // after layout, so the helpers above work only from the argument.
            MaterialName = ((IMaterial)material).Filename;
            MaterialTime = ((IMaterial)material).DateTime;
            Material = material;
            TempContent.Material = material;
        }

        /// <summary>
        /// 启动素材预览
        /// </summary>
        /// <param name="material">预览的素材对象</param>
        /// <param name="isStillPicture">是否是静态图</param>
        public void previewInitial(PbCore.IMaterialAdvanceBase material, bool isStillPicture)
        {
            if (material == null)
            {
                return;
            }
            
            // Forces a layout pass so that ActualWidth and ActualHeight of the control and its
            // rows are current before the sizing arithmetic reads them.
            this.UpdateLayout();
            // Must precede MediaInit, since the resulting IsVedio value decides which image
            // dimensions the layout code reads.
            StillPicture = isStillPicture;
            MediaInit(material);
        }
        /// <summary>
        /// 启动素材预览,缓动动画效果
        /// </summary>
        /// <param name="material">预览的素材文件</param>
        /// <param name="isStillPicture">是否静态素材</param>
        /// <param name="animationStartPoint">预览的时候启动的左顶端坐标（根据材质坐标判断的坐标）</param>
        public void previewInitial(PbCore.IMaterialAdvanceBase material, bool isStillPicture, Rect animationStartPoint)
        {
            if (material == null)
            {
                return;
            }
            this.UpdateLayout();
            StillPicture = isStillPicture;
            MediaInit(material);
            Point imageTopLeft = new Point();
            // With the file present, the animation ends at the fitted position. With it missing, x
            // centers a width of 812 in the control and y sits under topRow; for example,
            // ActualWidth 1280 gives x = 234.
            if (File.Exists(((IMaterial)material).Filename))
            {
                imageTopLeft = getImageLeftTopPosition(material);
            }
            else
            {
                imageTopLeft = new Point((flickElement.ActualWidth - 812)/2, topRow.ActualHeight);
            }
            // The final true selects the opening direction. The border starts on
            // animationStartPoint and grows and moves toward imageTopLeft.
            LightBoxAnimation(material, animationStartPoint, imageTopLeft, FADE_ANIMATION_TIME_FROMMILLISECONDS, true);
        }

        /// <summary>
        /// 单击停止按钮调用该方法,停止影音播放
        /// </summary>
        public void animationStop()
        {
            // Assigning a fresh, untransformed group drops the scale and translation left by the
            // lightbox animation. The border then shows at its real Canvas position and explicit
            // size.
            TranslateTransform translate = new TranslateTransform();
            ScaleTransform scale = new ScaleTransform();
            TransformGroup transformGroup = new TransformGroup();
            transformGroup.Children.Add(translate);
            transformGroup.Children.Add(scale);
            playBorder.RenderTransform = transformGroup;
            scale.BeginAnimation(ScaleTransform.ScaleXProperty, null);
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, null);
            translate.BeginAnimation(TranslateTransform.XProperty, null);
            translate.BeginAnimation(TranslateTransform.YProperty, null); 

            // Re-derives the resting position from the current Material, in the same way MediaInit
            // does.
            Point topLeft = getImageLeftTopPosition(Material);
            playBorder.SetValue(Canvas.LeftProperty, topLeft.X);
            playBorder.SetValue(Canvas.TopProperty, topLeft.Y);
            double imageHeight = 0;
            double imageWidth = 0;
            double targetHeight = 0;
            double imageRate = 0;
            double targetWidth = 0;
            // Mirrors setPreviewAreaSize but does not touch materialPreviewCol. For the non-video
            // case it reads Material.ImageSource and doubles the width when the frame structure is
            // not MONO.
            if (IsThumbnailRemove || IsMaterialRemove)
            {
                imageHeight = 615;
                imageWidth = 820;
            }
            else
            {
                imageHeight = Material.ImageSource.Height;
                imageWidth = Material.ImageSource.Width;
                if (!IsVedio && ((IMaterial)Material).TreeDFrameStructure != TreeDStructureInfoEnum.MONO)
                {
                    imageWidth = imageWidth * 2;
                }
            }
            targetWidth = flickElement.ActualWidth - 280;
    
            targetHeight = materialPreviewRow.ActualHeight;
            
            imageRate = imageWidth / imageHeight;
            double previewRate = targetWidth / targetHeight;
            // Wider than the area by more than 1e-6: fit the width, so 1000 wide at ratio 16/9
            // gives a height of 562.5. Otherwise fit the height, so a 600 tall area at ratio 4/3
            // gives a width of 800.
            if (imageRate - previewRate > 1e-6)
            {
                playBorder.Width = targetWidth;
                playBorder.Height = targetWidth / imageRate;

            }
            else
            {
                playBorder.Width = targetHeight * imageWidth / imageHeight;
                playBorder.Height = targetHeight;
            }
            // Hands the material to the temp content again after the layout settles.
            tempContent.Material = Material;
        }

        /// <summary>
        /// 灯箱缓动动画
        /// </summary>
        /// <param name="material">需要预览的素材对象</param>
        /// <param name="startPointRect">此次灯箱需要启动的左上角的实际坐标和大小</param>
        /// <param name="imageTopLeft">预览的实际预览区的坐标</param>
        private void LightBoxAnimation(PbCore.IMaterialAdvanceBase material, Rect startPointRect, Point imageTopLeft, UInt32 animationTimeFromMilliseconds, bool isFadeIn)
        {
            // A null material starts no animation, so neither completion handler will run.
            if (material == null)
            {
                return;
            }
            Point fromPoint = new Point();
            Point toPoint = new Point();
            double scaleXFrom = 0;
            double scaleYFrom = 0;
            // On opening, fromPoint is the resting preview position and toPoint the source
            // rectangle's corner; closing swaps them. The border is placed at toPoint, and the
            // translation then moves it by fromPoint minus toPoint.
            if (isFadeIn)
            {
                // Hidden while growing. animation_Completed shows both again.
                errorMessage.Visibility = Visibility.Hidden;
                DefaultThumbnail.Visibility = Visibility.Hidden;
                fromPoint = imageTopLeft;
                toPoint = startPointRect.TopLeft;
            }
            else
            {
                toPoint = imageTopLeft;
                fromPoint = startPointRect.TopLeft;
            }
            var toMaterialHeight = startPointRect.Height;
            var toMaterialWidth = startPointRect.Width;
            // Aspect ratio of the preview area. Width 1280 with a 600 tall row gives 1000/600,
            // about 1.667.
            double previewRate = (flickElement.ActualWidth - 280) / materialPreviewRow.ActualHeight;
            double toRate = 1;
            // Aspect ratio of the picture being animated. A missing file, or a missing ImageSource
            // or ThumbnailImage, falls back to 4/3, the same ratio as the 820x615 default used
            // elsewhere.
            if (!(File.Exists(((IMaterial)material).Filename)))
            {
                toRate = 4.0 / 3.0;
            }
            else
            {
                if (material.ImageSource != null && material.ThumbnailImage != null)
                {
                    if (IsVedio)
                    {
                        toRate = material.ImageSource.Width / material.ImageSource.Height;
                    }
                    else
                    {
                        toRate = material.ThumbnailImage.Width / material.ThumbnailImage.Height;
                    }
                }
                else
                {
                    toRate = 4.0 / 3.0;
                }
            }

            playBorder.SetValue(Canvas.LeftProperty, toPoint.X);
            playBorder.SetValue(Canvas.TopProperty, toPoint.Y);

            // Picks the limiting side as the other helpers do. With a 1.667 area, a 4/3 picture
            // and a 160x120 start rectangle, the height limit gives 800x600, so scaleX = 800/160 =
            // 5 and scaleY = 600/120 = 5.
            if (toRate - previewRate> 1e-6)
            {
                scaleXFrom = (flickElement.ActualWidth - 280) / toMaterialWidth;
                scaleYFrom = (flickElement.ActualWidth - 280) / toRate / toMaterialHeight;
            }
            else
            {
                scaleYFrom = materialPreviewRow.ActualHeight / toMaterialHeight;
                scaleXFrom = materialPreviewRow.ActualHeight * toRate / toMaterialWidth;
            }

            // Opening sizes the border to the small rectangle so the factors magnify it up to
            // preview size. Closing keeps the border at its preview size and inverts the factors,
            // so 5 becomes 0.2 and it shrinks to the target rectangle.
            if (isFadeIn)
            {
                playBorder.Width = startPointRect.Width;
                playBorder.Height = startPointRect.Height;
            }
            else
            {
                scaleYFrom = 1/scaleYFrom;
                scaleXFrom = 1/scaleXFrom;
            }
            // Scale is added before translate, so the translation is applied after scaling and is
            // not itself scaled. The offsets can therefore be plain pixel differences.
            TransformGroup transformGroup = new TransformGroup();
            ScaleTransform scale = new ScaleTransform();
            TranslateTransform translate = new TranslateTransform();
            transformGroup.Children.Add(scale);
            transformGroup.Children.Add(translate);

            playBorder.RenderTransform = transformGroup;

            // All four animations share the same duration and run from the identity state, with
            // offset 0 and scale 1, to the computed end values.
            DoubleAnimation TranslateXAnimation = new DoubleAnimation();
            TranslateXAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(animationTimeFromMilliseconds));
            TranslateXAnimation.From = 0.0;
            TranslateXAnimation.To = (fromPoint.X - toPoint.X);
            
            DoubleAnimation TranslateYAnimation = new DoubleAnimation();
            TranslateYAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(animationTimeFromMilliseconds));
            TranslateYAnimation.From = 0.0;
            TranslateYAnimation.To = (fromPoint.Y - toPoint.Y);

            DoubleAnimation ScaleXAnimation = new DoubleAnimation();
            ScaleXAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(animationTimeFromMilliseconds));
            ScaleXAnimation.From = 1.0;
            ScaleXAnimation.To = scaleXFrom;

            DoubleAnimation ScaleYAnimation = new DoubleAnimation();
            ScaleYAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(animationTimeFromMilliseconds));
            ScaleYAnimation.From = 1.0;
            ScaleYAnimation.To = scaleYFrom;
            
            // Only the ScaleX animation carries a Completed handler. The four animations share one
            // duration, so one callback stands for all of them.
            if (isFadeIn)
            {
                ScaleXAnimation.Completed += new EventHandler(animation_Completed);
            }
            else
            {
                ScaleXAnimation.Completed += new EventHandler(animation_Completed_FadeOut);
            }


            // Starting the animations on the new transform objects replaces the previous
            // RenderTransform and its animations outright.
            translate.BeginAnimation(TranslateTransform.XProperty, TranslateXAnimation);
            translate.BeginAnimation(TranslateTransform.YProperty, TranslateYAnimation);
            scale.BeginAnimation(ScaleTransform.ScaleXProperty, ScaleXAnimation);
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, ScaleYAnimation);
        }

        /// <summary>
        /// 灯箱预览中的响应函数
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件的参数</param>
        private void animation_Completed(object sender, EventArgs e)
        {
            // Undoes the hiding done when the fade-in started.
            errorMessage.Visibility = Visibility.Visible;
            DefaultThumbnail.Visibility = Visibility.Visible;

            // The LogFuncHelper is disposed when the block ends. Inside it, animationStop resets
            // the transform and lays the border out at its final size.
            using (PbCore.LogFuncHelper aLogFuncHelper = new PbCore.LogFuncHelper())
            {
                aLogFuncHelper.LogNormal("LightBox Complete!");
                animationStop();
            }
        }

        /// <summary>
        /// 灯箱预览中的响应函数
        /// </summary>
        /// <param name="sender">源对象</param>
        /// <param name="e">事件的参数</param>
        private void animation_Completed_FadeOut(object sender, EventArgs e)
        {
            // Runs once the shrinking animation finishes, detaching every binding of the preview.
            ClearAllDataBinding();
        }
        private void FadeOut(UIElement controlName, double animationTimeFromMilliseconds)
        {
            // No From is set, so the opacity animates from its current value down to 0 and holds
            // there after completing.
            DoubleAnimation opacity = new DoubleAnimation();
            opacity.Duration = new Duration(TimeSpan.FromMilliseconds(animationTimeFromMilliseconds));
            opacity.To = 0.0;
            controlName.BeginAnimation(UIElement.OpacityProperty, opacity);
        }
        /// <summary>
        /// 输出口状态管理类的事件处理函数
        /// </summary>
        /// <param name="sender">消息源</param>
        /// <param name="e">路由事件参数</param>
        void m_PortStateManager_ShowDisconnectMessage(object sender, RoutedEventArgs e)
        {
            //检查访问调度程序
            if (this.Dispatcher.CheckAccess())
            {
                // 调用显示主窗体断开状态的函数
                PbCore.PortStateManager.GetPortStateManager().ShowDisconnectInfo();
            }
            else
            {
                this.Dispatcher.BeginInvoke(
                    DispatcherPriority.Send,
                    new RoutedEventHandler(m_PortStateManager_ShowDisconnectMessage), sender, e);
            }
        }

        /// <summary>
        /// 设置预览区布局（图片除外）的相关配置
        /// </summary>
        /// <param name="material"></param>
        private void setPreviewAreaSize(PbCore.IMaterialAdvanceBase material)
        {
            // Null leaves the layout as it is.
            if (material == null)
            {
                return;
            }
            double imageHeight = 0;
            double imageWidth = 0;
            double targetHeight = 0;
            double targetWidth = 0;
            double imageRate = 0;
            // Missing file or thumbnail uses a fixed 820x615 box. Video reads ImageSource, and
            // still pictures read ThumbnailImage.StrongImage, whose width doubles when the frame
            // structure is not MONO; 960x540 then counts as 1920x540.
            if (IsMaterialRemove || IsThumbnailRemove)
            {
                imageHeight = 615;
                imageWidth = 820;
            }
            else
            {
                if (IsVedio)
                {
                    imageHeight = material.ImageSource.Height;
                    imageWidth = material.ImageSource.Width;
                }
                else
                {
                    imageHeight = material.ThumbnailImage.StrongImage.Height;
                    imageWidth = material.ThumbnailImage.StrongImage.Width;
                    if (((IMaterial)material).TreeDFrameStructure != TreeDStructureInfoEnum.MONO)
                    {
                        imageWidth = imageWidth * 2;
                    }
                }
            }
            targetHeight = materialPreviewRow.ActualHeight;
            imageRate = imageWidth / imageHeight;
            targetWidth = flickElement.ActualWidth - 280;
            double previewRate = (flickElement.ActualWidth - 280) / materialPreviewRow.ActualHeight;
            // Besides playBorder, the materialPreviewCol column width is set to the fitted width.
            // When the ratios are equal, both branches give the same size.
            if (imageRate - previewRate > 1e-6)
            {
                materialPreviewCol.Width = new GridLength(targetWidth);
                playBorder.Width = targetWidth;
                playBorder.Height = targetWidth / imageRate;
                
            }
            else
            {
                materialPreviewCol.Width = new GridLength(targetHeight * imageWidth / imageHeight);
                playBorder.Width = targetHeight * imageWidth / imageHeight;
                playBorder.Height = targetHeight;
            }
        }
        /// <summary>
        /// 依据起启点矩形和布局信息，得到图片的左顶端点矩阵
        /// </summary>
        /// <param name="material">需要预览的材质</param>
        /// <returns>图片的左顶端点矩阵</returns>
        private Point getImageLeftTopPosition(PbCore.IMaterialAdvanceBase material)
        {
            // A null material returns the sentinel point (-1, -1), which callers write straight
            // into Canvas.Left and Canvas.Top.
            if (material == null)
            {
                return new Point(-1, -1);
            }
            double imageHeight = 0;
            double imageWidth = 0;
            double imageRate = 0;
            double fullWindowHeight = flickElement.ActualHeight;
            double fullWindowWidth = flickElement.ActualWidth;
            double targetHeight = materialPreviewRow.ActualHeight;
            double startTopPointY = 0;
            double startLeftPointX = 0;
            if (IsThumbnailRemove || IsMaterialRemove)
            {
                imageHeight = 615;
                imageWidth = 820;
            }
            else
            {
                if (IsVedio)
                {
                    imageHeight = material.ImageSource.Height;
                    imageWidth = material.ImageSource.Width;
                }
                else
                {
                    imageHeight = material.ThumbnailImage.StrongImage.Height;
                    imageWidth = material.ThumbnailImage.StrongImage.Width;
                    if (((IMaterial)material).TreeDFrameStructure != TreeDStructureInfoEnum.MONO)
                    {
                        imageWidth = imageWidth * 2;
                    }
                }
            }
            targetHeight = materialPreviewRow.ActualHeight;
            imageRate = imageWidth / imageHeight;
            double previewRate = (fullWindowWidth - 280) / materialPreviewRow.ActualHeight;
            // Narrower than the area: centered horizontally across the full width and placed just
            // below topRow. Width 1280, row 600, topRow 100 and ratio 4/3 give x = (1280-800)/2 =
            // 240 and y = 100.
            if (imageRate - previewRate < -1e-6)
            {
                startLeftPointX = (fullWindowWidth - targetHeight * imageRate) / 2;
                startTopPointY = topRow.ActualHeight;
            }
            else
            {
                // Otherwise x is 140, half of the 280 margin, so the fitted width is centered. y
                // centers the fitted height in the full control height; height 800 and ratio 16/9
                // give y = (800-562.5)/2 = 118.75.
                startTopPointY = (fullWindowHeight - (fullWindowWidth - 280) / imageRate) / 2;
                startLeftPointX = 140;
            }
            Point topLeft = new Point(startLeftPointX, startTopPointY);
            return topLeft;
        }

        private void OnClose(Object sender, RoutedEventArgs e)
        {
            ClosePreview();
        }

        public void ClosePreview()
        {
            // The disabled close button acts as a once-only latch, so repeated calls after the
            // first return immediately.
            if (!closeBtn.IsEnabled)
            {
                return;
            }
            
            closeBtn.IsEnabled = false;
            //先取得被查看材质的屏幕坐标
            BeforeCloseEvent(IsMaterialChecked, out ClosePoint);
            tempContent.SetTempImageShow();
            //灯箱退出动画
            CloseLightBox();
            // Raised while the shrink animation is still running. Bindings are cleared later, by
            // the animation's completion handler.
            RaiseCloseEvent();

        }

        private void CloseLightBox()
        {
            Point imageTopLeft = new Point();
            imageTopLeft = getImageLeftTopPosition(Material);
            // The false argument selects the closing direction, from the resting position into
            // ClosePoint. The grid fades out over the same 500 ms.
            LightBoxAnimation(Material, ClosePoint, imageTopLeft, FADE_ANIMATION_TIME_FROMMILLISECONDS, false);
            FadeOut(materialGrid, FADE_ANIMATION_TIME_FROMMILLISECONDS);
        }

        public void bindingPlayArea()
        {
            // Passes the playingArea element to the material manager as its play window.
            PbCore.PbMaterialMgr.BindPlayWindow(playingArea);
        }

        public void ClockWise()
        {
            // Only still pictures rotate. The manager returns the rotated image path, and position
            // and size are then recomputed from the material's dimensions.
            if (this.Material is PbCore.IStillPicture)
            {
                tempContent.ThumbnailImagePath = PbCore.PbMaterialMgr.PreviewTrunRightImage((PbCore.IStillPicture)this.Material);
                tempContent.Material = this.Material;
                Point topLeft = getImageLeftTopPosition(Material);
                setPreviewAreaSize(Material);
                playBorder.SetValue(Canvas.LeftProperty, topLeft.X);
                playBorder.SetValue(Canvas.TopProperty, topLeft.Y);
            }
        }

        public void Anti_ClockWise()
        {
            if (this.Material is PbCore.IStillPicture)
            {
                tempContent.ThumbnailImagePath = PbCore.PbMaterialMgr.PreviewTurnLeftImage((PbCore.IStillPicture)this.Material);
                tempContent.Material = this.Material;
                Point topLeft = getImageLeftTopPosition(Material);
                setPreviewAreaSize(Material);
                playBorder.SetValue(Canvas.LeftProperty, topLeft.X);
                playBorder.SetValue(Canvas.TopProperty, topLeft.Y);
            }
        }
        private void OnFlickElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-fits position and size to the new control size. This happens only once a material
            // has been set.
            if (Material != null)
            {
                Point topLeft = getImageLeftTopPosition(Material);
                setPreviewAreaSize(Material);
                playBorder.SetValue(Canvas.LeftProperty, topLeft.X);
                playBorder.SetValue(Canvas.TopProperty, topLeft.Y);
            }
        }
        public void ClearAllDataBinding()
        {
            // Clears bindings on the control, the named child elements and the temp content. After
            // this, property changes no longer reach the view.
            BindingOperations.ClearAllBindings(flickElement);
            BindingOperations.ClearAllBindings(playingArea);
            BindingOperations.ClearAllBindings(DefaultThumbnail);
            BindingOperations.ClearAllBindings(errorMessage);
            BindingOperations.ClearAllBindings(CheckMaterial);
            BindingOperations.ClearAllBindings(date);
            tempContent.ClearAllDataBinding();
        }

        /// <summary>
        /// Invoked by ClosePreview to obtain ClosePoint. A subscriber must be attached before a
        /// close can run.
        /// </summary>
        public event BeforeCloseLightBox BeforeCloseEvent;

        #endregion
    }
   

 	#endregion//public class	(flickElement.Xaml.cs)
}
