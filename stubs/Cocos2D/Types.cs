// Stands in for Cocos2D-XNA (value types, enums, CCRawList, CCLog). Does no rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cocos2D
{
    public struct CCPoint
    {
        public float X;
        public float Y;

        public static readonly CCPoint Zero = new CCPoint(0, 0);

        public CCPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Only scaling by a float is defined in this stub; Cocos2D-XNA's CCPoint also has
        /// addition, subtraction and equality operators.
        /// </summary>
        public static CCPoint operator *(CCPoint p, float value)
        {
            return new CCPoint(p.X * value, p.Y * value);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }

    public struct CCSize
    {
        public float Width;
        public float Height;

        public CCSize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public CCPoint Center
        {
            get { return new CCPoint(Width / 2, Height / 2); }
        }

        public override string ToString()
        {
            return Width + " x " + Height;
        }
    }

    public struct CCRect
    {
        public CCPoint Origin;
        public CCSize Size;

        public CCRect(float x, float y, float width, float height)
        {
            Origin = new CCPoint(x, y);
            Size = new CCSize(width, height);
        }

        public float MinX { get { return Origin.X; } }
        public float MaxX { get { return Origin.X + Size.Width; } }
        public float MidX { get { return Origin.X + Size.Width / 2; } }
        public float MinY { get { return Origin.Y; } }
        public float MaxY { get { return Origin.Y + Size.Height; } }
        public CCPoint LowerLeft { get { return Origin; } }
        public CCPoint Center { get { return new CCPoint(MidX, Origin.Y + Size.Height / 2); } }

        public bool ContainsPoint(CCPoint point)
        {
            return point.X >= MinX && point.X <= MaxX && point.Y >= MinY && point.Y <= MaxY;
        }

        public override string ToString()
        {
            return "[" + Origin + " " + Size + "]";
        }
    }

    public struct CCColor3B
    {
        public byte R;
        public byte G;
        public byte B;

        public CCColor3B(byte inr, byte ing, byte inb)
        {
            R = inr;
            G = ing;
            B = inb;
        }
    }

    /// <summary>The list type of CCNode.Children.</summary>
    public class CCRawList<T> : IList<T>
    {
        private readonly List<T> items = new List<T>();

        public T this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public int IndexOf(T item) { return items.IndexOf(item); }
        public void Insert(int index, T item) { items.Insert(index, item); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public void Add(T item) { items.Add(item); }
        public void Clear() { items.Clear(); }
        public bool Contains(T item) { return items.Contains(item); }
        public void CopyTo(T[] array, int arrayIndex) { items.CopyTo(array, arrayIndex); }
        public bool Remove(T item) { return items.Remove(item); }
        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
        internal T[] ToArray() { return items.ToArray(); }
    }

    // The k.../CC... names are older spellings of the same values, used by parts of the project.
    public enum CCTextAlignment
    {
        /// <summary>
        /// Only Center is defined in this stub; Cocos2D-XNA's CCTextAlignment also has Left and
        /// Right.
        /// </summary>
        Center = 1,
        kCCTextAlignmentCenter = Center,
        CCTextAlignmentCenter = Center
    }

    public enum CCTableViewVerticalFillOrder
    {
        FillTopDown,
        FillBottomUp,
        TopDown = FillTopDown,
        CCTableViewFillTopDown = FillTopDown
    }

    public enum CCScrollViewDirection
    {
        Vertical = 1,
        Both = 2,
        CCScrollViewDirectionVertical = Vertical
    }

    public enum CCImageFormat
    {
        Jpg,
        kCCImageFormatJPEG = Jpg
    }

    public enum CCProgressTimerType
    {
        Radial,
        Bar
    }

    public enum CCControlState
    {
        Normal,
        Selected
    }

    [Flags]
    public enum CCControlEvent
    {
        ValueChanged = 1 << 12
    }

    public enum CCResolutionPolicy
    {
        /// <summary>
        /// FixedHeight is the only policy in this stub, unlike Cocos2D-XNA, whose
        /// CCResolutionPolicy also offers ExactFit, NoBorder, ShowAll and FixedWidth.
        /// </summary>
        FixedHeight
    }

    public static class CCLog
    {
        public static void Log(string message)
        {
            Console.WriteLine(message);
        }
    }
}
