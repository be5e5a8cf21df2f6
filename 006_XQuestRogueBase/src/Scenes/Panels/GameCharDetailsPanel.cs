/*
 * Builds a panel that shows one character: its image on the left, and in a right-hand column its
 * name, class and XP for heroes, level, health, magic and movement values, and attack and defense
 * dice. The constructor only sizes and positions the empty node. SetHero stores the character,
 * removes any earlier children, rebuilds everything through CreateContents and fades the panel in,
 * so it can be called again to switch characters. Rows are laid out top-down with a running y
 * value that drops below each row. Values are read from the character only while building, so
 * later stat changes need another SetHero call.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Game.Panels;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
    /// <summary>
    /// Panel showing a character's image and stats.
    /// </summary>
    public class GameCharDetailsPanel : CCNodeRGBA
    {
        /// <summary>
        /// Null until SetHero is called; CreateContents dereferences it and is only called from
        /// SetHero.
        /// </summary>
        private LevelCharacter Character;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public GameCharDetailsPanel(float width, float height, float x, float y)
        {
            this.ContentSize = new CCSize(width, height);
            this.Position = new CCPoint(x, y);
            // Lets the fade-in started in SetHero reach every child.
            CascadeOpacityEnabled = true;
        }

        public void SetHero(LevelCharacter character)
        {
            Character = character;

            // Clears the children from a previous SetHero call so that repeated calls don't stack
            // contents.
            RemoveAllChildrenWithCleanup(true);

            CreateContents();

            // The panel starts transparent and then fades in over 0.6 seconds.
            Opacity = 0;
            CCFadeIn actionFadeIn = new CCFadeIn(0.6f);
            RunAction(actionFadeIn);
        }
        
        private void CreateContents()
        {
            // The image area is the left 54% of the panel at full height, with the image
            // vertically centred in it.
            float charAreaWidth = ContentSize.Width * 0.54f;
            float charAreaHeight = ContentSize.Height;
            float charAreaX = 0;
            float charAreaY = ContentSize.Height * 0.5f;

            // character image
            CCSprite charSprite = new CCSprite(UIHelper.CI(Character.GetImageFile()));
            float scaleX = charAreaWidth / charSprite.ContentSize.Width;
            float scaleY = charAreaHeight / charSprite.ContentSize.Height;
            // Taking the smaller ratio keeps the image's aspect ratio inside the area.
            charSprite.Scale = Math.Min(scaleX, scaleY);
            charSprite.AnchorPoint = new CCPoint(0, 0.5f);
            charSprite.Position = new CCPoint(charAreaX, charAreaY);
            this.AddChild(charSprite);

            // if too narrow image above areax left and right additional space
            if (charAreaWidth > charSprite.ContentSizeInPixels.Width)
            {
                // An image narrower than its area is shifted right by 30% of the unused width; for
                // example, with an area of 270 and an image of 170 the offset is (270 − 170) × 0.3
                // = 30.
                float addX = charAreaWidth - charSprite.ContentSizeInPixels.Width;
                addX = addX * 0.3f;

                charSprite.Position = new CCPoint(charAreaX + addX, charAreaY);
            }
            
            // charAreaWidth and charAreaHeight are reused as the stats container's position, which
            // puts its top-right corner at 97% of the panel width and at the top edge.
            charAreaWidth = ContentSize.Width * 0.97f;
            charAreaHeight = ContentSize.Height;

            // stats area container
            float areaX = ContentSize.Width * 0.48f;
            // areaX and areaY are the container's width (48% of the panel) and height, and all
            // later sizes are fractions of them; its left edge lands at 97% − 48% = 49%, which
            // overlaps the 54% image area.
            float areaY = ContentSize.Height;

            // stats area container
            CCNodeRGBA statsAreaContainer = new CCNodeRGBA();
            statsAreaContainer.ContentSize = new CCSize(areaX, areaY);
            statsAreaContainer.Position = new CCPoint(charAreaWidth, charAreaHeight);
            statsAreaContainer.AnchorPoint = new CCPoint(1, 1);
            this.AddChild(statsAreaContainer);

            // There is 4% inner padding on the sides and on top.
            float innerAreaPadding = areaX * 0.04f;
            float innerAreaTopPadding = areaY * 0.04f;

            // name
            float com_width = areaX - innerAreaPadding * 2;
            float com_height = areaY * 0.08f;
            // From here on, charAreaWidth and charAreaHeight are the x and y of the current row
            // inside the container, starting at the top-left padding.
            charAreaWidth = innerAreaPadding;
            charAreaHeight = areaY - innerAreaTopPadding;

            if (Character is Scenes.Game.Chars.Hero)
            {
                // Heroes get only 65% of the row for their name, which leaves room on the right
                // for the 32%-wide class label.
                com_width = (areaX - innerAreaPadding * 2) * 0.65f;
            }

            String charName = Character.Name;

            // add caption if enemy is captain
            if (Character.IsMonster && Character.IsEnemyCaptain)
            {
                // The captain suffix is added only for monsters flagged as enemy captains.
                charName += " " + XRes.enemyCaptain;
            }

            CCLabelBMFontFit statsCharNameLabel = new CCLabelBMFontFit(charName, "fonts/std-main-font-export.fnt", com_width, com_height);
            statsCharNameLabel.AnchorPoint = new CCPoint(0, 1);
            statsCharNameLabel.Position = new CCPoint(charAreaWidth, charAreaHeight);
            statsAreaContainer.AddChild(statsCharNameLabel);

            // Hero class
            if (Character is Scenes.Game.Chars.Hero)
            {
                // The class label is 65% of the name height and right-aligned at the inner right
                // edge; with a bottom anchor at the name's y minus its height, its bottom lines up
                // with the name label's bottom.
                com_height *= 0.65f;
                com_width = (areaX - innerAreaPadding * 2) * 0.32f;
                charAreaWidth = areaX - innerAreaPadding;
                float classNameY = statsCharNameLabel.Position.Y - statsCharNameLabel.ContentSizeInPixels.Height;

                CCLabelBMFontFit statsClassNameLabel = new CCLabelBMFontFit(HeroStatsHelper.GetHeroRaceName(((Hero)Character).HeroType), 
                    "fonts/std-main-font-export.fnt", com_width, com_height);
                statsClassNameLabel.AnchorPoint = new CCPoint(1, 0);
                statsClassNameLabel.Position = new CCPoint(charAreaWidth, classNameY);
                statsClassNameLabel.Color = new CCColor3B(145, 255, 230);
                statsAreaContainer.AddChild(statsClassNameLabel);
            }

            // level
            com_height = areaY * 0.06f;
            // The level label is anchored at its bottom, so its y is below the name by a 2% gap
            // plus its own 6% height.
            charAreaHeight = charAreaHeight - statsCharNameLabel.ContentSizeInPixels.Height - areaY * 0.02f - com_height;
            charAreaWidth = innerAreaPadding + areaX * 0.01f;
            com_width = (areaX - innerAreaPadding * 2) * 0.4f;

            CCLabelBMFontFit statsLevelLabel = new CCLabelBMFontFit(XRes.heroStatLevel + " " + Character.CharLevel, 
                "fonts/std-main-font-export.fnt", com_width, com_height);
            statsLevelLabel.AnchorPoint = new CCPoint(0, 0);
            statsLevelLabel.Position = new CCPoint(charAreaWidth, charAreaHeight);
            statsAreaContainer.AddChild(statsLevelLabel);

            // XP is shown only for heroes below level 25, right-aligned on the same row as the
            // level.
            if (Character is Scenes.Game.Chars.Hero
                && Character.CharLevel < 25)
            {
                com_height = areaY * 0.05f;
                charAreaWidth = areaX - innerAreaPadding;
                com_width = (areaX - innerAreaPadding * 2) * 0.6f;

                CCLabelBMFontFit statsLevelXPLabel = new CCLabelBMFontFit(
                    XRes.heroStatXP + ": " + ((Hero)Character).CurrentXP + "/" + ((Hero)Character).NextLevelRequiredXP,
                    "fonts/std-main-font-export.fnt", com_width, com_height);
                statsLevelXPLabel.AnchorPoint = new CCPoint(1, 0);
                statsLevelXPLabel.Position = new CCPoint(charAreaWidth, charAreaHeight);
                statsAreaContainer.AddChild(statsLevelXPLabel);
            }

            // HP MP

            charAreaWidth = innerAreaPadding;
            // The HP, MP and movement row is a container the full inner width and 13% of the
            // height, with its top 4% below the bottom of the level row.
            com_width = areaX - innerAreaPadding * 2;
            charAreaHeight = charAreaHeight - areaY * 0.04f;
            com_height = areaY * 0.13f;

            CCNodeRGBA hpMpContainer = new CCNodeRGBA();

            hpMpContainer.CascadeOpacityEnabled = true;
            hpMpContainer.ContentSize = new CCSize(com_width, com_height);
            hpMpContainer.AnchorPoint = new CCPoint(0, 1);
            hpMpContainer.Position = new CCPoint(charAreaWidth, charAreaHeight);
            statsAreaContainer.AddChild(hpMpContainer);

            // Indexes 0, 1 and 2 place the three icon-and-value pairs from left to right.
            AddStatsIconLabel(hpMpContainer, 0, "controls/stats-hp", Character.CurrentHealthPoints);
            AddStatsIconLabel(hpMpContainer, 1, "controls/stats-mp", Character.CurrentMagicPoints);

            // movement
            AddStatsIconLabel(hpMpContainer, 2, "controls/stats-move", Character.GetMaxMovementPoints());

            // dice panel
            com_width = (areaX - innerAreaPadding * 2) * 0.95f;
            // The dice panels are 95% of the inner width and centred horizontally at half the
            // container width.
            charAreaWidth = areaX / 2;

            // The running y drops below the stats row and a 2% gap; each dice panel may take up to
            // 25% of the height.
            charAreaHeight = charAreaHeight - com_height;
            charAreaHeight = charAreaHeight - areaY * 0.02f;
            com_height = areaY * 0.25f;

            // has skulls, no label
            StatsDicePanel diceAttackPanel = new StatsDicePanel(com_width, com_height, charAreaWidth, charAreaHeight, 
                true, true, null, XQConsts.DiceTypes.Attack, Character.GetCurrentAttackDices(null, true, true), 
                Character.GetAttackSpecialEffect());
            diceAttackPanel.AnchorPoint = new CCPoint(0.5f, 1);
            statsAreaContainer.AddChild(diceAttackPanel);

            // The defense panel goes below the attack panel's rendered height plus a 4% gap.
            charAreaHeight = charAreaHeight - diceAttackPanel.ContentSizeInPixels.Height;
            charAreaHeight = charAreaHeight - areaY * 0.04f;

            StatsDicePanel diceDefensePanel = new StatsDicePanel(com_width, com_height, charAreaWidth, charAreaHeight, 
                true, true, null, XQConsts.DiceTypes.Defense, Character.GetCurrentDefenseDices(null, true), 
                Character.GetDefenseSpecialEffect(), true, Character.GetCurrentDefenseFixed(true));
            diceDefensePanel.AnchorPoint = new CCPoint(0.5f, 1);
            statsAreaContainer.AddChild(diceDefensePanel);
        }
        
        /// <summary>
        /// Places one icon and its number in slot idx of parent; each slot is 14% + 18% + 0.5% + 1%
        /// = 33.5% of the parent width, so slots 0, 1 and 2 start at 0%, 33.5% and 67%.
        /// </summary>
        private void AddStatsIconLabel(CCNode parent, int idx, String iconFile, int value)
        {
            float iconLabelWidth = parent.ContentSize.Width * 0.14f;
            float iconWidth = parent.ContentSize.Width * 0.18f;
            float iconAreaHeight = parent.ContentSize.Height;
            float iconPadding = parent.ContentSize.Width * 0.005f;
            float subIconPadding = parent.ContentSize.Width * 0.01f;
            float subIconWidth = iconLabelWidth + iconWidth + iconPadding + subIconPadding;
            float iconX = idx * subIconWidth;
            float iconY = iconAreaHeight;

            // icon
            CCSprite icon = new CCSprite(UIHelper.CI(iconFile));
            // The icon fits within 18% of the width and the full row height with its aspect ratio
            // kept, and its top-left corner sits at the start of the slot.
            icon.Scale = Math.Min(iconWidth / icon.ContentSize.Width, iconAreaHeight / icon.ContentSize.Height);
            icon.AnchorPoint = new CCPoint(0, 1);
            icon.Position = new CCPoint(iconX, iconY);
            parent.AddChild(icon);

            // The label's maximum height is the scaled icon height, so the number is never taller
            // than its icon.
            float labelMaxHeight = icon.ContentSizeInPixels.Height;

            // value
            iconX += icon.ContentSizeInPixels.Width + iconPadding;
            // The label starts just right of the scaled icon and is vertically centred on it.
            iconY -= icon.ContentSizeInPixels.Height / 2;

            // The label is created with the placeholder "00" and then set to the real value,
            // fitted within 14% of the width and the icon's height.
            CCLabelBMFontFit iconLabel = new CCLabelBMFontFit("00", "fonts/std-main-font-export.fnt", iconLabelWidth, labelMaxHeight);
            iconLabel.AnchorPoint = new CCPoint(0, 0.5f);
            iconLabel.Position = new CCPoint(iconX, iconY);
            iconLabel.SetString(value.ToString(), true);

            parent.AddChild(iconLabel);
        }
    }
}
