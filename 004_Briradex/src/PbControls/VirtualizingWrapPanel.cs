// A wrap panel for lists of same-sized tiles that only creates the containers in view. It scrolls
// itself vertically (IScrollInfo), raises ArrangePanelChildHappened for every container it places
// and CleanUpPanelChildHappened for every container it throws away, so the owner can load and drop
// thumbnails for the visible tiles only. The tile size is the size the first container asks for.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using PbCore;

namespace PbControls
{
    /// <summary>
    /// Items are laid out row by row in a grid of equal cells: item i sits in column i % perRow and
    /// row i / perRow. Every position therefore comes from the index alone, and no container
    /// outside the view is needed to place the others.
    /// </summary>
    public class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
    {
        /// <summary>
        /// Offset for one line step and one wheel notch; page steps use the viewport size instead.
        /// </summary>
        private const double LINE_SIZE = 16;
        private const double WHEEL_SIZE = 48;
        /// <summary>
        /// Used when there are no items yet or the first container reports a zero width or height.
        /// </summary>
        private static readonly Size DEFAULT_TILE_SIZE = new Size(100, 100);

        /// <summary>
        /// Empty until measured, and emptied again by a Reset so the next measure takes the size
        /// from the new first container.
        /// </summary>
        private Size m_TileSize = Size.Empty;
        private Size m_Extent = new Size(0, 0);
        private Size m_Viewport = new Size(0, 0);
        /// <summary>
        /// Scroll offset, kept inside [0, extent - viewport] on each axis by UpdateScrollInfo and
        /// the Set*Offset methods.
        /// </summary>
        private Point m_Offset;
        private ScrollViewer m_ScrollOwner;
        private bool m_CanHorizontallyScroll;
        private bool m_CanVerticallyScroll;

        public event ArrangePanelChildEventHandler ArrangePanelChildHappened;
        public event CleanUpPanelChildEventHandler CleanUpPanelChildHappened;

        /// <summary>
        /// Zero when the panel is not the items host of an ItemsControl.
        /// </summary>
        private int ItemCount
        {
            get
            {
                ItemsControl owner = ItemsControl.GetItemsOwner(this);
                return null == owner ? 0 : owner.Items.Count;
            }
        }

        private int TilesPerRow
        {
            // Columns that fit the viewport, at least one. A 350 wide viewport with 100 wide tiles
            // gives 3; a viewport narrower than one tile gives 1.
            get { return Math.Max(1, (int)Math.Floor(m_Viewport.Width / m_TileSize.Width)); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Touching InternalChildren first makes sure the generator exists.
            UIElementCollection children = InternalChildren;
            IItemContainerGenerator generator = ItemContainerGenerator;
            int count = ItemCount;
            if (m_TileSize.IsEmpty && count > 0)
            {
                // The first container is generated and measured once to fix the tile size for all
                // items.
                m_TileSize = MeasureFirstTile(generator, children);
            }
            Size tile = m_TileSize.IsEmpty ? DEFAULT_TILE_SIZE : m_TileSize;
            // From here on m_TileSize is never empty, so the first-tile measure above runs again
            // only after a Reset.
            m_TileSize = tile;

            // With unlimited width, all items go in one row. Example: width 350, tiles of 100 ×
            // 100 and 10 items give perRow 3, rows (10 + 2) / 3 = 4, and an extent of 300 × 400.
            double width = double.IsInfinity(availableSize.Width) ? tile.Width * Math.Max(1, count) : availableSize.Width;
            int perRow = Math.Max(1, (int)Math.Floor(width / tile.Width));
            int rows = (count + perRow - 1) / perRow;
            Size extent = new Size(perRow * tile.Width, rows * tile.Height);
            // With unlimited height the viewport is the whole extent, so every row counts as
            // visible.
            double height = double.IsInfinity(availableSize.Height) ? extent.Height : availableSize.Height;
            UpdateScrollInfo(extent, new Size(width, height));

            int firstIndex = 0;
            int lastIndex = -1;
            if (count > 0)
            {
                // Rows in view come from the offset, and one more row past the last is realized as
                // a margin. Offset 0, height 250, tile height 100: firstRow 0, lastRow ceil(2.5) =
                // 3, so with 3 per row items 0 to 11 are realized (rows 0 to 3).
                int firstRow = (int)Math.Floor(m_Offset.Y / tile.Height);
                int lastRow = (int)Math.Ceiling((m_Offset.Y + height) / tile.Height);
                // Clamped to the last item, so a range past the end still stays within the items.
                firstIndex = Math.Min(count - 1, firstRow * perRow);
                lastIndex = Math.Min(count - 1, (lastRow + 1) * perRow - 1);
                Realize(generator, children, firstIndex, lastIndex, tile);
            }
            // Runs even with no items. In that case firstIndex 0 and lastIndex -1 leave every
            // container outside the range, so all are thrown away except one with keyboard focus.
            CleanUp(generator, children, firstIndex, lastIndex);
            // The desired size is the extent along an unlimited axis and the available size
            // otherwise.
            return new Size(double.IsInfinity(availableSize.Width) ? extent.Width : width, double.IsInfinity(availableSize.Height) ? extent.Height : height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            IItemContainerGenerator generator = ItemContainerGenerator;
            UIElementCollection children = InternalChildren;
            // Uses the viewport width stored during measure, so the column count matches the one
            // measure used.
            int perRow = TilesPerRow;
            for (int i = 0; i < children.Count; i++)
            {
                UIElement child = children[i];
                // Child i is the i-th realized container, because Realize inserts each new
                // container at the child position matching its item. A negative index means the
                // child stands for no item, and it is skipped.
                int itemIndex = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                if (itemIndex < 0)
                {
                    continue;
                }
                // Item 5 with 3 per row and 100 × 100 tiles lands in column 2, row 1: x = 200 -
                // offset X, y = 100 - offset Y.
                double x = (itemIndex % perRow) * m_TileSize.Width - m_Offset.X;
                double y = (itemIndex / perRow) * m_TileSize.Height - m_Offset.Y;
                child.Arrange(new Rect(x, y, m_TileSize.Width, m_TileSize.Height));
                ArrangePanelChildEventHandler handler = ArrangePanelChildHappened;
                Control control = child as Control;
                if (null != handler && null != control)
                {
                    // Raised for each arranged container that is a Control, on every arrange pass,
                    // with its position after scrolling.
                    handler(control, itemIndex, x, y, m_TileSize.Width, m_TileSize.Height);
                }
            }
            return finalSize;
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    for (int i = 0; i < args.ItemUICount; i++)
                    {
                        // Containers of removed, replaced or moved items are reported with index
                        // -1, since they no longer stand for an item index. They are then dropped
                        // from the children before the base call.
                        RaiseCleanUp(InternalChildren[args.Position.Index + i], -1);
                    }
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A reset forgets the tile size and scrolls back to the top.
                    m_TileSize = Size.Empty;
                    m_Offset = new Point();
                    break;
            }
            base.OnItemsChanged(sender, args);
        }

        protected override void BringIndexIntoView(int index)
        {
            // Nothing to do before the first measure, or for a negative index, which MakeVisible
            // passes when the container maps to no item.
            if (m_TileSize.IsEmpty || index < 0)
            {
                return;
            }
            // Scrolls just enough: up to the tile's top when it is above the view, or so its
            // bottom meets the view's bottom. Index 7, 3 per row, tile height 100, offset 0,
            // viewport 250: top 200, bottom 300 > 250, so the offset becomes 50.
            double top = (index / TilesPerRow) * m_TileSize.Height;
            if (top < m_Offset.Y)
            {
                SetVerticalOffset(top);
            }
            else if (top + m_TileSize.Height > m_Offset.Y + m_Viewport.Height)
            {
                SetVerticalOffset(top + m_TileSize.Height - m_Viewport.Height);
            }
        }

        private Size MeasureFirstTile(IItemContainerGenerator generator, UIElementCollection children)
        {
            // For an unrealized index the position points at the realized child before it plus an
            // offset, hence Index + 1 below. With nothing realized that is -1 + 1 = 0.
            GeneratorPosition position = generator.GeneratorPositionFromIndex(0);
            using (generator.StartAt(position, GeneratorDirection.Forward, true))
            {
                bool isNew;
                UIElement child = generator.GenerateNext(out isNew) as UIElement;
                if (null == child)
                {
                    return Size.Empty;
                }
                if (isNew)
                {
                    InsertInternalChild(0 == position.Offset ? position.Index : position.Index + 1, child);
                    generator.PrepareItemContainer(child);
                }
                // Measured with unlimited space so the size is the container's natural one, not
                // one given by the panel.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                Size size = child.DesiredSize;
                // A zero width or height is treated as unknown, so the default tile size applies.
                return (size.Width > 0 && size.Height > 0) ? size : Size.Empty;
            }
        }

        private void Realize(IItemContainerGenerator generator, UIElementCollection children, int firstIndex, int lastIndex, Size tile)
        {
            GeneratorPosition start = generator.GeneratorPositionFromIndex(firstIndex);
            // New containers go at this child index and after each other, keeping InternalChildren
            // in item order.
            int childIndex = 0 == start.Offset ? start.Index : start.Index + 1;
            using (generator.StartAt(start, GeneratorDirection.Forward, true))
            {
                for (int itemIndex = firstIndex; itemIndex <= lastIndex; itemIndex++, childIndex++)
                {
                    bool isNew;
                    UIElement child = generator.GenerateNext(out isNew) as UIElement;
                    if (null == child)
                    {
                        // The generator ran out of items, so the rest of the range is left empty.
                        break;
                    }
                    if (isNew)
                    {
                        if (childIndex >= children.Count)
                        {
                            AddInternalChild(child);
                        }
                        else
                        {
                            InsertInternalChild(childIndex, child);
                        }
                        generator.PrepareItemContainer(child);
                    }
                    // Each realized container is measured to the tile size, whether new or already
                    // present.
                    child.Measure(tile);
                }
            }
        }

        /// <summary>
        /// Throws away the containers outside [firstIndex, lastIndex], except one holding the
        /// keyboard focus (the list would lose its place).
        /// </summary>
        private void CleanUp(IItemContainerGenerator generator, UIElementCollection children, int firstIndex, int lastIndex)
        {
            // Walks from the end so removing child i does not shift the children still to be
            // checked.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition position = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(position);
                if ((itemIndex < firstIndex || itemIndex > lastIndex) && !children[i].IsKeyboardFocusWithin)
                {
                    RaiseCleanUp(children[i], itemIndex);
                    // The generator and the children are cut at the same position, so the i-th
                    // child keeps matching the generator's i-th realized container.
                    generator.Remove(position, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        private void RaiseCleanUp(UIElement child, int itemIndex)
        {
            CleanUpPanelChildEventHandler handler = CleanUpPanelChildHappened;
            Control control = child as Control;
            if (null != handler && null != control)
            {
                handler(control, itemIndex);
            }
        }

        private void UpdateScrollInfo(Size extent, Size viewport)
        {
            // Unchanged sizes skip the clamp and the owner notice.
            if (extent == m_Extent && viewport == m_Viewport)
            {
                return;
            }
            m_Extent = extent;
            m_Viewport = viewport;
            // Keeps the offset in range for the new sizes. An extent 400 high in a 250 high
            // viewport holds Y in [0, 150]; when the viewport is larger than the extent, the range
            // is just 0.
            m_Offset.Y = Math.Max(0, Math.Min(m_Offset.Y, m_Extent.Height - m_Viewport.Height));
            m_Offset.X = Math.Max(0, Math.Min(m_Offset.X, m_Extent.Width - m_Viewport.Width));
            if (null != m_ScrollOwner)
            {
                m_ScrollOwner.InvalidateScrollInfo();
            }
        }

        #region IScrollInfo

        public bool CanHorizontallyScroll
        {
            get { return m_CanHorizontallyScroll; }
            set { m_CanHorizontallyScroll = value; }
        }

        public bool CanVerticallyScroll
        {
            get { return m_CanVerticallyScroll; }
            set { m_CanVerticallyScroll = value; }
        }

        public double ExtentWidth
        {
            get { return m_Extent.Width; }
        }

        public double ExtentHeight
        {
            get { return m_Extent.Height; }
        }

        public double ViewportWidth
        {
            get { return m_Viewport.Width; }
        }

        public double ViewportHeight
        {
            get { return m_Viewport.Height; }
        }

        public double HorizontalOffset
        {
            get { return m_Offset.X; }
        }

        public double VerticalOffset
        {
            get { return m_Offset.Y; }
        }

        /// <summary>
        /// Set by the ScrollViewer hosting the panel, which is told to re-read the scroll values
        /// after any offset or size change.
        /// </summary>
        public ScrollViewer ScrollOwner
        {
            get { return m_ScrollOwner; }
            set { m_ScrollOwner = value; }
        }

        public void LineUp()
        {
            SetVerticalOffset(m_Offset.Y - LINE_SIZE);
        }

        public void LineDown()
        {
            SetVerticalOffset(m_Offset.Y + LINE_SIZE);
        }

        public void LineLeft()
        {
            SetHorizontalOffset(m_Offset.X - LINE_SIZE);
        }

        public void LineRight()
        {
            SetHorizontalOffset(m_Offset.X + LINE_SIZE);
        }

        public void PageUp()
        {
            SetVerticalOffset(m_Offset.Y - m_Viewport.Height);
        }

        public void PageDown()
        {
            SetVerticalOffset(m_Offset.Y + m_Viewport.Height);
        }

        public void PageLeft()
        {
            SetHorizontalOffset(m_Offset.X - m_Viewport.Width);
        }

        public void PageRight()
        {
            SetHorizontalOffset(m_Offset.X + m_Viewport.Width);
        }

        public void MouseWheelUp()
        {
            SetVerticalOffset(m_Offset.Y - WHEEL_SIZE);
        }

        public void MouseWheelDown()
        {
            SetVerticalOffset(m_Offset.Y + WHEEL_SIZE);
        }

        public void MouseWheelLeft()
        {
            SetHorizontalOffset(m_Offset.X - WHEEL_SIZE);
        }

        public void MouseWheelRight()
        {
            SetHorizontalOffset(m_Offset.X + WHEEL_SIZE);
        }

        public void SetHorizontalOffset(double offset)
        {
            // The extent width is perRow tiles, no wider than the viewport unless a single tile
            // is, so this offset mostly stays 0.
            offset = Math.Max(0, Math.Min(offset, m_Extent.Width - m_Viewport.Width));
            if (offset != m_Offset.X)
            {
                m_Offset.X = offset;
                InvalidateScrolling();
            }
        }

        public void SetVerticalOffset(double offset)
        {
            // Out-of-range values are clamped, and an unchanged offset does nothing. Otherwise the
            // next measure realizes the rows now in view.
            offset = Math.Max(0, Math.Min(offset, m_Extent.Height - m_Viewport.Height));
            if (offset != m_Offset.Y)
            {
                m_Offset.Y = offset;
                InvalidateScrolling();
            }
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            UIElement element = visual as UIElement;
            if (null == element || !IsAncestorOf(visual))
            {
                return rectangle;
            }
            int childIndex = InternalChildren.IndexOf(element);
            // The visual may lie inside a container, so parents are climbed until one is a direct
            // child of this panel.
            while (childIndex < 0 && null != element)
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                childIndex = null == element ? -1 : InternalChildren.IndexOf(element);
            }
            if (childIndex >= 0)
            {
                BringIndexIntoView(ItemContainerGenerator.IndexFromGeneratorPosition(new GeneratorPosition(childIndex, 0)));
            }
            // The rectangle is returned unchanged; scrolling is done by item index alone.
            return rectangle;
        }

        private void InvalidateScrolling()
        {
            if (null != m_ScrollOwner)
            {
                m_ScrollOwner.InvalidateScrollInfo();
            }
            // Measure, not only arrange, is invalidated, because a new offset changes which
            // containers must exist.
            InvalidateMeasure();
        }

        #endregion
    }
}
