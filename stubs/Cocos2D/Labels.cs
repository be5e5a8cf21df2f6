// Stands in for Cocos2D-XNA (CCLabelBMFont). No font is loaded or drawn: the label keeps its text and a content size
// measured from it (a fixed advance per character and a fixed line height, wrapped at the given width).
using System;
using System.Collections.Generic;
using System.Text;

namespace Cocos2D
{
    public class CCLabelBMFont : CCNodeRGBA
    {
        internal const float CharWidth = 20f;
        internal const float LineHeight = 36f;

        private string text = "";
        private readonly float width;

        public CCLabelBMFont(string str, string fntFile) : this(str, fntFile, 0f, CCTextAlignment.Center)
        {
        }

        public CCLabelBMFont(string str, string fntFile, float width) : this(str, fntFile, width, CCTextAlignment.Center)
        {
        }

        public CCLabelBMFont(string str, string fntFile, float width, CCTextAlignment alignment)
        {
            this.width = width;
            AnchorPoint = new CCPoint(0.5f, 0.5f);
            SetString(str, true);
        }

        public virtual string Text
        {
            get { return text; }
            set { SetString(value, true); }
        }

        public virtual void SetString(string newString, bool needUpdateLabel)
        {
            text = newString ?? "";
            List<string> lines = WrapLines(text, width);
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            ContentSize = new CCSize(longest * CharWidth, lines.Count * LineHeight);
        }

        /// <summary>Splits at line breaks, then wraps words so that no line is wider than maxWidth (when maxWidth > 0).</summary>
        internal static List<string> WrapLines(string value, float maxWidth)
        {
            var result = new List<string>();
            int maxChars = maxWidth > 0 ? Math.Max(1, (int)(maxWidth / CharWidth)) : int.MaxValue;
            foreach (string paragraph in value.Replace("\r\n", "\n").Split('\n'))
            {
                var line = new StringBuilder();
                foreach (string word in paragraph.Split(' '))
                {
                    if (line.Length > 0 && line.Length + 1 + word.Length > maxChars)
                    {
                        result.Add(line.ToString());
                        line.Clear();
                    }
                    if (line.Length > 0)
                    {
                        line.Append(' ');
                    }
                    line.Append(word);
                }
                result.Add(line.ToString());
            }
            return result;
        }
    }
}
