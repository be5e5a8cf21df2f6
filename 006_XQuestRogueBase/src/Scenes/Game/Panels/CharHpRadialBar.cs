/*
 * Draws a character's health as a radial fill over a background image, with a fill image chosen by
 * side: hero, hero creature or enemy. The constructor stores the value and maximum, builds the
 * background and a radial CCProgressTimer in CreateContents, then calls UpdateBar. After that, the
 * write-only MaxValue and Value setters each store the new number and call UpdateBar, which turns
 * the pair into the timer's percentage.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class CharHpRadialBar : CCNodeRGBA
    {
        // PROPERTIES

        // Max Value
        private int _maxValue;
        /// <summary>
        /// Write-only; each set recalculates the fill using the currently stored value.
        /// </summary>
        public int MaxValue
        {
            set
            {
                _maxValue = value;
                UpdateBar();
            }
        }
        // Value
        private int _value;
        public int Value
        {
            set
            {
                _value = value;
                UpdateBar();
            }
        }

        public enum CharHpRadialBarColors
        {
            Hero,
            HeroCreature,
            Enemy,
        }

        // MEMBERS
        private CCProgressTimer prgBar;

        public CharHpRadialBar(float w, float x, float y, CharHpRadialBarColors color, int value, int maxValue)
        {
            // Backing fields are set directly because the setters would call UpdateBar before
            // CreateContents has created prgBar.
            _value = value;
            _maxValue = maxValue;

            // Lets opacity changes on this node pass down to the background and fill children.
            CascadeOpacityEnabled = true;

            // Height 1 is temporary; CreateContents replaces it with the background image's pixel
            // height.
            ContentSize = new CCSize(w, 1.0f);
            AnchorPoint = new CCPoint(0.5f, 0.5f);
            Position = new CCPoint(x, y);
            CreateContents(color);
            UpdateBar();
        }

        private void CreateContents(CharHpRadialBarColors color)
        {
            #region Background Bar
            CCSprite bgBar = new CCSprite(UIHelper.CI("game/controls/game-hp-bar"));
            bgBar.Scale = ContentSize.Width / bgBar.ContentSize.Width;
            bgBar.AnchorPoint = new CCPoint(0.0f, 0.0f);
            AddChild(bgBar);
            // From here on, ContentSize.Height is the background's unscaled pixel height, which
            // the fill's ScaleY and vertical position below are based on.
            ContentSize = new CCSize(ContentSize.Width, bgBar.ContentSizeInPixels.Height);
            #endregion
            #region Progress Bar
            string image = "game/controls/game-hp-bar-fill-";
            if (color == CharHpRadialBarColors.Hero)
            {
                image += "hero";
            }
            else if (color == CharHpRadialBarColors.HeroCreature)
            {
                image += "herocreature";
            }
            else if (color == CharHpRadialBarColors.Enemy)
            {
                image += "monster";
            }
            CCSprite pgBarImg = new CCSprite(UIHelper.CI(image));
            this.prgBar = new CCProgressTimer(pgBarImg);
            this.prgBar.CascadeOpacityEnabled = true;
            this.prgBar.Type = CCProgressTimerType.Radial;
            // Scales the fill from the background's measurements, not the fill image's own, so the
            // fill follows the background's sizing.
            this.prgBar.ScaleX = ContentSize.Width / bgBar.ContentSize.Width;
            this.prgBar.ScaleY = ContentSize.Height / bgBar.ContentSize.Height;
            // Rotating by -135 degrees moves the point where the radial fill starts and ends.
            this.prgBar.Rotation = -135.0f;
            this.prgBar.AnchorPoint = new CCPoint(0.5f, 0.5f);
            this.prgBar.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);
            AddChild(this.prgBar);
            
            #endregion
        }
        /// <summary>
        /// Updates the characters bar
        /// </summary>
        private void UpdateBar()
        {
            // Any exception here is swallowed, and the bar keeps its previous percentage.
            try
            {
                float newPerc = 0.0f;
                // A zero maximum shows an empty bar instead of dividing by zero.
                if (_maxValue != 0)
                {
                    // Multiplying by 100.0f first makes the division floating point: value 30 of
                    // max 120 gives 25.0 rather than an integer 0.
                    newPerc = 100.0f * _value / _maxValue;
                }
                this.prgBar.Percentage = newPerc;
            }
            catch
            {
            }
        }
    }
}
