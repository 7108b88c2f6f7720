/*
 * Turns a ScrollViewer into a horizontal pager over CATEGORYCOUNT (8) categories: the mouse wheel,
 * the horizontal scroll bar's repeat buttons and drags of its thumb each call PageLeft or
 * PageRight and step CurrentCategoryIndex by one, clamped to 0..7, then raise
 * CurrentCategoryChangedEvent with the new index. OnRender finds the horizontal bar's Track and
 * Thumb in the visual tree with FindAllVisualChildren and hooks the click and drag handlers. The
 * screen cursor position, read through the native GetCursorPos, is saved in _lastPosition after
 * each step and at drag start, and the drag handler compares against it to decide whether another
 * step is due.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.InteropServices;


namespace Briradex.PoolBar.FrameUI.CustomControls
{
    public class VmcScrollViewer : ScrollViewer
    {

        /// <summary>
        /// Reads the cursor position in screen pixels through the Win32 GetCursorPos call and
        /// copies it into a WPF Point; the returned flag is the native call's success result.
        /// </summary>
        public static bool GetCursorPos(out Point pt)
        {
            NativePoint np;
            bool ok = NativeGetCursorPos(out np);
            pt = new Point(np.X, np.Y);
            return ok;
        }

        /// <summary>
        /// Sequential layout of two 32-bit ints matches the native POINT structure the API writes
        /// into.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NativePoint
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        private static extern bool NativeGetCursorPos(out NativePoint pt);
        /// <summary>
        /// Screen cursor position at the last page step or drag start; DragDelta only steps when
        /// the cursor has moved past it in the drag direction.
        /// </summary>
        private Point _lastPosition = new Point(0, 0);
        /// <summary>
        /// Number of categories; every paging path keeps CurrentCategoryIndex within
        /// 0..CATEGORYCOUNT-1.
        /// </summary>
        private const int CATEGORYCOUNT = 8;

        public delegate void CurrentCategoryChangedEventHandler(int currentIndex);

        /// <summary>
        /// Raised after each page step with the resulting index, even when clamping left it
        /// unchanged, e.g. a right step at index 7 raises 7 again.
        /// </summary>
        public event CurrentCategoryChangedEventHandler CurrentCategoryChangedEvent;

        int _currentCategoryIndex;
        /// <summary>

        /// ScrollViewerの現在のCategoryIndex
        /// </summary>
        public int CurrentCategoryIndex
        {
            get { return _currentCategoryIndex; }
            // Setting the index directly neither clamps it nor raises CurrentCategoryChangedEvent.
            set
            {
                _currentCategoryIndex = value;
            }
        }
        /// <summary>
        /// First Thumb found under the horizontal scroll bar, cached by OnRender.
        /// </summary>
        Thumb _horiziontalScrollBarTrackThumb;

        /// <summary>
        /// First Track found under the horizontal scroll bar; it supplies the repeat buttons and
        /// the Maximum and ActualWidth used in DragDelta.
        /// </summary>
        Track _horiziontalScrollBarTrack;
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Searches the whole template for scroll bars and keeps only the one named
            // PART_HorizontalScrollBar, the part name ScrollViewer's template uses for its
            // horizontal bar.
            List<ScrollBar> scrollBarsCollection = new List<ScrollBar>();
            FindAllVisualChildren<ScrollBar>(this, ref scrollBarsCollection);
            if (scrollBarsCollection != null && scrollBarsCollection.Count > 0)
            {
                foreach (ScrollBar sb in scrollBarsCollection)
                {
                    if (sb.Name == "PART_HorizontalScrollBar")
                    {
                        List<Thumb> horiziontalScrollBarThumbsCollection = new List<Thumb>();
                        FindAllVisualChildren<Thumb>(sb, ref horiziontalScrollBarThumbsCollection);
                        if (horiziontalScrollBarThumbsCollection != null
                            && horiziontalScrollBarThumbsCollection.Count > 0)
                        {
                            _horiziontalScrollBarTrackThumb = horiziontalScrollBarThumbsCollection[0];
                        }
                        List<Track> horiziontalScrollBarTracksCollection = new List<Track>();
                        FindAllVisualChildren<Track>(sb, ref horiziontalScrollBarTracksCollection);
                        // If no Track is found the loop ends and any Track cached on an earlier
                        // render is kept.
                        if (horiziontalScrollBarTracksCollection == null || horiziontalScrollBarTracksCollection.Count <= 0) break;
                        _horiziontalScrollBarTrack = horiziontalScrollBarTracksCollection[0];
                        break;
                    }
                }
            }

            if (_horiziontalScrollBarTrack != null)
            {
                // Clearing the commands stops the repeat buttons from running the scroll bar's own
                // page commands, so scrolling and index changes come only from the Click handlers
                // below.
                this._horiziontalScrollBarTrack.DecreaseRepeatButton.Command = null;
                this._horiziontalScrollBarTrack.IncreaseRepeatButton.Command = null;

                // OnRender runs on every render pass, so each handler is removed before being
                // added to keep exactly one subscription; removing one that is not attached does
                // nothing.
                this._horiziontalScrollBarTrack.DecreaseRepeatButton.Click -= new RoutedEventHandler(DecreaseRepeatButton_Click);
                this._horiziontalScrollBarTrack.IncreaseRepeatButton.Click -= new RoutedEventHandler(IncreaseRepeatButton_Click);
                this._horiziontalScrollBarTrack.DecreaseRepeatButton.Click += new RoutedEventHandler(DecreaseRepeatButton_Click);
                this._horiziontalScrollBarTrack.IncreaseRepeatButton.Click += new RoutedEventHandler(IncreaseRepeatButton_Click);
            }
            if (_horiziontalScrollBarTrackThumb != null)
            {
                _horiziontalScrollBarTrackThumb.DragStarted -= new System.Windows.Controls.Primitives.DragStartedEventHandler(_horiziontalScrollBarTrackThumb_DragStarted);
                _horiziontalScrollBarTrackThumb.DragCompleted -= new System.Windows.Controls.Primitives.DragCompletedEventHandler(_horiziontalScrollBarTrackThumb_DragCompleted);
                _horiziontalScrollBarTrackThumb.DragDelta -= new System.Windows.Controls.Primitives.DragDeltaEventHandler(_horiziontalScrollBarTrackThumb_DragDelta);

                _horiziontalScrollBarTrackThumb.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(_horiziontalScrollBarTrackThumb_DragStarted);
                _horiziontalScrollBarTrackThumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(_horiziontalScrollBarTrackThumb_DragCompleted);
                _horiziontalScrollBarTrackThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(_horiziontalScrollBarTrackThumb_DragDelta);
            }
        }

        private void IncreaseRepeatButton_Click(object sender, RoutedEventArgs e)
        {

            this.PageRight();
            // Steps right with an upper clamp: from 3 the index becomes 4, from 7 it stays 7.
            if (CurrentCategoryIndex + 1 >= CATEGORYCOUNT)
            {
                CurrentCategoryIndex = CATEGORYCOUNT - 1;
            }
            else
            {
                CurrentCategoryIndex = CurrentCategoryIndex + 1;
            }
            if (CurrentCategoryChangedEvent != null) 
            {
                CurrentCategoryChangedEvent(CurrentCategoryIndex);
            }
            // Saving the cursor here gives a later drag a fresh reference point.
            VmcScrollViewer.GetCursorPos(out _lastPosition);
        }

        private void DecreaseRepeatButton_Click(object sender, RoutedEventArgs e)
        {
            this.PageLeft();
            // Steps left with a lower clamp: from 1 the index becomes 0, from 0 it stays 0.
            if (CurrentCategoryIndex - 1 < 0)
            {
                CurrentCategoryIndex = 0;
            }
            else
            {
                CurrentCategoryIndex = CurrentCategoryIndex - 1;
            }
            if (CurrentCategoryChangedEvent != null)
            {
                CurrentCategoryChangedEvent(CurrentCategoryIndex);
            }
            VmcScrollViewer.GetCursorPos(out _lastPosition);
        }

        /// <summary>
        /// マウスホイールで水平方向にスクロールするように調節
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // A positive Delta (wheel turned away from the user) pages left and a negative one
            // pages right; a zero Delta changes nothing but still records the cursor.
            if (e.Delta > 0)
            {
                this.PageLeft();
                if (CurrentCategoryIndex - 1 < 0)
                {
                    CurrentCategoryIndex = 0;
                }
                else
                {
                    CurrentCategoryIndex = CurrentCategoryIndex - 1;
                }
                if (CurrentCategoryChangedEvent != null)
                {
                    CurrentCategoryChangedEvent(CurrentCategoryIndex);
                }
            }

            if (e.Delta < 0)
            {

                this.PageRight();
                if (CurrentCategoryIndex + 1 >= CATEGORYCOUNT)
                {
                    CurrentCategoryIndex = CATEGORYCOUNT - 1;
                }
                else
                {
                    CurrentCategoryIndex = CurrentCategoryIndex + 1;
                }
                if (CurrentCategoryChangedEvent != null)
                {
                    CurrentCategoryChangedEvent(CurrentCategoryIndex);
                }
            }
            VmcScrollViewer.GetCursorPos(out _lastPosition);
            base.OnMouseWheel(e);
            // The event is marked handled after the base call so ancestors do not also react to
            // the wheel.
            e.Handled = true;
        }

        void _horiziontalScrollBarTrackThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Converts the thumb's pixel movement into the track's value range: a change of 50 on
            // a track 400 wide with Maximum 800 gives 100, then the result is clamped to
            // 0..Maximum. Below only its sign is used, as the drag direction.
            double currentHorizontalOffset = e.HorizontalChange * _horiziontalScrollBarTrack.Maximum / _horiziontalScrollBarTrack.ActualWidth;
            if (currentHorizontalOffset < 0.0)
                currentHorizontalOffset = 0.0;
            if (currentHorizontalOffset > _horiziontalScrollBarTrack.Maximum)
                currentHorizontalOffset = _horiziontalScrollBarTrack.Maximum;

            Point point = new Point(0.0, 0.0);
            VmcScrollViewer.GetCursorPos(out point);

            // A rightward drag steps right only when the cursor is right of _lastPosition and the
            // change exceeds 10; a change of zero or less falls to the left branch, which needs a
            // change below -10. Saving the cursor after a step means the pointer must pass the new
            // point before the next step.
            if (currentHorizontalOffset > 0.0)
            {
                if (point.X > _lastPosition.X && e.HorizontalChange > 10)
                {
                    this.PageRight();
                    if (CurrentCategoryIndex + 1 >= CATEGORYCOUNT)
                    {
                        CurrentCategoryIndex = CATEGORYCOUNT - 1;
                    }
                    else
                    {
                        CurrentCategoryIndex = CurrentCategoryIndex + 1;
                    }

                    if (CurrentCategoryChangedEvent != null)
                    {
                        CurrentCategoryChangedEvent(CurrentCategoryIndex);
                    }
                    VmcScrollViewer.GetCursorPos(out _lastPosition);
                }
            }
            else
            {
                if (point.X < _lastPosition.X && e.HorizontalChange < -10)
                {
                    this.PageLeft();
                    if (CurrentCategoryIndex - 1 < 0)
                    {
                        CurrentCategoryIndex = 0;
                    }
                    else
                    {
                        CurrentCategoryIndex = CurrentCategoryIndex - 1;
                    }

                    if (CurrentCategoryChangedEvent != null)
                    {
                        CurrentCategoryChangedEvent(CurrentCategoryIndex);
                    }
                    VmcScrollViewer.GetCursorPos(out _lastPosition);
                }
            }
            // Marking the drag handled keeps handlers further up the route that skip handled
            // events from acting on it.
            e.Handled = true;
        }

        void _horiziontalScrollBarTrackThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Records the start point that the first DragDelta compares against.
            VmcScrollViewer.GetCursorPos(out _lastPosition);
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);
        }

        void _horiziontalScrollBarTrackThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Drag completion is marked handled like the deltas; nothing else is done at drag end.
            e.Handled = true;
        }

        /// <summary>
        /// find 
        /// </summary>
        private void FindAllVisualChildren<T>(DependencyObject parent, ref List<T> target) where T : Visual
        {
            // Recursively collects every descendant of type T, depth first and in child order, not
            // including parent itself; matches are searched below as well, so nested T elements
            // are all collected. A null parent or one without children adds nothing, and a null
            // list is created before use.
            if (parent == null) return;
            if (VisualTreeHelper.GetChildrenCount(parent) == 0) return;
            if (target == null) target = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject temp = VisualTreeHelper.GetChild(parent, i);
                if (temp is T)
                {
                    target.Add(temp as T);
                }
                if (temp != null && VisualTreeHelper.GetChildrenCount(temp) != 0)
                {
                    FindAllVisualChildren<T>(temp, ref target);
                }
            }
        }
    }
}
