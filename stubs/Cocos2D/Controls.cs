// Stands in for Cocos2D-XNA (controls and lists: CCControl, CCControlButton, CCControlSwitch, CCScrollView, CCTableView).
// Does no rendering; touches, layout and the data-source / delegate calls are real.
using System;
using System.Collections.Generic;

namespace Cocos2D
{
    #region Controls

    public class CCControl : CCLayerRGBA
    {
        private readonly List<KeyValuePair<CCControlEvent, Action<object, CCControlEvent>>> targets =
            new List<KeyValuePair<CCControlEvent, Action<object, CCControlEvent>>>();

        public CCControl()
        {
            ignoreAnchorPointForPosition = false;
            AnchorPoint = new CCPoint(0.5f, 0.5f);
            contentSize = new CCSize();
            Enabled = true;
            TouchEnabled = true;
        }

        public virtual bool Enabled { get; set; }

        /// <summary>Whether the touch is within the control's bounding box.</summary>
        public virtual bool IsTouchInside(CCTouch touch)
        {
            CCPoint location = Parent != null ? Parent.ConvertTouchToNodeSpace(touch) : touch.Location;
            return BoundingBox.ContainsPoint(location);
        }

        public virtual void AddTargetWithActionForControlEvents(object target, Action<object, CCControlEvent> action, CCControlEvent controlEvents)
        {
            targets.Add(new KeyValuePair<CCControlEvent, Action<object, CCControlEvent>>(controlEvents, action));
        }

        internal void SendActionsForControlEvents(CCControlEvent controlEvents)
        {
            foreach (var target in targets.ToArray())
            {
                if ((target.Key & controlEvents) != 0)
                {
                    target.Value(this, controlEvents);
                }
            }
        }

        /// <summary>Whether a touch may start on the control now: enabled and shown (with its parents).</summary>
        internal bool CanTouch(CCTouch touch)
        {
            return Enabled && Visible && HasVisibleParents() && IsTouchInside(touch);
        }
    }

    public delegate void CCButtonTapDelegate(object sender);

    public class CCControlButton : CCControl
    {
        private CCNode titleLabel;
        private bool pushed;

        /// <summary>Fired when a touch that began on the button ends on it.</summary>
        public event CCButtonTapDelegate OnButtonTap;

        public CCControlButton()
        {
            ZoomOnTouchDown = true;
        }

        public CCControlButton(CCNode label, CCScale9Sprite backgroundSprite) : this()
        {
            BackgroundSprite = backgroundSprite;
            if (backgroundSprite != null)
            {
                AddChild(backgroundSprite, 0);
            }
            titleLabel = label;
            if (label != null)
            {
                AddChild(label, 1);
            }
            NeedsLayout();
        }

        protected CCScale9Sprite BackgroundSprite { get; private set; }

        public bool ZoomOnTouchDown { get; set; }

        public CCNode TitleLabel
        {
            get { return titleLabel; }
            set
            {
                if (titleLabel != null)
                {
                    RemoveChild(titleLabel, true);
                }
                titleLabel = value;
                if (value != null)
                {
                    AddChild(value, 1);
                }
                NeedsLayout();
            }
        }

        public virtual void SetTitleForState(string title, CCControlState state)
        {
            var label = titleLabel as CCLabelBMFont;
            // Titles for states other than Normal are dropped here, whereas the engine keeps a
            // title per state and shows the one for the button's current state.
            if (state == CCControlState.Normal && label != null)
            {
                label.Text = title;
                NeedsLayout();
            }
        }

        public virtual void SetTitleColorForState(CCColor3B color, CCControlState state)
        {
            var label = titleLabel as CCNodeRGBA;
            // As with titles, only the Normal color is applied, whereas the engine keeps one per
            // state.
            if (state == CCControlState.Normal && label != null)
            {
                label.Color = color;
            }
        }

        /// <summary>Sizes the button to hold its label (with margins) and its background, both centred.</summary>
        protected virtual void NeedsLayout()
        {
            CCSize labelSize = titleLabel != null ? titleLabel.ContentSizeInPixels : new CCSize();
            CCSize bgSize = BackgroundSprite != null ? BackgroundSprite.ContentSize : new CCSize();
            var size = new CCSize(Math.Max(labelSize.Width + 24, bgSize.Width), Math.Max(labelSize.Height + 12, bgSize.Height));
            ContentSize = size;
            if (BackgroundSprite != null)
            {
                BackgroundSprite.ContentSize = size;
                BackgroundSprite.Position = size.Center;
            }
            if (titleLabel != null)
            {
                titleLabel.AnchorPoint = new CCPoint(0.5f, 0.5f);
                titleLabel.Position = size.Center;
            }
        }

        private void SetHighlighted(bool highlighted)
        {
            if (ZoomOnTouchDown)
            {
                // Sets the scale at once, whereas the engine's button zooms to 1.1 and back
                // through a short scale action.
                Scale = highlighted ? 1.1f : 1.0f;
            }
        }

        public override bool TouchBegan(CCTouch touch)
        {
            if (!CanTouch(touch))
            {
                return false;
            }
            pushed = true;
            SetHighlighted(true);
            return true;
        }

        public override void TouchMoved(CCTouch touch)
        {
            if (pushed)
            {
                SetHighlighted(IsTouchInside(touch));
            }
        }

        /// <summary>
        /// Only OnButtonTap fires here, whereas the engine's button also sends its control events
        /// (touch down, drag inside or outside, touch up inside or outside) to the targets added
        /// through AddTargetWithActionForControlEvents, which this button never calls.
        /// </summary>
        public override void TouchEnded(CCTouch touch)
        {
            pushed = false;
            SetHighlighted(false);
            if (IsTouchInside(touch) && OnButtonTap != null)
            {
                OnButtonTap(this);
            }
        }

        public override void TouchCancelled(CCTouch touch)
        {
            pushed = false;
            SetHighlighted(false);
        }
    }

    public class CCControlSwitch : CCControl
    {
        private bool on = true;
        private readonly CCSprite onSprite;
        private readonly CCSprite offSprite;

        public CCControlSwitch(CCSprite maskSprite, CCSprite onSprite, CCSprite offSprite, CCSprite thumbSprite)
        {
            this.onSprite = onSprite;
            this.offSprite = offSprite;
            // The mask only gives the size here, whereas in the engine it clips the on, off and
            // thumb sprites into the switch's shape.
            ContentSize = maskSprite != null ? maskSprite.ContentSize : new CCSize();
            foreach (CCSprite sprite in new[] { onSprite, offSprite, thumbSprite })
            {
                if (sprite != null)
                {
                    sprite.Position = ContentSize.Center;
                    AddChild(sprite);
                }
            }
            UpdateSprites();
        }

        public bool IsOn()
        {
            return on;
        }

        /// <summary>Sets the state and fires ValueChanged.</summary>
        public void SetOn(bool isOn)
        {
            on = isOn;
            UpdateSprites();
            SendActionsForControlEvents(CCControlEvent.ValueChanged);
        }

        private void UpdateSprites()
        {
            if (onSprite != null)
            {
                onSprite.Visible = on;
            }
            if (offSprite != null)
            {
                offSprite.Visible = !on;
            }
        }

        public override bool TouchBegan(CCTouch touch)
        {
            return CanTouch(touch);
        }

        public override void TouchEnded(CCTouch touch)
        {
            // A tap inside always flips the state, whereas the engine's switch can also be
            // dragged, sliding its thumb and settling on the side it is released on.
            if (IsTouchInside(touch))
            {
                SetOn(!on);
            }
        }
    }

    #endregion

    #region Scroll and table views

    public interface ICCScrollViewDelegate
    {
        void ScrollViewDidScroll(CCScrollView view);
        void ScrollViewDidZoom(CCScrollView view);
    }

    public interface ICCTableViewDelegate : ICCScrollViewDelegate
    {
        void TableCellTouched(CCTableView table, CCTableViewCell cell);
        void TableCellHighlight(CCTableView table, CCTableViewCell cell);
        void TableCellUnhighlight(CCTableView table, CCTableViewCell cell);
        void TableCellWillRecycle(CCTableView table, CCTableViewCell cell);
    }

    public interface ICCTableViewDataSource
    {
        CCSize TableCellSizeForIndex(CCTableView table, int idx);
        CCTableViewCell TableCellAtIndex(CCTableView table, int idx);
        int NumberOfCellsInTableView(CCTableView table);
    }

    /// <summary>
    /// A view of viewSize (its bounding box) over a container that holds the children and is moved by the content offset.
    /// ContentSize is the container's size. A touch that begins in the view and moves more than a few points drags the content.
    /// </summary>
    public class CCScrollView : CCLayer
    {
        private const float DragThreshold = 7f;

        private readonly CCLayer container;
        internal CCSize ViewSize;
        internal ICCScrollViewDelegate ScrollDelegate;
        private CCTouch trackedTouch;
        private CCPoint touchStart;
        private CCPoint touchLast;
        internal bool IsDragging;

        public CCScrollView(CCSize size)
        {
            ViewSize = size;
            contentSize = size;
            Direction = CCScrollViewDirection.Both;
            Bounceable = true;
            ClippingToBounds = true;
            MinScale = 1f;
            MaxScale = 1f;
            container = new CCLayer();
            container.ignoreAnchorPointForPosition = false;
            container.AnchorPoint = CCPoint.Zero;
            container.Position = CCPoint.Zero;
            container.contentSize = size;
            base.AddChild(container, 0, container.Tag);
            TouchEnabled = true;
        }

        public CCNode Container
        {
            get { return container; }
        }

        public override CCSize ContentSize
        {
            get { return container != null ? container.ContentSize : contentSize; }
            set
            {
                if (container != null)
                {
                    container.ContentSize = value;
                }
            }
        }

        public CCScrollViewDirection Direction { get; set; }

        public bool ClippingToBounds { get; set; }

        /// <summary>
        /// Read nowhere here: drags are clamped to the content and stop when the touch ends,
        /// whereas the engine's view can be pulled past its edges, bounces back and keeps gliding
        /// with deceleration after release.
        /// </summary>
        public bool Bounceable { get; set; }

        public float MinScale { get; set; }

        public float MaxScale { get; set; }

        public float ZoomScale
        {
            get { return container.Scale; }
            set
            {
                // Not clamped to MinScale and MaxScale here, unlike the engine's ZoomScale setter.
                container.Scale = value;
                if (ScrollDelegate != null)
                {
                    ScrollDelegate.ScrollViewDidZoom(this);
                }
            }
        }

        /// <summary>Registers a targeted delegate that doesn't swallow touches.</summary>
        public override void RegisterWithTouchDispatcher()
        {
            CCDirector.SharedDirector.TouchDispatcher.AddTargetedDelegate(this, TouchPriority, false);
        }

        public override void AddChild(CCNode child, int zOrder, int tag)
        {
            if (container != null && child != container)
            {
                container.AddChild(child, zOrder, tag);
            }
            else
            {
                base.AddChild(child, zOrder, tag);
            }
        }

        public override void RemoveAllChildrenWithCleanup(bool cleanup)
        {
            container.RemoveAllChildrenWithCleanup(cleanup);
        }

        public void SetContentOffset(CCPoint offset)
        {
            SetContentOffset(offset, false);
        }

        /// <summary>Moves the container to the offset (animated or not, the move is done at once).</summary>
        public void SetContentOffset(CCPoint offset, bool animated)
        {
            container.Position = offset;
            OnScrolled();
            if (ScrollDelegate != null)
            {
                ScrollDelegate.ScrollViewDidScroll(this);
            }
        }

        public CCPoint GetContentOffset()
        {
            return container.Position;
        }

        internal virtual void OnScrolled()
        {
        }

        /// <summary>Keeps the offset within the content; content smaller than the view sticks to the view's top.</summary>
        internal CCPoint ClampOffset(CCPoint offset)
        {
            float scale = container.Scale;
            float minX = Math.Min(0, ViewSize.Width - container.ContentSize.Width * scale);
            float minY = ViewSize.Height - container.ContentSize.Height * scale;
            float x = Math.Max(minX, Math.Min(0, offset.X));
            float y = minY > 0 ? minY : Math.Max(minY, Math.Min(0, offset.Y));
            return new CCPoint(x, y);
        }

        public override bool TouchBegan(CCTouch touch)
        {
            // Only one touch is followed here, whereas the engine's view also zooms with a
            // two-finger pinch between MinScale and MaxScale.
            if (!Visible || !HasVisibleParents() || trackedTouch != null)
            {
                return false;
            }
            CCPoint p = ConvertTouchToNodeSpace(touch);
            if (!new CCRect(0, 0, ViewSize.Width, ViewSize.Height).ContainsPoint(p))
            {
                return false;
            }
            trackedTouch = touch;
            touchStart = p;
            touchLast = p;
            IsDragging = false;
            return true;
        }

        public override void TouchMoved(CCTouch touch)
        {
            if (touch != trackedTouch)
            {
                return;
            }
            CCPoint p = ConvertTouchToNodeSpace(touch);
            if (!IsDragging)
            {
                float dx = p.X - touchStart.X, dy = p.Y - touchStart.Y;
                IsDragging = dx * dx + dy * dy > DragThreshold * DragThreshold;
            }
            if (IsDragging)
            {
                float dx = Direction == CCScrollViewDirection.Vertical ? 0 : p.X - touchLast.X;
                // dy is kept even for a Horizontal direction here, whereas the engine moves a
                // horizontal view only along x.
                float dy = p.Y - touchLast.Y;
                CCPoint offset = GetContentOffset();
                SetContentOffset(ClampOffset(new CCPoint(offset.X + dx, offset.Y + dy)));
            }
            touchLast = p;
        }

        public override void TouchEnded(CCTouch touch)
        {
            if (touch == trackedTouch)
            {
                trackedTouch = null;
            }
        }

        public override void TouchCancelled(CCTouch touch)
        {
            if (touch == trackedTouch)
            {
                trackedTouch = null;
            }
        }

        public override void OnExit()
        {
            trackedTouch = null;
            base.OnExit();
        }
    }

    public class CCTableViewCell : CCNode
    {
        internal int Idx = -1;
        internal CCSize CellSize;
    }

    /// <summary>
    /// A vertical list: when made, on ReloadData (or when it enters, if it had nothing to show) it asks its data source for the
    /// number of cells and their sizes, and for the cells that are in view; cells leaving the view are recycled (DequeueCell).
    /// </summary>
    public class CCTableView : CCScrollView
    {
        private readonly ICCTableViewDataSource dataSource;
        private ICCTableViewDelegate tableDelegate;
        private CCTableViewVerticalFillOrder fillOrder = CCTableViewVerticalFillOrder.FillBottomUp;
        private readonly List<CCTableViewCell> cellsUsed = new List<CCTableViewCell>();
        private readonly List<CCTableViewCell> cellsFree = new List<CCTableViewCell>();
        private float[] cellY = new float[0];
        private CCSize[] cellSizes = new CCSize[0];
        private bool loaded;
        private CCTableViewCell touchedCell;

        public CCTableView(ICCTableViewDataSource dataSource, CCSize size) : base(size)
        {
            this.dataSource = dataSource;
            Direction = CCScrollViewDirection.Vertical;
            // as the engine, the cells in view are there once the list is made (callers select one right away)
            ReloadData();
        }

        public ICCTableViewDelegate Delegate
        {
            get { return tableDelegate; }
            set
            {
                tableDelegate = value;
                ScrollDelegate = value;
            }
        }

        public CCTableViewVerticalFillOrder VerticalFillOrder
        {
            get { return fillOrder; }
            set
            {
                if (fillOrder != value)
                {
                    fillOrder = value;
                    if (loaded)
                    {
                        ReloadData();
                    }
                }
            }
        }

        public void ReloadData()
        {
            foreach (CCTableViewCell cell in cellsUsed.ToArray())
            {
                RecycleCell(cell);
            }

            int count = dataSource != null ? Math.Max(0, dataSource.NumberOfCellsInTableView(this)) : 0;
            cellSizes = new CCSize[count];
            cellY = new float[count];
            float total = 0;
            for (int i = 0; i < count; i++)
            {
                cellSizes[i] = dataSource.TableCellSizeForIndex(this, i);
                total += cellSizes[i].Height;
            }
            float y = 0;
            for (int i = 0; i < count; i++)
            {
                cellY[i] = fillOrder == CCTableViewVerticalFillOrder.FillTopDown ? total - y - cellSizes[i].Height : y;
                y += cellSizes[i].Height;
            }
            Container.ContentSize = new CCSize(ViewSize.Width, total);

            // every reload starts again at the first cell (callers that keep their place save and restore the offset)
            loaded = true;
            SetContentOffset(ClampOffset(new CCPoint(0, ViewSize.Height - total)));
        }

        public CCTableViewCell DequeueCell()
        {
            if (cellsFree.Count == 0)
            {
                return null;
            }
            CCTableViewCell cell = cellsFree[0];
            cellsFree.RemoveAt(0);
            return cell;
        }

        /// <summary>The cell shown at idx, or null when it is not in view.</summary>
        public CCTableViewCell CellAtIndex(int idx)
        {
            return cellsUsed.Find(c => c.Idx == idx);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (!loaded || cellY.Length == 0)
            {
                ReloadData();
            }
        }

        private void RecycleCell(CCTableViewCell cell)
        {
            if (tableDelegate != null)
            {
                tableDelegate.TableCellWillRecycle(this, cell);
            }
            cellsUsed.Remove(cell);
            cell.Idx = -1;
            if (cell.Parent == Container)
            {
                Container.RemoveChild(cell, true);
            }
            cellsFree.Add(cell);
        }

        /// <summary>Shows the cells within the view and recycles the others.</summary>
        internal override void OnScrolled()
        {
            if (!loaded)
            {
                return;
            }
            float scale = Container.Scale == 0 ? 1 : Container.Scale;
            float bottom = -GetContentOffset().Y / scale;
            float top = bottom + ViewSize.Height / scale;

            foreach (CCTableViewCell cell in cellsUsed.ToArray())
            {
                if (cell.Idx < 0 || cell.Idx >= cellY.Length || !InView(cell.Idx, bottom, top))
                {
                    RecycleCell(cell);
                }
            }
            for (int i = 0; i < cellY.Length; i++)
            {
                if (!InView(i, bottom, top) || CellAtIndex(i) != null)
                {
                    continue;
                }
                CCTableViewCell cell = dataSource.TableCellAtIndex(this, i);
                if (cell == null)
                {
                    continue;
                }
                cellsFree.Remove(cell);
                cell.Idx = i;
                cell.CellSize = cellSizes[i];
                cell.Position = new CCPoint(0, cellY[i]);
                if (cell.Parent != Container)
                {
                    if (cell.Parent != null)
                    {
                        cell.RemoveFromParentAndCleanup(false);
                    }
                    Container.AddChild(cell);
                }
                cellsUsed.Add(cell);
            }
        }

        private bool InView(int idx, float bottom, float top)
        {
            return cellY[idx] < top && cellY[idx] + cellSizes[idx].Height > bottom;
        }

        private CCTableViewCell CellAtTouch(CCTouch touch)
        {
            CCPoint p = Container.ConvertTouchToNodeSpace(touch);
            return cellsUsed.Find(c => new CCRect(c.Position.X, c.Position.Y, Math.Max(c.CellSize.Width, ViewSize.Width), c.CellSize.Height).ContainsPoint(p));
        }

        public override bool TouchBegan(CCTouch touch)
        {
            if (!base.TouchBegan(touch))
            {
                return false;
            }
            touchedCell = CellAtTouch(touch);
            if (touchedCell != null && tableDelegate != null)
            {
                tableDelegate.TableCellHighlight(this, touchedCell);
            }
            return true;
        }

        public override void TouchMoved(CCTouch touch)
        {
            base.TouchMoved(touch);
            if (IsDragging && touchedCell != null)
            {
                if (tableDelegate != null)
                {
                    tableDelegate.TableCellUnhighlight(this, touchedCell);
                }
                touchedCell = null;
            }
        }

        public override void TouchEnded(CCTouch touch)
        {
            CCTableViewCell cell = touchedCell;
            touchedCell = null;
            if (cell != null && !IsDragging && tableDelegate != null)
            {
                tableDelegate.TableCellUnhighlight(this, cell);
                if (cell.Idx >= 0 && CellAtTouch(touch) == cell)
                {
                    tableDelegate.TableCellTouched(this, cell);
                }
            }
            base.TouchEnded(touch);
        }

        public override void TouchCancelled(CCTouch touch)
        {
            if (touchedCell != null && tableDelegate != null)
            {
                tableDelegate.TableCellUnhighlight(this, touchedCell);
            }
            touchedCell = null;
            base.TouchCancelled(touch);
        }
    }

    #endregion
}
