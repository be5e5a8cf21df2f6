// Stands in for Cocos2D-XNA (touches: CCTouch, ICCTargetedTouchDelegate, CCTouchDispatcher). Does no rendering.
//
// Targeted delegates are asked in order of priority (lower value first; among equal priorities the last registered first,
// as the engine inserts a handler before those of the same priority).
// A delegate whose TouchBegan returns true claims the touch and then gets its TouchMoved/TouchEnded; if it swallows,
// the delegates after it never see that touch.
// Test hook: CCDirector.SharedDirector.TouchDispatcher.DispatchTouch(CCPoint location, CCTouchPhase phase) feeds touch 0
// at a design-space point (y up); a tap is Began then Ended at the same point.
using System.Collections.Generic;

namespace Cocos2D
{
    public interface ICCTargetedTouchDelegate
    {
        bool TouchBegan(CCTouch touch);
        void TouchMoved(CCTouch touch);
        void TouchEnded(CCTouch touch);
        void TouchCancelled(CCTouch touch);
    }

    public enum CCTouchPhase
    {
        Began,
        Moved,
        Ended,
        Cancelled
    }

    public class CCTouch
    {
        internal CCTouch(CCPoint location)
        {
            Location = location;
        }

        /// <summary>Where the touch is, in design space (y up).</summary>
        public CCPoint Location { get; internal set; }
    }

    public class CCTouchDispatcher
    {
        private class Handler
        {
            public ICCTargetedTouchDelegate Delegate;
            public int Priority;
            public bool Swallows;
            public bool Removed;
            public readonly HashSet<CCTouch> Claimed = new HashSet<CCTouch>();
        }

        private readonly List<Handler> handlers = new List<Handler>();
        private readonly Dictionary<int, CCTouch> touches = new Dictionary<int, CCTouch>();

        internal CCTouchDispatcher()
        {
        }

        public void AddTargetedDelegate(ICCTargetedTouchDelegate pDelegate, int nPriority, bool bConsumesTouches)
        {
            RemoveDelegate(pDelegate);
            int index = handlers.Count;
            for (int i = 0; i < handlers.Count; i++)
            {
                if (handlers[i].Priority >= nPriority)
                {
                    index = i;
                    break;
                }
            }
            handlers.Insert(index, new Handler { Delegate = pDelegate, Priority = nPriority, Swallows = bConsumesTouches });
        }

        internal void RemoveDelegate(ICCTargetedTouchDelegate pDelegate)
        {
            int index = handlers.FindIndex(h => h.Delegate == pDelegate);
            if (index >= 0)
            {
                handlers[index].Removed = true;
                handlers.RemoveAt(index);
            }
        }

        /// <summary>Feeds touch 0 at a design-space point (y up). For tests and for running without a window.</summary>
        public void DispatchTouch(CCPoint location, CCTouchPhase phase)
        {
            DispatchTouch(0, location, phase);
        }

        internal void DispatchTouch(int id, CCPoint location, CCTouchPhase phase)
        {
            CCTouch touch;
            if (phase == CCTouchPhase.Began)
            {
                touch = new CCTouch(location);
                touches[id] = touch;
            }
            else
            {
                if (!touches.TryGetValue(id, out touch))
                {
                    return;
                }
                touch.Location = location;
                if (phase != CCTouchPhase.Moved)
                {
                    touches.Remove(id);
                }
            }

            foreach (Handler handler in handlers.ToArray())
            {
                if (handler.Removed)
                {
                    continue;
                }
                bool claimed;
                switch (phase)
                {
                    case CCTouchPhase.Began:
                        claimed = handler.Delegate.TouchBegan(touch);
                        if (claimed)
                        {
                            handler.Claimed.Add(touch);
                        }
                        break;
                    case CCTouchPhase.Moved:
                        claimed = handler.Claimed.Contains(touch);
                        if (claimed)
                        {
                            handler.Delegate.TouchMoved(touch);
                        }
                        break;
                    case CCTouchPhase.Ended:
                        claimed = handler.Claimed.Remove(touch);
                        if (claimed)
                        {
                            handler.Delegate.TouchEnded(touch);
                        }
                        break;
                    default:
                        claimed = handler.Claimed.Remove(touch);
                        if (claimed)
                        {
                            handler.Delegate.TouchCancelled(touch);
                        }
                        break;
                }
                if (claimed && handler.Swallows)
                {
                    break;
                }
            }
        }
    }
}
