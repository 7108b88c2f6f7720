/*
 * Arranges a list of pages on the panel flickMain and moves between them by shifting that panel's
 * TranslateTransform. InitUIElements must run once Items is set and the control has a size. It
 * reads the control's actual size, wraps each StreamStorage element in a FlickableElement, and
 * places the wrappers in two ways: in-flow items go into index-based slots, and the rest go next
 * to the element before them in the direction of their Location. OnStateChanged and ResetCurrent
 * go through BringIntoViewByIndex, which slides, fades or jumps to the target using the shared
 * AnimationManager animations. When an animation ends, only the current page stays visible. Root
 * grid resizes re-run the whole layout on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PbCore;
using PbControls;
using System.ComponentModel;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// FlickBox.xaml 的交互逻辑
    /// </summary>
    public partial class FlickBox : UserControl, INotifyPropertyChanged, IDisposable
	{
		private const double _minValue = 10;
		/// <summary>
		/// A root grid resize smaller than this in both width and height is ignored by
		/// OnSizeChangedRootGrid.
		/// </summary>
		private const double MIN_SIZE_CHANGE_INTERVAL = 4;

		#region Fields

		/// <summary>
		/// Baseline size that OnSizeChangedRootGrid compares each new size against.
		/// </summary>
		Size gridSize = new Size(0, 0);

		/// <summary>
		/// Location of the previously placed element, so CalcElementsLocation can detect a run of
		/// items with the same direction.
		/// </summary>
		private FlickDirection _lastDirection = FlickDirection.None;
        
		/// <summary>
		/// Longest run of repeated directions seen so far in each direction; these feed
		/// _actualItemInHorizontal and _actualItemInVertical.
		/// </summary>
		private int _sameDownTimes = 0,
					_sameLeftTimes = 0,
					_sameRightTimes = 0,
					_sameUpTimes = 0;

		/// <summary>
		/// Current run length in each direction; all four reset to zero whenever an in-flow element
		/// is placed.
		/// </summary>
		private int _tempSameDownTimes = 0,
					_tempSameLeftTimes = 0,
					_tempSameRightTimes = 0,
					_tempSameUpTimes = 0;
  
		/// <summary>
		/// How many elements were placed next to their predecessor in each direction instead of in
		/// the flow grid.
		/// </summary>
		private int _totalForceUpItem = 0,
					_totalForceDownItem = 0,
					_totalForceRightItem = 0,
					_totalForceLeftItem = 0;
  
		/// <summary>
		/// The visual size is the control's rendered size, and SetTotalSize sets the element size
		/// equal to it, so one element fills the view.
		/// </summary>
		private double _elementWidth = 0,  
					   _elementHeight = 0,
					   _visualWidth = 0,
					   _visualHeight = 0;
  
		/// <summary>
		/// One FlickableElement per entry of _items at the same index; null until InitElements
		/// first runs.
		/// </summary>
		private List<FlickableElement> _elementList = null;
		private List<StreamStorage> _items = new List<StreamStorage>();
  
		/// <summary>
		/// Together these pick one of the four layout branches in CalcElementsLocation;
		/// _isHorizontal also decides whether BringIntoViewByIndex moves the panel.
		/// </summary>
		private bool _isHorizontal = true;
		private bool _isRowPrimer = true;

		/// <summary>
		/// _newIndex is the current page and is read by the animation completion handlers.
		/// _oldIndex keeps the previous current page. _fadeOutIndex is the page last faded out, so
		/// the fade-in can restore its opacity.
		/// </summary>
		private int _oldIndex = 0;
		private int _newIndex = 0;
		private int _fadeOutIndex = 0;
		
		#endregion
  
		#region Constructor

		/// <summary>
		/// Only loads the XAML; no layout happens until InitUIElements is called.
		/// </summary>
		public FlickBox()
		{
			InitializeComponent();
		}

		#endregion
  
		#region Private Methods
       
		///   <summary>
		///   初始化总体元素
		///   </summary>
		public void InitUIElements()
		{
            // Order matters: SetTotalSize fills the sizes that InitElements copies onto each
            // wrapper, and CalcElementsLocation needs the rebuilt _elementList.
            SetTotalSize();
            InitElements();
			CalcElementsLocation();
		}

		/// <summary>
		/// 设置总体尺寸
		/// </summary>
        private void SetTotalSize()
        {
            // Uses the rendered size, so calling this before layout gives zeros, and the column
            // and row counts then fall back to 1.
            _visualHeight = ActualHeight;
            _visualWidth = ActualWidth;

            // With element size equal to view size, columnCountInVisual and rowCountInVisual are
            // 1, so each page holds one element.
            _elementWidth = _visualWidth;
            _elementHeight = _visualHeight;

            // Sizes the panel to hold every page. Example, horizontal with 5 elements and none
            // placed Left: _actualItemInHorizontal is 5, so the width is (5/1 + 0) * _visualWidth
            // = 5 view widths, and the height is 1 view height.
            flickMain.Width = totalWidth;
        	flickMain.Height = totalHeight; 
        }

        /// <summary>
        /// Holds the list reference as given; a new list only takes effect on the next
        /// InitUIElements.
        /// </summary>
        public List<StreamStorage> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        ///   <summary>
        ///   初始化控件列表
        ///   </summary>
        private void InitElements()
		{
            // Disposes the previous wrappers before rebuilding, so repeated InitUIElements calls
            // release them first.
            if (_elementList != null && _elementList.Count > 0)
            {
                foreach (FlickableElement element in _elementList)
                {
                    element.Dispose();
                }
                _elementList.Clear();
            }

            _elementList = new List<FlickableElement>();

            // A null or empty Items gives an empty _elementList; CalcElementsLocation then clears
            // the panel and returns.
            if (_items != null && _items.Count > 0)
            {
                FlickableElement item = null;

                foreach (StreamStorage info in _items)
                {
                    item = new FlickableElement();
                    item.Content = info.Element;
                    // Wrappers start hidden and disabled; BringIntoViewByIndex or
                    // SetElementsVisibility later reveals the current one.
                    item.IsEnabled = false;
                    item.Visibility = Visibility.Collapsed;
                    if(info.Location==FlickDirection.Down)
                    {
                        item.Width = SystemParameters.PrimaryScreenWidth;  
                        item.Height = SystemParameters.PrimaryScreenHeight;    
                    }
                    // Each wrapper is sized to one page as computed by SetTotalSize.
                    item.Width = _elementWidth;
                    item.Height = _elementHeight;
                    // CalcElementsLocation reads Location to decide whether the wrapper goes in
                    // the flow grid or next to its predecessor.
                    item.Location = info.Location;
                    _elementList.Add(item);
                }
            }
		}
		
        /// <summary>
        /// 计算元素尺寸
        /// </summary>
        private void CalcElementsSize()
        {
            // Loops over _items.Count but indexes _elementList, so it relies on InitElements
            // having built both lists with the same length.
            for (int i = 0; i < _items.Count; ++i )
            {
                FlickableElement element = _elementList[i];
                StreamStorage storage = _items[i];

                // Location is tested as bit flags: any Up or Down bit gets the full view size, and
                // everything else gets the element size.
                if ((storage.Location & FlickDirection.Up) != 0 || (storage.Location & FlickDirection.Down) != 0)
                {               
                        element.Width = _visualWidth;
                        element.Height = _visualHeight;
                }
                else 
                {
                    element.Width = _elementWidth;
                    element.Height = _elementHeight;
                }
            }
        }
		
		/// <summary>
		/// 增加临时方向次数
		/// </summary>
		/// <param name="direction"></param>
		private void IncreaseTempDirectionTimes(FlickDirection direction)
		{
			// Counts repeats after the first item. Example in row-primary horizontal layout with
			// Right, Down, Down, Down: the first Down follows Right and adds nothing, the next two
			// raise the current run to 1 then 2, and _sameDownTimes becomes 2.
			switch (direction)
			{
				case FlickDirection.Down:			//下
					++_tempSameDownTimes; 
					if(_tempSameDownTimes > _sameDownTimes) 
						_sameDownTimes = _tempSameDownTimes;
					break;
				case FlickDirection.Left:			//左
					++_tempSameLeftTimes;
					if (_tempSameLeftTimes > _sameLeftTimes)
						_sameLeftTimes = _tempSameLeftTimes;
					break;
				case FlickDirection.Right:			//右
					++_tempSameRightTimes;
					if(_tempSameRightTimes > _sameRightTimes)
						_sameRightTimes = _tempSameRightTimes;
					break;
				case FlickDirection.Up:				//上
					++_tempSameUpTimes;
					if(_tempSameUpTimes > _sameUpTimes)
						_sameUpTimes = _tempSameUpTimes;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 增加相同方向加一
		/// </summary>
		/// <param name="direction"></param>
		private void IncreaseForceDirectionItem(FlickDirection direction)
		{
			// Counts one more off-flow element for the given direction; None and any other value
			// are ignored.
			switch (direction)
			{
				case FlickDirection.Down:			//下
					++_totalForceDownItem;
					break;
				case FlickDirection.Left:			//左
					++_totalForceLeftItem;
					break;
				case FlickDirection.Right:			//右
					++_totalForceRightItem;
					break;
				case FlickDirection.Up:				//上
					++_totalForceUpItem;
					break;
				default:
					break;
			}
		}

		///   <summary>
		///   计算元素位置
		///   </summary> 
		private void CalcLocation(FlickableElement baseElement, FlickableElement newElement, FlickDirection direction)
		{
			// Places newElement flush against baseElement using the base's own size. Example: base
			// at (0,0), 800 wide and 600 high, with direction Down puts the new element at Top =
			// 600. A null element or None leaves the new element where it is.
			if (baseElement == null || newElement == null || direction == FlickDirection.None)
				return;

			switch (direction)
			{ 
				case FlickDirection.Down:
					newElement.Left = baseElement.Left;
					newElement.Top = baseElement.Top + baseElement.Height;									
					break;
				case FlickDirection.Left:
					newElement.Left = baseElement.Left - baseElement.Width;
					newElement.Top = baseElement.Top;
					break;
				case FlickDirection.Right:
					newElement.Left = baseElement.Left + baseElement.Width;
					newElement.Top = baseElement.Top;
					break;
				case FlickDirection.Up:
					newElement.Left = baseElement.Left;
					newElement.Top = baseElement.Top - baseElement.Height;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 设置元素可视状况
		/// </summary>
		private void SetElementsVisibility()
		{
			// Keeps only the current page visible and enabled; it runs at the end of every scroll
			// path through OnAnimationEnded.
			for (int i = 0; i < _elementList.Count; ++i)
			{
				if (i == _newIndex)
				{
					_elementList[i].Visibility = Visibility.Visible;
					_elementList[i].IsEnabled = true;
				}
				else
				{
					_elementList[i].Visibility = Visibility.Collapsed;
					_elementList[i].IsEnabled = false;
				}
			}
		}

		/// <summary>
		/// 计算元素位置
		/// </summary>
		private void CalcElementsLocation()
		{
			// Clears all run and off-flow counters so each relayout starts from zero.
			_lastDirection = FlickDirection.None;
			_totalForceUpItem = _totalForceDownItem = _totalForceRightItem = _totalForceLeftItem = 0;
			_sameDownTimes = _sameLeftTimes = _sameRightTimes = _sameUpTimes = 0;
			_tempSameDownTimes = _tempSameLeftTimes = _tempSameRightTimes = _tempSameUpTimes = 0;
			// The panel is cleared before the empty check, so an empty list leaves nothing on it.
			flickMain.Children.Clear();

			if (_elementList == null || _elementList.Count == 0)
				return;

			// cx is the page number, cy is the slot within that page, and childX and childY are
			// the slot's column and row on the page.
			int childX = 0,
				childY = 0,
				cx = 0,
				cy = 0;
			
			if (_isHorizontal)		// 横向流动
			{
				if (_isRowPrimer)		// 行元素的位置计算方式
				{
					for (int i = 0, iLen = _elementList.Count; i < iLen; ++i)
					{
						// Example with one element per page: cx = i and cy = 0, so in-flow element
						// i lands at Left = i * _visualWidth, Top = 0.
						cx = i / elementCountInVisual;
						cy = i % elementCountInVisual;
						childY = cy / columnCountInVisual;
						childX = cy % columnCountInVisual;

						// None and Right items use the index-based slot. Example: with items
						// [None, Down, Right], the Right item at i = 2 gets Left = 2 *
						// _visualWidth.
						if (_elementList[i].Location == FlickDirection.None || _elementList[i].Location == FlickDirection.Right)
						{
							_elementList[i].Left = cx * _visualWidth + childX * _elementWidth;
							_elementList[i].Top = childY * _elementHeight;
							
							_tempSameDownTimes = 0;
							_tempSameLeftTimes = 0;
							_tempSameRightTimes = 0;
							_tempSameUpTimes = 0;
						}
						else
						{
							// A Location equal to the previous one extends the current run for
							// that direction.
							if (_elementList[i].Location == _lastDirection)
							{
								IncreaseTempDirectionTimes(_lastDirection);
							}

							// The element is placed against the one just before it, so Down, Down
							// stacks two pages under the preceding flow element.
							CalcLocation(_elementList[i - 1], _elementList[i], _elementList[i].Location);
							IncreaseForceDirectionItem(_elementList[i].Location);
						}

						// Remembered so the next element can check whether it continues the run.
						_lastDirection = _elementList[i].Location;
						flickMain.Children.Add(_elementList[i]);
					}
				}
				else					// 列元素的位置计算方式
				{
					// Column-primary order fills a page down its rows first, so the slot's column
					// is cy / rowCountInVisual.
					for (int i = 0, iLen = _elementList.Count; i < iLen; ++i)
					{
						cx = i / elementCountInVisual;
						cy = i % elementCountInVisual;
						childX = cy / rowCountInVisual;
						childY = cy % rowCountInVisual;

						if (_elementList[i].Location == FlickDirection.None || _elementList[i].Location == FlickDirection.Right)
						{
							_elementList[i].Left = cx * _visualWidth + childX * _elementWidth;
							_elementList[i].Top = childY * _elementHeight;

							_tempSameDownTimes = 0;
							_tempSameLeftTimes = 0;
							_tempSameRightTimes = 0;
							_tempSameUpTimes = 0;
						}
						else
						{
							if (_elementList[i].Location == _lastDirection)
							{
								IncreaseTempDirectionTimes(_lastDirection);
							} 
							
							CalcLocation(_elementList[i - 1], _elementList[i], _elementList[i].Location);
							IncreaseForceDirectionItem(_lastDirection);
						}

						flickMain.Children.Add(_elementList[i]);
					}
				}
				
			}
			else					// 纵向流动
			{
				// Vertical flow treats None and Down as in-flow and steps Top by page; Left, Right
				// and Up items go next to their predecessor.
				if (_isRowPrimer)		// 行元素的位置计算方式
				{
					for (int i = 0, iLen = _elementList.Count; i < iLen; ++i)
					{
						cx = i / elementCountInVisual;
						cy = i % elementCountInVisual;
						childY = cy / columnCountInVisual;
						childX = cy % columnCountInVisual;

						if (_elementList[i].Location == FlickDirection.None || _elementList[i].Location == FlickDirection.Down)
						{
							_elementList[i].Top = cx * _visualWidth + childY * _elementHeight;
							_elementList[i].Left = childX * _elementWidth;

							_tempSameDownTimes = 0;
							_tempSameLeftTimes = 0;
							_tempSameRightTimes = 0;
							_tempSameUpTimes = 0;
						}
						else
						{
							if (_elementList[i].Location == _lastDirection)
							{
								IncreaseTempDirectionTimes(_lastDirection);
							} 
							
							CalcLocation(_elementList[i - 1], _elementList[i], _elementList[i].Location);
							IncreaseForceDirectionItem(_lastDirection);
						}

						flickMain.Children.Add(_elementList[i]);
					};
				}
				else					// 列元素的位置计算方式
				{
					for (int i = 0, iLen = _elementList.Count; i < iLen; ++i)
					{
						cx = i / elementCountInVisual;
						cy = i % elementCountInVisual;
						childX = cy / rowCountInVisual;
						childY = cy % rowCountInVisual;

						if (_elementList[i].Location == FlickDirection.None || _elementList[i].Location == FlickDirection.Down)
						{
							_elementList[i].Top = cx * _visualWidth + childY * _elementHeight;
							_elementList[i].Left = childX * _elementWidth;

							_tempSameDownTimes = 0;
							_tempSameLeftTimes = 0;
							_tempSameRightTimes = 0;
							_tempSameUpTimes = 0;
						}
						else
						{
							if (_elementList[i].Location == _lastDirection)
							{
								IncreaseTempDirectionTimes(_lastDirection);
							}

							CalcLocation(_elementList[i - 1], _elementList[i], _elementList[i].Location);
							IncreaseForceDirectionItem(_lastDirection);
						}

						flickMain.Children.Add(_elementList[i]);
					}
				}
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Number of elements that fit across the view, truncated (1000 / 300 gives 3). It is 1 on
		/// a zero size or when an element is wider than the view.
		/// </summary>
		private int columnCountInVisual
		{
			get
			{
				if (_visualWidth == 0 || _elementWidth == 0)
					return 1;

				if (_visualWidth >= _elementWidth)
					return (int)(_visualWidth / _elementWidth);
				else
					return 1;
			}
		}

		/// <summary>
		/// Same as columnCountInVisual but for height; 1 on a zero size or when an element is
		/// taller than the view.
		/// </summary>
		private int rowCountInVisual
		{
			get
			{
				if (_visualHeight == 0 || _elementHeight == 0)
					return 1;

				if (_visualHeight >= _elementHeight)
					return (int)(_visualHeight / _elementHeight);
				else
					return 1;
			}
		}

		/// <summary>
		/// Both factors are at least 1, so this is at least 1, which keeps the divisions in
		/// totalWidth and totalHeight defined.
		/// </summary>
		private int elementCountInVisual
		{
			get
			{
				return rowCountInVisual * columnCountInVisual;
			}
		} 

		/// <summary>
		/// Returns 0 before InitElements has built the list.
		/// </summary>
		private int elementTotalCount
		{
			get 
			{
				if (_elementList != null)
					return _elementList.Count;

				return 0;
			}
		}
		
		/// <summary>
		/// 水平总计的元素个数
		/// </summary>
		private int _totalForceHorizontalItem
		{
			get
			{
				// Sums the Up and Down off-flow counts.
				return _totalForceUpItem + _totalForceDownItem;
			}
		}
		
		/// <summary>
		/// 垂直总计的元素个数
		/// </summary>
		private int _totalForceVerticalItem
		{
			get
			{
				// Sums the Right and Left off-flow counts.
				return _totalForceRightItem + _totalForceLeftItem;
			}
		}
		
		/// <summary>
		/// 水平往往的成员数
		/// </summary>
		private int _actualItemInHorizontal
		{
			get
			{
                // In horizontal mode, the flow length is all elements minus those placed Left or
                // Right; Up and Down items are not subtracted. Example: 5 elements with 1 placed
                // Left gives 4.
                if (_isHorizontal)
                {
                        return elementTotalCount - _totalForceVerticalItem;
                }
                else if (1 + _sameLeftTimes + _sameRightTimes + _totalForceHorizontalItem != 0)
                    return 1;
                else
                    return 0;
			}
		}
		
		/// <summary>
		/// 纵向往返的成员数
		/// </summary>
		private int _actualItemInVertical
		{
			get
			{
				if (_isHorizontal)
				{
                    // As in _actualItemInHorizontal, the counters are non-negative, so horizontal
                    // mode gets a single page of height.
                    if (1 + _sameUpTimes + _sameDownTimes + _totalForceVerticalItem != 0)
                        return 1;
                    else
                        return 0;
				}
				else
                {
                        // In vertical mode, all elements minus those counted Up or Down set the
                        // vertical page count.
                        return elementTotalCount - _totalForceHorizontalItem;
                }
			}
		}
		
		/// <summary>
		/// 计算总宽度，目前只考虑水平方向
		/// </summary>
		private double totalWidth
		{
			get
			{
                // Ceiling division times the view width. Example: 7 items with 3 per page gives 2
                // + 1 = 3 pages, so 3 * _visualWidth.
                return ((_actualItemInHorizontal / elementCountInVisual) + (_actualItemInHorizontal % elementCountInVisual > 0 ? 1 : 0)) * _visualWidth;
			}
		}
		
		/// <summary>
		/// 计算总高度
		/// </summary>
		private double totalHeight
		{
			get
			{
                // Same ceiling division for height: 4 items with 1 per page gives 4 *
                // _visualHeight.
                return ((_actualItemInVertical / elementCountInVisual) + (_actualItemInVertical % elementCountInVisual > 0 ? 1 : 0)) * _visualHeight;
			}
		}

		#endregion

		#region Dependency Properties and Events

		/// <summary>
		/// Each OffsetV change raises the bubbling OffsetVValueChanged routed event; that event is
		/// registered with FlickableElement as its owner type.
		/// </summary>
		public static readonly DependencyProperty OffsetVProperty 
            = DependencyProperty.Register("OffsetV", typeof(double), typeof(FlickBox),
                    new FrameworkPropertyMetadata((double)0, new PropertyChangedCallback(OnOffsetVValueChanged)));

        public static readonly RoutedEvent OffsetVValueChangedEvent
            = EventManager.RegisterRoutedEvent("OffsetVValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventArgs<double>), typeof(FlickableElement));

        public static readonly DependencyProperty OffsetHProperty 
            = DependencyProperty.Register("OffsetH", typeof(double), typeof(FlickBox),
                    new FrameworkPropertyMetadata((double)0, new PropertyChangedCallback(OnOffsetHValueChanged)));

        public static readonly RoutedEvent OffsetHValueChangedEvent
            = EventManager.RegisterRoutedEvent("OffsetHValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventArgs<double>), typeof(FlickableElement));

        /// <summary>
        /// The setter writes the transform first, so flickMain.RenderTransform must be a
        /// TranslateTransform when it runs. Setting the property through SetValue or a binding
        /// skips the wrapper and does not move the panel.
        /// </summary>
        public double OffsetH
        {
            get { return (double)GetValue(OffsetHProperty); }
            set
            {
                (flickMain.RenderTransform as TranslateTransform).X = value;
                SetValue(OffsetHProperty, value);
            }
        }

        public double OffsetV
        {
            get { return (double)GetValue(OffsetVProperty); }
            set
            {
                (flickMain.RenderTransform as TranslateTransform).Y = value;
                SetValue(OffsetVProperty, value);
            }
        }

        /// <summary>
        /// Turns the dependency property change into a routed event carrying the old and new
        /// values.
        /// </summary>
        private static void OnOffsetVValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FlickBox flickBox = (FlickBox)obj;
            RoutedPropertyChangedEventArgs<double> e =
                    new RoutedPropertyChangedEventArgs<double>((double)args.OldValue, (double)args.NewValue, OffsetVValueChangedEvent);
            flickBox.OnOffsetVValueChanged(e);
        }

        /// <summary>
        /// Handlers attach through the routed event system, so they also receive the event when it
        /// bubbles.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> OffsetVValueChanged
        {
            add { AddHandler(OffsetVValueChangedEvent, value); }
            remove { RemoveHandler(OffsetVValueChangedEvent, value); }
        }

        /// <summary>
        /// Virtual, so a subclass can intercept or suppress the event.
        /// </summary>
        protected virtual void OnOffsetVValueChanged(RoutedPropertyChangedEventArgs<double> args)
        {
            RaiseEvent(args);
        }

        private static void OnOffsetHValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FlickBox flickBox = (FlickBox)obj;
            RoutedPropertyChangedEventArgs<double> e =
                    new RoutedPropertyChangedEventArgs<double>((double)args.OldValue, (double)args.NewValue, OffsetHValueChangedEvent);
            flickBox.OnOffsetHValueChanged(e);
        }

        public event RoutedPropertyChangedEventHandler<double> OffsetHValueChanged
        {
            add { AddHandler(OffsetHValueChangedEvent, value); }
            remove { RemoveHandler(OffsetHValueChangedEvent, value); }
        }

        protected virtual void OnOffsetHValueChanged(RoutedPropertyChangedEventArgs<double> args)
        {
            RaiseEvent(args);
        }

        #endregion
  
		#region Interface

        /// <summary>
        /// Equal indices are ignored. _oldIndex gets the current _newIndex, not the oldIndex
        /// argument, and the move to newIndex is then animated.
        /// </summary>
        public void OnStateChanged(int oldIndex, int newIndex)
        {
            if (oldIndex == newIndex)
                return;
            else
            {
                _oldIndex = _newIndex;
                BringIntoViewByIndex(newIndex, true);
            }
        }

        /// <summary>
        /// Scrolls back to the current page, for example after the panel has been moved by hand.
        /// </summary>
        public void ResetCurrent(bool useAnimation)
        {
            BringIntoViewByIndex(_newIndex, useAnimation);
        }

        /// <summary>
        /// Shows the previous page before a move, using its Element or TempImage when Element is
        /// null; BringIntoViewByIndex later puts the real Element in place.
        /// </summary>
        public void SetPreviousShow()
        {
            if (_newIndex > 0)
            {
                var c = _items[_newIndex - 1].Element != null ? _items[_newIndex - 1].Element : _items[_newIndex - 1].TempImage;
                _elementList[_newIndex - 1].Content = c;
                _elementList[_newIndex - 1].Visibility = Visibility.Visible;
                _elementList[_newIndex - 1].IsEnabled = true;
            }
        }

        public void SetNextShow()
        {
            // Does nothing on the last page.
            if (_newIndex < _elementList.Count - 1)
            {
                var c = _items[_newIndex + 1].Element != null ? _items[_newIndex + 1].Element : _items[_newIndex + 1].TempImage;
                _elementList[_newIndex + 1].Content = c;
                _elementList[_newIndex + 1].Visibility = Visibility.Visible;
                _elementList[_newIndex + 1].IsEnabled = true;
            }
        }
		#endregion
		
		#region Animation

        /// <summary>
        /// AnimationBegin and AnimationEnded are raised around every scroll, both animated and
        /// direct.
        /// </summary>
        public delegate void AnimationChanged();
        public event AnimationChanged AnimationBegin;
        public event AnimationChanged AnimationEnded;

        void OnAnimationBegin()
        {
            if (AnimationBegin != null)
                AnimationBegin();
        }

        void OnAnimationEnded()
        {
            if (AnimationEnded != null)
                AnimationEnded();

            // Runs after the listeners, so the page visibility is reset even if a handler shows
            // other pages.
            SetElementsVisibility();
        }

		private void DoSlideInOutAnimation(double newOffsetX, double newOffsetY)
		{
            // A vertical change takes priority, so at most one axis animates per call. If
            // SliderAnimation is null, nothing moves and neither event fires.
            if (newOffsetY != OffsetV)
            {
                if (AnimationManager.Instance.SliderAnimation == null)
                    return;
                // MoveTo is set before the animation starts because the completion handler copies
                // it into the offset.
                AnimationManager.Instance.MoveTo = newOffsetY;
                TranslateTransform transform = flickMain.RenderTransform as TranslateTransform;
                if (transform != null)
                {
                    // The Completed handler is added on each slide and removed in the handler, so
                    // one slide gets one callback.
                    AnimationManager.Instance.SliderAnimation.Completed += OnCompletedSliderYAnimation;
                    OnAnimationBegin();
                    transform.BeginAnimation(TranslateTransform.YProperty, AnimationManager.Instance.SliderAnimation);
                }
            }
            else if (newOffsetX != OffsetH)
            {
                if (AnimationManager.Instance.SliderAnimation == null)
                    return;
                AnimationManager.Instance.MoveTo = newOffsetX;
                TranslateTransform transform = flickMain.RenderTransform as TranslateTransform;
                if (transform != null)
                {
                    AnimationManager.Instance.SliderAnimation.Completed += OnCompletedSliderXAnimation;
                    OnAnimationBegin();
                    transform.BeginAnimation(TranslateTransform.XProperty, AnimationManager.Instance.SliderAnimation);
                }
            }
		}

        private void OnCompletedSliderXAnimation(object sender, EventArgs e)
        {
            // Detaches first so the shared animation cannot call this handler again on a later
            // slide.
            AnimationManager.Instance.SliderAnimation.Completed -= OnCompletedSliderXAnimation;
            OffsetH = AnimationManager.Instance.MoveTo;
            // Replaces the animated transform with a new one that holds both final offsets; this
            // drops the animation clock, which would otherwise override later direct offset
            // changes.
            TranslateTransform transform = new TranslateTransform();
            transform.X = OffsetH;
            transform.Y = OffsetV;
            flickMain.RenderTransform = transform;

            OnAnimationEnded();
        }

        private void OnCompletedSliderYAnimation(object sender, EventArgs e)
        {
            AnimationManager.Instance.SliderAnimation.Completed -= OnCompletedSliderYAnimation;
            OffsetV = AnimationManager.Instance.MoveTo;
            TranslateTransform transform = new TranslateTransform();
            transform.X = OffsetH;
            transform.Y = OffsetV;
            flickMain.RenderTransform = transform;
            
            OnAnimationEnded();
        }

        /// <summary>
        /// 新元素FadeIn
        /// </summary>
        private void DoFadeInAnimation()
        {
            // Without a FadeInAnimation the new page stays at whatever opacity it had, and
            // AnimationEnded is not raised.
            if (AnimationManager.Instance.FadeInAnimation == null)
                return;

            AnimationManager.Instance.FadeInAnimation.Completed += OnCompletedFadeInAnimation;
            // Restores full opacity on the page faded out earlier, unless it is the page being
            // faded in.
            if (_fadeOutIndex != _newIndex)
            {
                _elementList[_fadeOutIndex].BeginAnimation(OpacityProperty, null);
                _elementList[_fadeOutIndex].Opacity = 1;
            }
            // Clearing the animation first lets the local Opacity of 0 apply before the fade-in
            // starts from it.
            _elementList[_newIndex].BeginAnimation(OpacityProperty, null);
            _elementList[_newIndex].Opacity = 0;
            _elementList[_newIndex].BeginAnimation(OpacityProperty, AnimationManager.Instance.FadeInAnimation);
        }

        private void DoFadeOutAnimation()
        {
            // DoFadeOutAnimation runs while _newIndex still holds the old page, because
            // BringIntoViewByIndex sets the new index only after this call returns.
            if (AnimationManager.Instance.FadeOutAnimation == null)
                return;

            AnimationManager.Instance.FadeOutAnimation.Completed += OnCompletedFadeOutAnimation;

            OnAnimationBegin();

            // Records which page is fading out, so DoFadeInAnimation can restore its opacity.
            _fadeOutIndex = _newIndex;
            _elementList[_newIndex].BeginAnimation(OpacityProperty, AnimationManager.Instance.FadeOutAnimation);
        }

        /// <summary>
        /// 淡出后的处理
        /// </summary>
        private void OnCompletedFadeOutAnimation(object sender, EventArgs e)
        {
            // By the time this runs, _newIndex holds the target page, so the jump below lands on
            // the new page while it is hidden.
            AnimationManager.Instance.FadeOutAnimation.Completed -= OnCompletedFadeOutAnimation;

            // Offsets are the negated coordinates of the target page, so the page moves to the
            // panel's origin.
            OffsetH = -_elementList[_newIndex].Left;
            OffsetV = -_elementList[_newIndex].Top;

            DoFadeInAnimation();
        }

        /// <summary>
        /// 淡入后的处理
        /// </summary>
        private void OnCompletedFadeInAnimation(object sender, EventArgs e)
        {
            // Ends the fade-out, jump, fade-in sequence by raising AnimationEnded and resetting
            // visibility.
            AnimationManager.Instance.FadeInAnimation.Completed -= OnCompletedFadeInAnimation;

            OnAnimationEnded();
        }
		#endregion

		#region Controller Methods
		///   <summary>
		///   元素滚动到可视区中(方法试) 
		///   </summary>
		private void BringIntoViewByIndex(int index, bool useAnimation)
		{
            // An out-of-range index does nothing, including any visibility change.
            if ((index < 0) || (index >= Items.Count)) 
                return;

            if (useAnimation)
            {
                // When animating, the target page is shown and given its real Element, replacing
                // any TempImage set by SetPreviousShow or SetNextShow.
                _elementList[index].Visibility = Visibility.Visible;
                _elementList[index].IsEnabled = true;
                _elementList[index].Content = _items[index].Element;
            }

            double OffsetXNew = 0;
            double OffsetYNew = 0;

			// Only horizontal mode moves the panel; in vertical mode only _newIndex changes.
			if (_isHorizontal)						// 横向滚动
			{
				OffsetXNew = -_elementList[index].Left;
				OffsetYNew = -_elementList[index].Top;

                if (AnimationManager.Instance.IsShowAnimation && useAnimation)
				{
                    // Moving to or from page 0 uses fade-out then fade-in, and staying on page 0
                    // does nothing; any other move slides.
                    if (index == 0 || _newIndex == 0)
                    {
                        if (index != _newIndex)
                            DoFadeOutAnimation();
                    }
                    else
                    {
                        DoSlideInOutAnimation(OffsetXNew, OffsetYNew);
                        // Shows every page between the old and new index, so the slide passes over
                        // visible content.
                        ShowElements(index, _newIndex);
                    }
				}
				else																	// 无动画
				{
					// Animation回调，发送消息
                    OnAnimationBegin();

					// 直接设置坐标
                    OffsetH = OffsetXNew;
                    // With no animation, the offsets are set directly, and _newIndex is set before
                    // AnimationEnded so SetElementsVisibility keeps the target page.
                    OffsetV = OffsetYNew;
                    _newIndex = index;

                    OnAnimationEnded();
				}
			}
            // Set after any animation has started; the completion handlers read it as the target
            // page.
            _newIndex = index;
            WpfUtilities.UpdateUiImmediately();
        }

		/// <summary>
		/// Makes the inclusive range visible. Example: 5 and 2 shows pages 2 to 5. Equal or
		/// out-of-range bounds do nothing.
		/// </summary>
		private void ShowElements(int index, int newIndex)
		{
			if (index == newIndex)
				return;

			int min = index < newIndex ? index : newIndex;
			int max = index > newIndex ? index : newIndex;

			if (min < 0)
				return;

			if (max >= _elementList.Count)
				return;

			for (int i = min; i <= max; ++i)
				_elementList[i].Visibility = Visibility.Visible;
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Disposes and forgets the wrappers; the panel's Children collection is left as it is.
		/// </summary>
		public void Dispose()
		{
            if (_elementList != null && _elementList.Count > 0)
            {
                foreach (FlickableElement element in _elementList)
                {
                    element.Dispose();
                }
                _elementList.Clear();
            }
		}
		#endregion

		#region Event Handlers

        /// <summary>
        /// Used to queue OnSizeChangedInvoke on the dispatcher.
        /// </summary>
        delegate void SizeChangedDelegate();

        void OnSizeChangedInvoke()
        {
                // Off the UI thread, the whole relayout is queued to the dispatcher instead of
                // running here.
                if (Dispatcher.CheckAccess())
                {
                    // Other pages are hidden while the layout is rebuilt around the current one.
                    for (int i = 0; i < _elementList.Count; ++i)
                    {
                        if (i != _newIndex)
                            _elementList[i].Visibility = Visibility.Collapsed;
                    }
                    
                    // Order: new sizes, then wrapper sizes, then positions, then jump to the
                    // current page without animation.
                    SetTotalSize();
                    
                    CalcElementsSize();

                    CalcElementsLocation();

                    // The direct path raises AnimationEnded, which collapses the other pages; the
                    // loop below makes them visible again.
                    BringIntoViewByIndex(_newIndex, false);

                    for (int i = 0; i < _elementList.Count; ++i)
                    {
                        if (i != _newIndex)
                            _elementList[i].Visibility = Visibility.Visible;
                    }

			    }
			    else
			    {
                    Dispatcher.BeginInvoke(DispatcherPriority.Render, new SizeChangedDelegate(OnSizeChangedInvoke));
			    }
        }

        void OnSizeChangedRootGrid(object sender, SizeChangedEventArgs e)
        {
            // Ignores a resize when both width and height differ from gridSize by less than
            // MIN_SIZE_CHANGE_INTERVAL.
            if (Math.Abs(gridSize.Width - e.NewSize.Width) < MIN_SIZE_CHANGE_INTERVAL
                  && Math.Abs(gridSize.Height - e.NewSize.Height) < MIN_SIZE_CHANGE_INTERVAL)
                return;

            // The relayout is queued at Render priority rather than run inside the event.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new SizeChangedDelegate(OnSizeChangedInvoke));
        }
		#endregion

		#region INotifyPropertyChanged Members
        
        /// <summary>
        /// Implements INotifyPropertyChanged; OnPropertyChanged raises it with the given property
        /// name when there are subscribers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
		///   <summary>
		///   当属性改变时发生。
		///   </summary>
        protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}
