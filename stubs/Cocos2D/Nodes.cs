// Stands in for Cocos2D-XNA (scene graph: CCNode, CCNodeRGBA, CCLayer, CCLayerRGBA, CCScene, transitions).
// A real node tree with transforms, enter/exit, actions and scheduled selectors; it does no rendering.
using System;
using System.Collections.Generic;

namespace Cocos2D
{
    /// <summary>2D affine transform (x' = A*x + C*y + Tx, y' = B*x + D*y + Ty).</summary>
    internal struct CCAffine
    {
        public float A, B, C, D, Tx, Ty;

        public static readonly CCAffine Identity = new CCAffine { A = 1, D = 1 };

        public CCPoint Apply(CCPoint p)
        {
            return new CCPoint(A * p.X + C * p.Y + Tx, B * p.X + D * p.Y + Ty);
        }

        /// <summary>this applied after inner.</summary>
        public CCAffine Concat(CCAffine inner)
        {
            return new CCAffine
            {
                A = A * inner.A + C * inner.B,
                B = B * inner.A + D * inner.B,
                C = A * inner.C + C * inner.D,
                D = B * inner.C + D * inner.D,
                Tx = A * inner.Tx + C * inner.Ty + Tx,
                Ty = B * inner.Tx + D * inner.Ty + Ty
            };
        }

        public CCAffine Invert()
        {
            float det = A * D - B * C;
            if (det == 0)
            {
                return Identity;
            }
            float ia = D / det, ib = -B / det, ic = -C / det, id = A / det;
            return new CCAffine { A = ia, B = ib, C = ic, D = id, Tx = -(ia * Tx + ic * Ty), Ty = -(ib * Tx + id * Ty) };
        }
    }

    public class CCNode : ICCTargetedTouchDelegate
    {
        private CCPoint position;
        private CCPoint anchorPoint;
        internal CCSize contentSize;
        private float scaleX = 1f;
        private float scaleY = 1f;
        private float rotation;
        private bool visible = true;
        private int zOrder;
        private CCNode parent;
        private readonly CCRawList<CCNode> children = new CCRawList<CCNode>();
        private bool touchEnabled;
        private int touchPriority;
        internal bool ignoreAnchorPointForPosition;
        internal bool isRunning;
        internal bool isPaused = true;
        // As in the engine, actions and selectors are paused apart, and a pause lasts only while there is work to pause:
        // a node whose actions are all done or stopped runs the next action it is given.
        internal bool actionsPaused = true;
        internal bool isScheduled;
        internal readonly List<CCAction> actions = new List<CCAction>();
        private readonly List<CCTimer> timers = new List<CCTimer>();

        public CCNode()
        {
            Tag = -1;
        }

        public virtual bool Init()
        {
            return true;
        }

        #region Geometry

        public virtual CCSize ContentSize
        {
            get { return contentSize; }
            set { contentSize = value; }
        }

        /// <summary>The size as shown: the content size times the node's own scale.</summary>
        public virtual CCSize ContentSizeInPixels
        {
            get { return new CCSize(ContentSize.Width * ScaleX, ContentSize.Height * ScaleY); }
        }

        public virtual CCPoint Position
        {
            get { return position; }
            set { position = value; }
        }

        public float PositionX { get { return Position.X; } }
        public float PositionY { get { return Position.Y; } }

        public virtual CCPoint AnchorPoint
        {
            get { return anchorPoint; }
            set { anchorPoint = value; }
        }

        internal CCPoint AnchorPointInPoints
        {
            get { return new CCPoint(anchorPoint.X * contentSize.Width, anchorPoint.Y * contentSize.Height); }
        }

        public virtual float Scale
        {
            get { return scaleX; }
            set { scaleX = value; scaleY = value; }
        }

        public virtual float ScaleX
        {
            get { return scaleX; }
            set { scaleX = value; }
        }

        public virtual float ScaleY
        {
            get { return scaleY; }
            set { scaleY = value; }
        }

        /// <summary>Degrees, clockwise.</summary>
        public virtual float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public virtual bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public int Tag { get; set; }

        public int ZOrder { get { return zOrder; } }

        public CCNode Parent { get { return parent; } }

        public CCRawList<CCNode> Children { get { return children; } }

        public int ChildrenCount { get { return children.Count; } }

        internal CCAffine NodeToParentTransform()
        {
            CCPoint ap = AnchorPointInPoints;
            float x = position.X, y = position.Y;
            if (ignoreAnchorPointForPosition)
            {
                x += ap.X;
                y += ap.Y;
            }
            double rad = -rotation * Math.PI / 180.0;
            float c = (float)Math.Cos(rad), s = (float)Math.Sin(rad);
            var t = new CCAffine { A = c * scaleX, B = s * scaleX, C = -s * scaleY, D = c * scaleY };
            t.Tx = x - t.A * ap.X - t.C * ap.Y;
            t.Ty = y - t.B * ap.X - t.D * ap.Y;
            return t;
        }

        internal CCAffine NodeToWorldTransform()
        {
            CCAffine t = NodeToParentTransform();
            for (CCNode p = parent; p != null; p = p.parent)
            {
                t = p.NodeToParentTransform().Concat(t);
            }
            return t;
        }

        /// <summary>The node's rectangle (0,0,content size) in its parent's space.</summary>
        public CCRect BoundingBox
        {
            get
            {
                CCAffine t = NodeToParentTransform();
                CCPoint p1 = t.Apply(new CCPoint(0, 0));
                CCPoint p2 = t.Apply(new CCPoint(contentSize.Width, 0));
                CCPoint p3 = t.Apply(new CCPoint(0, contentSize.Height));
                CCPoint p4 = t.Apply(new CCPoint(contentSize.Width, contentSize.Height));
                float minX = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
                float maxX = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X));
                float minY = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
                float maxY = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y));
                return new CCRect(minX, minY, maxX - minX, maxY - minY);
            }
        }

        public CCPoint ConvertToNodeSpace(CCPoint worldPoint)
        {
            return NodeToWorldTransform().Invert().Apply(worldPoint);
        }

        public CCPoint ConvertTouchToNodeSpace(CCTouch touch)
        {
            return ConvertToNodeSpace(touch.Location);
        }

        internal bool HasVisibleParents()
        {
            for (CCNode p = parent; p != null; p = p.parent)
            {
                if (!p.Visible)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Nothing is drawn by this stand-in.</summary>
        public virtual void Visit()
        {
        }

        #endregion

        #region Children

        public void AddChild(CCNode child)
        {
            AddChild(child, child.zOrder, child.Tag);
        }

        public void AddChild(CCNode child, int zOrder)
        {
            AddChild(child, zOrder, child.Tag);
        }

        public virtual void AddChild(CCNode child, int zOrder, int tag)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }
            if (child.parent != null)
            {
                // A child that already has a parent is logged, detached from it without cleanup
                // and then added here, whereas Cocos2D-XNA asserts that the child has no parent.
                CCLog.Log("Cocos2D: child already had a parent; moved to the new one.");
                child.parent.RemoveChild(child, false);
            }
            int index = children.Count;
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].zOrder > zOrder)
                {
                    index = i;
                    break;
                }
            }
            child.zOrder = zOrder;
            child.Tag = tag;
            child.parent = this;
            children.Insert(index, child);
            if (isRunning)
            {
                child.OnEnter();
                child.OnEnterTransitionDidFinish();
            }
        }

        public void RemoveChild(CCNode child)
        {
            RemoveChild(child, true);
        }

        public virtual void RemoveChild(CCNode child, bool cleanup)
        {
            if (child == null || child.parent != this)
            {
                return;
            }
            if (child.isRunning)
            {
                child.OnExitTransitionDidStart();
                child.OnExit();
            }
            if (cleanup)
            {
                child.Cleanup();
            }
            child.parent = null;
            children.Remove(child);
        }

        public void RemoveFromParentAndCleanup(bool cleanup)
        {
            if (parent != null)
            {
                parent.RemoveChild(this, cleanup);
            }
        }

        public virtual void RemoveAllChildrenWithCleanup(bool cleanup)
        {
            foreach (CCNode child in children.ToArray())
            {
                RemoveChild(child, cleanup);
            }
        }

        public virtual void RemoveAllChildren()
        {
            RemoveAllChildrenWithCleanup(true);
        }

        /// <summary>Stops the node's actions and selectors, and those of its children.</summary>
        internal void Cleanup()
        {
            StopAllActions();
            UnscheduleAllSelectors();
            foreach (CCNode child in children.ToArray())
            {
                child.Cleanup();
            }
        }

        #endregion

        #region Enter / exit (as the engine: the running scene's tree is "running"; only running nodes tick)

        public virtual void OnEnter()
        {
            isRunning = true;
            if (touchEnabled)
            {
                RegisterWithTouchDispatcher();
            }
            foreach (CCNode child in children.ToArray())
            {
                if (child.parent == this && !child.isRunning)
                {
                    child.OnEnter();
                }
            }
            ResumeSchedulerAndActions();
        }

        public virtual void OnEnterTransitionDidFinish()
        {
            foreach (CCNode child in children.ToArray())
            {
                if (child.parent == this)
                {
                    child.OnEnterTransitionDidFinish();
                }
            }
        }

        public virtual void OnExitTransitionDidStart()
        {
            foreach (CCNode child in children.ToArray())
            {
                if (child.parent == this)
                {
                    child.OnExitTransitionDidStart();
                }
            }
        }

        public virtual void OnExit()
        {
            CCDirector.SharedDirector.TouchDispatcher.RemoveDelegate(this);
            PauseSchedulerAndActions();
            isRunning = false;
            foreach (CCNode child in children.ToArray())
            {
                if (child.parent == this && child.isRunning)
                {
                    child.OnExit();
                }
            }
        }

        #endregion

        #region Touches (targeted delegates)

        public virtual bool TouchEnabled
        {
            get { return touchEnabled; }
            set
            {
                if (touchEnabled == value)
                {
                    return;
                }
                touchEnabled = value;
                if (isRunning)
                {
                    if (value)
                    {
                        RegisterWithTouchDispatcher();
                    }
                    else
                    {
                        CCDirector.SharedDirector.TouchDispatcher.RemoveDelegate(this);
                    }
                }
            }
        }

        public virtual int TouchPriority
        {
            get { return touchPriority; }
            set
            {
                if (touchPriority == value)
                {
                    return;
                }
                touchPriority = value;
                if (touchEnabled && isRunning)
                {
                    CCDirector.SharedDirector.TouchDispatcher.RemoveDelegate(this);
                    RegisterWithTouchDispatcher();
                }
            }
        }

        /// <summary>Called on enter when TouchEnabled: registers a targeted, swallowing delegate at TouchPriority.</summary>
        public virtual void RegisterWithTouchDispatcher()
        {
            CCDirector.SharedDirector.TouchDispatcher.AddTargetedDelegate(this, TouchPriority, true);
        }

        /// <summary>Return true to claim the touch (then TouchMoved/TouchEnded follow).</summary>
        public virtual bool TouchBegan(CCTouch touch)
        {
            return false;
        }

        public virtual void TouchMoved(CCTouch touch)
        {
        }

        public virtual void TouchEnded(CCTouch touch)
        {
        }

        public virtual void TouchCancelled(CCTouch touch)
        {
        }

        #endregion

        #region Actions and scheduled selectors

        public CCAction RunAction(CCAction action)
        {
            if (actions.Count == 0)
            {
                actionsPaused = !isRunning;
            }
            action.StartWithTarget(this);
            actions.Add(action);
            CCDirector.SharedDirector.Scheduler.Add(this);
            return action;
        }

        public void StopAllActions()
        {
            foreach (CCAction action in actions.ToArray())
            {
                action.Stop();
            }
            actions.Clear();
        }

        public void StopActionByTag(int tag)
        {
            CCAction action = actions.Find(a => a.Tag == tag);
            if (action != null)
            {
                actions.Remove(action);
                action.Stop();
            }
        }

        public void PauseSchedulerAndActions()
        {
            isPaused = true;
            actionsPaused = true;
        }

        public void ResumeSchedulerAndActions()
        {
            isPaused = false;
            actionsPaused = false;
        }

        /// <summary>Calls selector with the elapsed time every interval seconds (0 = every frame).</summary>
        public void Schedule(Action<float> selector, float interval)
        {
            CCTimer timer = timers.Find(t => t.Selector == selector);
            if (timer != null)
            {
                timer.Interval = interval;
                return;
            }
            if (timers.Count == 0)
            {
                isPaused = !isRunning;
            }
            timers.Add(new CCTimer { Selector = selector, Interval = interval });
            CCDirector.SharedDirector.Scheduler.Add(this);
        }

        public void UnscheduleAllSelectors()
        {
            foreach (CCTimer timer in timers)
            {
                timer.Removed = true;
            }
            timers.Clear();
        }

        internal bool HasScheduledWork
        {
            get { return actions.Count > 0 || timers.Count > 0; }
        }

        internal void StepActions(float dt)
        {
            foreach (CCAction action in actions.ToArray())
            {
                if (!isRunning || actionsPaused)
                {
                    return;
                }
                if (!actions.Contains(action))
                {
                    continue;
                }
                action.Step(dt);
                if (action.IsDone && actions.Remove(action))
                {
                    action.Stop();
                }
            }
        }

        internal void StepTimers(float dt)
        {
            foreach (CCTimer timer in timers.ToArray())
            {
                if (timer.Removed || !isRunning || isPaused)
                {
                    continue;
                }
                timer.Elapsed += dt;
                if (timer.Elapsed >= timer.Interval)
                {
                    float elapsed = timer.Elapsed;
                    timer.Elapsed = 0;
                    timer.Selector(elapsed);
                }
            }
        }

        private class CCTimer
        {
            public Action<float> Selector;
            public float Interval;
            public float Elapsed;
            public bool Removed;
        }

        #endregion
    }

    /// <summary>Something whose opacity the fade actions change.</summary>
    internal interface ICCOpacity
    {
        byte Opacity { get; set; }
    }

    public class CCNodeRGBA : CCNode, ICCOpacity
    {
        private byte opacity = 255;
        private CCColor3B color = new CCColor3B(255, 255, 255);

        public CCNodeRGBA()
        {
        }

        public virtual byte Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }

        public virtual CCColor3B Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// This is only a flag in this stub: setting Opacity or Color stores this node's own value
        /// and changes no child, whereas Cocos2D-XNA with cascading on passes the opacity down to
        /// the children.
        /// </summary>
        public virtual bool CascadeOpacityEnabled { get; set; }
    }

    public class CCLayer : CCNode
    {
        public CCLayer()
        {
            ignoreAnchorPointForPosition = true;
            AnchorPoint = new CCPoint(0.5f, 0.5f);
            contentSize = CCDirector.SharedDirector.WinSize;
        }
    }

    public class CCLayerRGBA : CCLayer, ICCOpacity
    {
        private byte opacity = 255;

        public virtual byte Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }

        /// <summary>
        /// This is only a flag here, as on CCNodeRGBA: no child's opacity follows this layer's,
        /// unlike Cocos2D-XNA when cascading is on.
        /// </summary>
        public virtual bool CascadeOpacityEnabled { get; set; }
    }

    public class CCScene : CCNode
    {
        public CCScene()
        {
            ignoreAnchorPointForPosition = true;
            AnchorPoint = new CCPoint(0.5f, 0.5f);
            contentSize = CCDirector.SharedDirector.WinSize;
        }
    }

    /// <summary>
    /// A scene change with an effect. The director switches to InScene at once (at the next frame);
    /// the duration is kept but no effect is played.
    /// </summary>
    public class CCTransitionScene : CCScene
    {
        internal float Duration;
        internal CCScene InScene;

        public CCTransitionScene(float t, CCScene scene)
        {
            Duration = t;
            InScene = scene;
        }
    }

    public class CCTransitionFade : CCTransitionScene
    {
        public CCTransitionFade(float t, CCScene scene) : base(t, scene)
        {
        }
    }
}
