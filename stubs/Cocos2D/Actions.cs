// Stands in for Cocos2D-XNA (actions and the scheduler that runs them). Does no rendering:
// actions change the node's properties (position, scale, rotation, opacity, visibility, ...) over the frames' elapsed time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cocos2D
{
    /// <summary>Runs, once a frame, the actions and selectors of the nodes that are running and not paused.</summary>
    internal sealed class CCScheduler
    {
        private readonly List<CCNode> targets = new List<CCNode>();

        public void Add(CCNode node)
        {
            if (!node.isScheduled)
            {
                node.isScheduled = true;
                targets.Add(node);
            }
        }

        public void Update(float dt)
        {
            CCNode[] snapshot = targets.ToArray();
            foreach (CCNode node in snapshot)
            {
                if (node.isRunning && !node.actionsPaused)
                {
                    node.StepActions(dt);
                }
            }
            foreach (CCNode node in snapshot)
            {
                if (node.isRunning && !node.isPaused)
                {
                    node.StepTimers(dt);
                }
            }
            targets.RemoveAll(node =>
            {
                if (node.HasScheduledWork)
                {
                    return false;
                }
                node.isScheduled = false;
                return true;
            });
        }
    }

    public class CCAction
    {
        internal CCNode Target;

        protected CCAction()
        {
            Tag = -1;
        }

        public int Tag { get; set; }

        internal virtual void StartWithTarget(CCNode target)
        {
            Target = target;
        }

        internal virtual void Stop()
        {
            Target = null;
        }

        internal virtual void Step(float dt)
        {
        }

        internal virtual bool IsDone
        {
            get { return true; }
        }

        /// <summary>A fresh, not started copy.</summary>
        public virtual CCAction Copy()
        {
            var copy = (CCAction)MemberwiseClone();
            copy.Target = null;
            return copy;
        }
    }

    public abstract class CCFiniteTimeAction : CCAction
    {
        internal float Duration;
        internal bool done;

        internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            done = false;
        }

        /// <summary>Runs dt more seconds; returns the time left over once the action is done, or -1 while it goes on.</summary>
        internal abstract float Advance(float dt);

        internal override void Step(float dt)
        {
            if (!done)
            {
                Advance(dt);
            }
        }

        internal override bool IsDone
        {
            get { return done; }
        }

        public override CCAction Copy()
        {
            var copy = (CCFiniteTimeAction)base.Copy();
            copy.done = false;
            return copy;
        }
    }

    public class CCActionInterval : CCFiniteTimeAction
    {
        internal float elapsed;

        protected CCActionInterval(float duration)
        {
            Duration = Math.Max(0, duration);
        }

        internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            elapsed = 0;
        }

        internal override float Advance(float dt)
        {
            if (done)
            {
                return dt;
            }
            float need = Duration - elapsed;
            if (dt >= need)
            {
                elapsed = Duration;
                done = true;
                Update(1f);
                return dt - need;
            }
            elapsed += dt;
            Update(elapsed / Duration);
            return -1;
        }

        /// <summary>Applies the action at progress t (0..1).</summary>
        internal virtual void Update(float t)
        {
        }

        public override CCAction Copy()
        {
            var copy = (CCActionInterval)base.Copy();
            copy.elapsed = 0;
            return copy;
        }
    }

    public class CCActionInstant : CCFiniteTimeAction
    {
        internal override float Advance(float dt)
        {
            if (!done)
            {
                done = true;
                Execute();
            }
            return dt;
        }

        internal virtual void Execute()
        {
        }
    }

    #region Composite actions

    public class CCSequence : CCActionInterval
    {
        private readonly CCFiniteTimeAction[] actions;
        private int current;
        private bool currentStarted;
        private float sequenceTime;

        public CCSequence(CCFiniteTimeAction action1, CCFiniteTimeAction action2) : this(new[] { action1, action2 })
        {
        }

        public CCSequence(params CCFiniteTimeAction[] actions) : base(actions.Where(a => a != null).Sum(a => a.Duration))
        {
            this.actions = actions.Where(a => a != null).ToArray();
        }

        internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            current = 0;
            currentStarted = false;
            sequenceTime = 0;
        }

        internal override float Advance(float dt)
        {
            if (done)
            {
                return dt;
            }
            float left = RunActions(dt);
            if (left >= 0)
            {
                done = true;
            }
            return left;
        }

        internal override void Update(float t)
        {
            float target = t * Duration;
            float delta = t >= 1f ? float.PositiveInfinity : target - sequenceTime;
            if (delta >= 0)
            {
                sequenceTime = target;
                RunActions(delta);
            }
        }

        private float RunActions(float left)
        {
            // An action that stops the sequence (its node removed by one of its own actions) lets it finish this update
            CCNode target = Target;
            while (current < actions.Length)
            {
                CCFiniteTimeAction action = actions[current];
                if (!currentStarted)
                {
                    action.StartWithTarget(target);
                    currentStarted = true;
                }
                float rest = action.Advance(left);
                if (rest < 0)
                {
                    return -1;
                }
                current++;
                currentStarted = false;
                left = rest;
            }
            return left;
        }

        internal override void Stop()
        {
            if (current < actions.Length && currentStarted)
            {
                actions[current].Stop();
            }
            base.Stop();
        }

        public override CCAction Copy()
        {
            return new CCSequence(actions.Select(a => (CCFiniteTimeAction)a.Copy()).ToArray()) { Tag = Tag };
        }
    }

    public class CCParallel : CCActionInterval
    {
        private readonly CCFiniteTimeAction[] actions;
        private bool[] finished;
        private float parallelTime;

        public CCParallel(params CCFiniteTimeAction[] actions) : base(actions.Where(a => a != null).Select(a => a.Duration).DefaultIfEmpty(0).Max())
        {
            this.actions = actions.Where(a => a != null).ToArray();
        }

        internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            finished = new bool[actions.Length];
            parallelTime = 0;
            foreach (CCFiniteTimeAction action in actions)
            {
                action.StartWithTarget(target);
            }
        }

        internal override float Advance(float dt)
        {
            if (done)
            {
                return dt;
            }
            float left = RunActions(dt);
            if (left >= 0)
            {
                done = true;
            }
            return left;
        }

        internal override void Update(float t)
        {
            float target = t * Duration;
            float delta = t >= 1f ? float.PositiveInfinity : target - parallelTime;
            if (delta >= 0)
            {
                parallelTime = target;
                RunActions(delta);
            }
        }

        private float RunActions(float dt)
        {
            bool all = true;
            float left = dt;
            for (int i = 0; i < actions.Length; i++)
            {
                if (finished[i])
                {
                    continue;
                }
                float rest = actions[i].Advance(dt);
                if (Target == null)
                {
                    return -1;
                }
                if (rest < 0)
                {
                    all = false;
                }
                else
                {
                    finished[i] = true;
                    left = Math.Min(left, rest);
                }
            }
            return all ? left : -1;
        }

        internal override void Stop()
        {
            for (int i = 0; i < actions.Length; i++)
            {
                if (finished != null && !finished[i])
                {
                    actions[i].Stop();
                }
            }
            base.Stop();
        }

        public override CCAction Copy()
        {
            return new CCParallel(actions.Select(a => (CCFiniteTimeAction)a.Copy()).ToArray()) { Tag = Tag };
        }
    }

    public class CCRepeatForever : CCActionInterval
    {
        private readonly CCActionInterval inner;

        public CCRepeatForever(CCActionInterval action) : base(action.Duration)
        {
            inner = action;
        }

        internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            inner.StartWithTarget(target);
        }

        internal override float Advance(float dt)
        {
            for (int guard = 0; guard < 10000; guard++)
            {
                float rest = inner.Advance(dt);
                if (Target == null || rest < 0)
                {
                    return -1;
                }
                inner.StartWithTarget(Target);
                if (rest >= dt)
                {
                    // The inner action took no time: run it once a frame.
                    return -1;
                }
                dt = rest;
            }
            return -1;
        }

        internal override void Stop()
        {
            inner.Stop();
            base.Stop();
        }

        public override CCAction Copy()
        {
            return new CCRepeatForever((CCActionInterval)inner.Copy()) { Tag = Tag };
        }
    }

    public class CCEaseExponentialOut : CCActionInterval
    {
        private readonly CCActionInterval inner;

        public CCEaseExponentialOut(CCActionInterval action) : base(action.Duration)
        {
            inner = action;
        }

        internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            inner.StartWithTarget(target);
        }

        internal override void Update(float t)
        {
            inner.Update(t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t));
        }

        internal override void Stop()
        {
            inner.Stop();
            base.Stop();
        }

        public override CCAction Copy()
        {
            return new CCEaseExponentialOut((CCActionInterval)inner.Copy()) { Tag = Tag };
        }
    }

    #endregion

    #region Interval actions

    public class CCDelayTime : CCActionInterval
    {
        public CCDelayTime(float d) : base(d)
        {
        }
    }

    public class CCMoveBy : CCActionInterval
    {
        protected CCPoint startPosition;
        protected CCPoint delta;

        public CCMoveBy(float duration, CCPoint position) : base(duration)
        {
            delta = position;
        }

        internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            startPosition = target.Position;
        }

        internal override void Update(float t)
        {
            if (Target != null)
            {
                Target.Position = new CCPoint(startPosition.X + delta.X * t, startPosition.Y + delta.Y * t);
            }
        }
    }

    public class CCMoveTo : CCMoveBy
    {
        private readonly CCPoint endPosition;

        public CCMoveTo(float duration, CCPoint position) : base(duration, position)
        {
            endPosition = position;
        }

        internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            delta = new CCPoint(endPosition.X - startPosition.X, endPosition.Y - startPosition.Y);
        }
    }

    public class CCScaleTo : CCActionInterval
    {
        private readonly float scale;
        protected float startX, startY, endX, endY;

        public CCScaleTo(float duration, float s) : base(duration)
        {
            scale = s;
        }

        internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            startX = target.ScaleX;
            startY = target.ScaleY;
            endX = scale;
            endY = scale;
        }

        internal override void Update(float t)
        {
            if (Target != null)
            {
                Target.ScaleX = startX + (endX - startX) * t;
                Target.ScaleY = startY + (endY - startY) * t;
            }
        }
    }

    public class CCScaleBy : CCScaleTo
    {
        private readonly float factor;

        public CCScaleBy(float duration, float s) : base(duration, s)
        {
            factor = s;
        }

        internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            endX = startX * factor;
            endY = startY * factor;
        }
    }

    public class CCRotateBy : CCActionInterval
    {
        private readonly float angle;
        private float start;

        public CCRotateBy(float duration, float fDeltaAngle) : base(duration)
        {
            angle = fDeltaAngle;
        }

        internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            start = target.Rotation;
        }

        internal override void Update(float t)
        {
            if (Target != null)
            {
                Target.Rotation = start + angle * t;
            }
        }
    }

    public class CCRotateTo : CCActionInterval
    {
        private readonly float angle;
        private float start;
        private float diff;

        public CCRotateTo(float duration, float fDeltaAngle) : base(duration)
        {
            angle = fDeltaAngle;
        }

        internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            start = target.Rotation % 360f;
            diff = (angle - start) % 360f;
            if (diff > 180f)
            {
                diff -= 360f;
            }
            if (diff < -180f)
            {
                diff += 360f;
            }
        }

        internal override void Update(float t)
        {
            if (Target != null)
            {
                Target.Rotation = start + diff * t;
            }
        }
    }

    public class CCFadeIn : CCActionInterval
    {
        public CCFadeIn(float d) : base(d)
        {
        }

        internal override void Update(float t)
        {
            var rgba = Target as ICCOpacity;
            if (rgba != null)
            {
                rgba.Opacity = (byte)(255 * t);
            }
        }
    }

    public class CCFadeOut : CCActionInterval
    {
        public CCFadeOut(float d) : base(d)
        {
        }

        internal override void Update(float t)
        {
            var rgba = Target as ICCOpacity;
            if (rgba != null)
            {
                rgba.Opacity = (byte)(255 * (1 - t));
            }
        }
    }

    public class CCFadeTo : CCActionInterval
    {
        private readonly byte toOpacity;
        private byte fromOpacity;

        public CCFadeTo(float duration, byte opacity) : base(duration)
        {
            toOpacity = opacity;
        }

        internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            var rgba = target as ICCOpacity;
            fromOpacity = rgba != null ? rgba.Opacity : (byte)255;
        }

        internal override void Update(float t)
        {
            var rgba = Target as ICCOpacity;
            if (rgba != null)
            {
                rgba.Opacity = (byte)(fromOpacity + (toOpacity - fromOpacity) * t);
            }
        }
    }

    public class CCProgressFromTo : CCActionInterval
    {
        private readonly float from;
        private readonly float to;

        public CCProgressFromTo(float duration, float fFromPercentage, float fToPercentage) : base(duration)
        {
            from = fFromPercentage;
            to = fToPercentage;
        }

        internal override void Update(float t)
        {
            var timer = Target as CCProgressTimer;
            if (timer != null)
            {
                timer.Percentage = from + (to - from) * t;
            }
        }
    }

    public class CCAnimate : CCActionInterval
    {
        private readonly CCAnimation animation;

        public CCAnimate(CCAnimation pAnimation) : base(pAnimation.Frames.Count * pAnimation.DelayPerUnit)
        {
            animation = pAnimation;
        }

        /// <summary>
        /// Gives each frame an equal share of the time and plays the frames once, whereas the
        /// engine's CCAnimate weights frames by their delay units and repeats for the animation's
        /// loop count.
        /// </summary>
        internal override void Update(float t)
        {
            var sprite = Target as CCSprite;
            int count = animation.Frames.Count;
            if (sprite != null && count > 0)
            {
                int index = Math.Min(count - 1, (int)(t * count));
                sprite.SetDisplayFrame(animation.Frames[index]);
            }
        }
    }

    #endregion

    #region Instant actions

    public class CCCallFunc : CCActionInstant
    {
        private readonly Action selector;

        public CCCallFunc(Action selector)
        {
            this.selector = selector;
        }

        internal override void Execute()
        {
            if (selector != null)
            {
                selector();
            }
        }
    }

    public class CCHide : CCActionInstant
    {
        internal override void Execute()
        {
            Target.Visible = false;
        }
    }

    public class CCShow : CCActionInstant
    {
        internal override void Execute()
        {
            Target.Visible = true;
        }
    }

    public class CCRemoveSelf : CCActionInstant
    {
        private readonly bool cleanup;

        public CCRemoveSelf(bool isNeedCleanUp)
        {
            cleanup = isNeedCleanUp;
        }

        internal override void Execute()
        {
            Target.RemoveFromParentAndCleanup(cleanup);
        }
    }

    #endregion
}
