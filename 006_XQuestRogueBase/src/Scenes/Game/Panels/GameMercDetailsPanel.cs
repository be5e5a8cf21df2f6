/*
 * Shows one enemy offered for hire as a framed panel whose contents are rebuilt from the chosen
 * Enemy: name and level, gold per kill, HP/MP/move stats, attack and defense dice, up to two
 * abilities and a recruit button. The constructor builds only the stretched background and an
 * empty contents node, so SetMerc must be called to fill it. Each call discards the previous
 * contents and fades the new ones in. Taps on the recruit button are forwarded through the
 * HireTapped event, and IsTouchInside lets the owner test a touch against that button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Domain.Cards;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameMercDetailsPanel : CCNodeRGBA
    {
        public delegate void HireTappedDelegate();

        /// <summary>
        /// Raised when the recruit button is tapped; it carries no arguments, so the merc is not
        /// passed along.
        /// </summary>
        public event HireTappedDelegate HireTapped;

        /// <summary>
        /// Holds every merc-specific node and is cleared and refilled by CreateContents; the
        /// background sprite is a sibling added before it, so it draws underneath.
        /// </summary>
        private CCNodeRGBA contentsPanel = null;
        /// <summary>
        /// Button from the latest CreateContents pass that had a merc; stays null until SetMerc has
        /// received a non-null merc.
        /// </summary>
        private CDControlButton btnHire = null;

        private Enemy Merc { get; set; }

        /// <summary>
        /// The (0, 1) anchor makes (x, y) the panel's top-left corner, and cascading opacity lets
        /// fades on this node reach its children.
        /// </summary>
        public GameMercDetailsPanel (float width, float height, float x, float y) : base ()
        {
            this.ContentSize = new CCSize (width, height);
            this.AnchorPoint = new CCPoint (0.0f, 1.0f);
            this.Position = new CCPoint (x, y);
            this.CascadeOpacityEnabled = true;

            this.CreatePanels ();
        }

        /// <summary>
        /// True only when a recruit button exists and the touch falls inside it; any exception from
        /// the hit test is swallowed and treated as outside, so the rest of the panel never claims
        /// a touch.
        /// </summary>
        public bool IsTouchInside(CCTouch touch)
        {
            try {
                if (this.btnHire != null && this.btnHire.IsTouchInside (touch)) {
                    return true;
                }
            } catch {

            }
            return false;
        }

        /// <summary>
        /// Replaces the shown merc; passing null clears the contents and draws no new layout.
        /// </summary>
        public void SetMerc(Enemy merc) {
            this.Merc = merc;
            this.CreateContents ();
        }

        private void CreatePanels() {
            CCSprite spritePanel = new CCSprite (UIHelper.CI ("controls/pnl-large"));
            // Stretches the background on each axis independently, e.g. a 256x512 image in a
            // 500x800 panel gets ScaleX 1.953 and ScaleY 1.5625.
            spritePanel.ScaleX = this.ContentSize.Width / spritePanel.ContentSize.Width;
            spritePanel.ScaleY = this.ContentSize.Height / spritePanel.ContentSize.Height;
            spritePanel.AnchorPoint = new CCPoint (0.0f, 0.0f);
            this.AddChild (spritePanel);

            this.contentsPanel = new CCNodeRGBA ();
            this.contentsPanel.ContentSize = this.ContentSize;
            this.contentsPanel.AnchorPoint = new CCPoint (0.0f, 0.0f);
            this.contentsPanel.CascadeOpacityEnabled = true;
            this.AddChild (this.contentsPanel);
        }

        private void CreateContents()
        {
            // Cleanup true also stops actions and schedules on the removed nodes before the new
            // layout is built.
            this.contentsPanel.RemoveAllChildrenWithCleanup (true);

            if (this.Merc != null) {
                float w = this.ContentSize.Width;
                float h = this.ContentSize.Height;
                // Positions are fractions of the panel size, measured from the bottom-left; xOff
                // is the side margin. For example, w = 500 gives xOff 70 and a name width of (500
                // - 140) * 0.65 = 234, centred at x = 225.
                float xOff = w * 0.14f;
                float x = w * 0.45f;
                float y = h * 0.94f;
                float tw = w - xOff * 2;
                tw *= 0.65f;
                float th = h * 0.06f;
                // An empty name becomes a single space so the label still gets text, followed by "
                // - ", the level caption and the level number.
                string name = (string.IsNullOrEmpty (this.Merc.Name) ? " " : this.Merc.Name) + " - " + XRes.heroStatLevel + " " + this.Merc.CharLevel;
                CCLabelBMFontFit lblName = new CCLabelBMFontFit (name, "fonts/std-main-font-export.fnt", tw, th, CCTextAlignment.Center);
                lblName.AnchorPoint = new CCPoint (0.5f, 1.0f);
                lblName.Position = new CCPoint (x, y);
                lblName.Color = new CCColor3B (243, 213, 50);
                this.contentsPanel.AddChild (lblName);

                // gold
                float ghGold = th * 1.3f;
                float gh = th;
                float gw = (w - xOff * 2) * 0.3f;
                x = w - xOff * 0.25f;
                // The gold row starts just below the name label, using the label's pixel height.
                y -= lblName.ContentSizeInPixels.Height;
                // The "#,##0" format groups thousands and always shows at least one digit, e.g.
                // 12345 becomes 12,345 and 0 stays 0; the separator follows the current culture.
                CCLabelBMFontFit lblGold = new CCLabelBMFontFit (Merc.GoldPerKill.ToString ("#,##0"), "fonts/std-main-font-export.fnt", gw, gh);
                // Right-aligned at w - 0.035w; x then moves left past the label plus a 0.01w gap,
                // so the icon sits just left of the amount.
                lblGold.AnchorPoint = new CCPoint (1.0f, 0.0f);
                lblGold.Position = new CCPoint (x, y);
                this.contentsPanel.AddChild (lblGold);
                x -= lblGold.ContentSizeInPixels.Width + w * 0.01f;

                string goldIcon = "controls/icon-gold";
                CCSprite iconGold = new CCSprite (UIHelper.CI (goldIcon));
                // Scaled so its width equals 1.3 times the gold label's height limit.
                iconGold.Scale = ghGold / iconGold.ContentSize.Width;
                iconGold.AnchorPoint = new CCPoint (1.0f, 0.0f);
                iconGold.Position = new CCPoint (x, y);
                this.contentsPanel.AddChild (iconGold);

                // stats
                x = w / 2;
                // The stats strip is 0.6 of the inner width, centred, and hangs 0.03h below the
                // gold row; AddStatsIconLabel lays its three entries out left to right by index.
                tw = (w - xOff * 2) * 0.6f;
                y -= h * 0.03f;
                th = h * 0.08f;
                CCNodeRGBA pnlStats = new CCNodeRGBA ();
                pnlStats.CascadeOpacityEnabled = true;
                pnlStats.ContentSize = new CCSize (tw, th);
                pnlStats.AnchorPoint = new CCPoint (0.5f, 1.0f);
                pnlStats.Position = new CCPoint (x, y);
                this.contentsPanel.AddChild (pnlStats);
                this.AddStatsIconLabel (pnlStats, 0, "controls/stats-hp", this.Merc.GetMaxHealthPoints ());
                this.AddStatsIconLabel (pnlStats, 1, "controls/stats-mp", this.Merc.GetMaxMagicPoints ());
                this.AddStatsIconLabel (pnlStats, 2, "controls/stats-move", this.Merc.GetMaxMovementPoints ());

                // dice
                tw = (w - xOff * 2) * 0.5f;
                x = w * 0.47f;
                // Moves below the stats strip: its 0.08h height plus a 0.04h gap.
                y -= th + h * 0.04f;
                th = h * 0.16f;
                // The attack panel anchors by its top-right corner at 0.47w and the defense panel
                // by its top-left at 0.53w, so the pair sits around the centre with a 0.06w gap.
                StatsDicePanel pnlAttackDice = new StatsDicePanel (tw, th, x, y, true, true, null, XQConsts.DiceTypes.Attack, this.Merc.GetCurrentAttackDices (null), this.Merc.GetAttackSpecialEffect ());
                pnlAttackDice.AnchorPoint = new CCPoint (1.0f, 1.0f);
                this.contentsPanel.AddChild (pnlAttackDice);

                x = w * 0.53f;
                StatsDicePanel pnlDefenseDice = new StatsDicePanel (tw, th, x, y, true, true, null, XQConsts.DiceTypes.Defense, this.Merc.GetCurrentDefenseDices (null), this.Merc.GetDefenseSpecialEffect (), false, this.Merc.GetCurrentDefenseFixed (true));
                pnlDefenseDice.AnchorPoint = new CCPoint (0.0f, 1.0f);
                this.contentsPanel.AddChild (pnlDefenseDice);                

                // abilities
                x = xOff + w * 0.02f;
                // Continues below whichever dice panel is taller, plus 0.05h.
                y -= Math.Max(pnlAttackDice.ContentSizeInPixels.Height, pnlDefenseDice.ContentSizeInPixels.Height) + h * 0.05f;
                // Two ability rows share 0.3h: whpsp is a 3% gap and hpsp the icon size. With h =
                // 800 that gives wpsp 240, whpsp 7.2 and hpsp 116.4. The text column starts 0.02w
                // right of the icon and runs to the right margin.
                float wpsp = h * 0.3f;
                float whpsp = wpsp * 0.03f;
                float hpsp = (wpsp - whpsp) / 2.0f;
                float xtxt = x + hpsp + w * 0.02f;
                float wtxt = w - xOff - xtxt; 
                List<GameCardSpell> spells = EnemyStatsHelper.GetEnemySpells (this.Merc.EnemyType, this.Merc.EquipmentLevel);
                // Only the first two spells are drawn, and an empty list draws no rows; each row
                // moves y down by one icon plus the gap.
                for (int i = 0; i < Math.Min (2, spells.Count); i++) {
                    this.AddSpellPanel (spells [i], this.contentsPanel, x, y, hpsp, xtxt, wtxt);
                    y -= hpsp + whpsp;
                }

                // action button
                float bh = h * 0.12f;
                float bw = w * 0.5f;
                float byOff = h * 0.05f;
                // by adds half the button height to the 0.05h bottom margin, e.g. h = 800 gives by
                // = 40 + 48 = 88.
                float by = byOff + bh / 2;
                float bx = w / 2;
                this.btnHire = UIHelper.CreateFixedSizeButton ("controls/button-std", bw, bh, bx, by, XRes.gameMercsRecruit);
                // Each rebuild creates and subscribes a fresh button; the previous one left with
                // the cleared contents.
                this.btnHire.OnButtonTap += this.btnHire_OnButtonTap;
                this.contentsPanel.AddChild (this.btnHire);

                // init animations
                this.contentsPanel.Opacity = 0;
                CCFadeIn fadeIn = new CCFadeIn (0.6f);
                this.contentsPanel.RunAction (fadeIn);
            }
        }

        /// <summary>
        /// Draws one ability row with its top edge at y: a square icon of size whIcon at x, a frame
        /// sprite over it, the name in a band a quarter of the icon tall at xText, and an optional
        /// description under the name.
        /// </summary>
        private void AddSpellPanel(GameCardSpell spell, CCNode parent, float x, float y, float whIcon, float xText, float wText) {
            // icon
            CCSprite iconSpell = new CCSprite (UIHelper.CI (spell.GetImageFileName ()));
            // A zero-width texture would make the scale divide by zero, so such an icon is skipped
            // while the frame and texts are still drawn.
            if (iconSpell.ContentSize.Width > 0.0f) {
                iconSpell.Scale = whIcon / iconSpell.ContentSize.Width;
                iconSpell.AnchorPoint = new CCPoint (0.0f, 1.0f);
                iconSpell.Position = new CCPoint (x, y);
                parent.AddChild (iconSpell);
            }

            // icon holder
            CCSprite iconSpellHolder = new CCSprite (UIHelper.CI ("controls/icon-holder"));
            iconSpellHolder.Scale = whIcon / iconSpellHolder.ContentSize.Width;
            iconSpellHolder.AnchorPoint = new CCPoint (0.0f, 1.0f);
            iconSpellHolder.Position = new CCPoint (x, y);
            parent.AddChild (iconSpellHolder);

            // text name
            float whTitle = whIcon * 0.25f;
            CCLabelBMFontFit lblSpellName = new CCLabelBMFontFit (spell.Name, "fonts/std-main-font-export.fnt", wText, whTitle);
            lblSpellName.AnchorPoint = new CCPoint (0.0f, 1.0f);
            lblSpellName.Position = new CCPoint (xText, y);
            lblSpellName.Color = new CCColor3B (243, 216, 35);
            parent.AddChild (lblSpellName);

            // text desc
            if (!string.IsNullOrWhiteSpace (spell.Description)) {
                float yTxt = y - 1.1f * whTitle;
                x = this.ContentSize.Width / 2;
                // The scale comes from a 32-character sample (4 capitals, 28 lowercase) measured
                // in the description font; dividing wText by the sample's width sizes text so that
                // a sample-length line spans wText.
                string sampleString = new string ('A', 4) + new string ('a', 28);
                CCLabelBMFont sampleFont = new CCLabelBMFont (sampleString, "fonts/std-spaced-font-export.fnt");
                float scale = wText / sampleFont.ContentSize.Width;
                // The label receives wText as its line width for wrapping, and the sample-derived
                // scale is then applied to it.
                CCLabelBMFont lblSpellDesc = new CCLabelBMFont (UIHelper.FormatStringForUI (spell.Description), "fonts/std-spaced-font-export.fnt", wText); 
                lblSpellDesc.AnchorPoint = new CCPoint (0.0f, 1.0f);
                lblSpellDesc.Scale = scale;
                lblSpellDesc.Position = new CCPoint (xText, yTxt);
                parent.AddChild (lblSpellDesc);
            }
        }

        /// <summary>
        /// Builds a slot-count row the same way as AddSpellPanel: an icon at x, scaled to whIcon
        /// when its texture has width, and a formatted slot text at xText just below the row top,
        /// scaled from a 29-character sample.
        /// </summary>
        private void AddSpellSlots(int countSpellSlots, CCNode parent, float x, float y, float whIcon, float xText, float wText) {
            // icon
            CCSprite iconSpell = new CCSprite ("controls/stats-slots");
            if (iconSpell.ContentSize.Width > 0.0f) {
                iconSpell.Scale = whIcon / iconSpell.ContentSize.Width;
                iconSpell.AnchorPoint = new CCPoint (0.0f, 1.0f);
                iconSpell.Position = new CCPoint (x, y);
                parent.AddChild (iconSpell);
            }

            // text
            const int offsetLabel = 0;
            string text = UIHelper.FormatString (XRes.heroSelectionSlots, countSpellSlots);
            float yTxt = y - 1.0f * (whIcon * 0.1f);
            x = this.ContentSize.Width / 2;
            string sampleString = new string ('A', 4) + new string ('a', 25);
            CCLabelBMFont sampleFont = new CCLabelBMFont (sampleString, "fonts/std-spaced-font-export.fnt");
            float scale = wText / sampleFont.ContentSize.Width;
            CCLabelBMFont lblSpellDesc = new CCLabelBMFont (UIHelper.FormatStringForUI (text), "fonts/std-spaced-font-export.fnt", wText); 
            lblSpellDesc.AnchorPoint = new CCPoint (0.0f, 1.0f);
            lblSpellDesc.Scale = scale;
            lblSpellDesc.Position = new CCPoint (xText + offsetLabel, yTxt);
            parent.AddChild (lblSpellDesc);
        }

        private void btnHire_OnButtonTap (object sender)
        {
            // The null check covers the case where nothing has subscribed.
            if (HireTapped != null) {
                HireTapped ();
            }
        }

        /// <summary>
        /// Each slot takes 0.335 of the strip width (icon box 0.18, number 0.14, gaps 0.005 and
        /// 0.01), so index 2 starts at 0.67 and ends by 0.995 of the width. The icon keeps its
        /// aspect ratio while fitting 0.18 of the width and the full strip height, and is
        /// top-aligned.
        /// </summary>
        private void AddStatsIconLabel(CCNode parent, int idx, string iconFile, int value) {
            float iw = parent.ContentSize.Width * 0.14f;
            float ih = parent.ContentSize.Width * 0.18f;
            float th = parent.ContentSize.Height;
            float od = parent.ContentSize.Width * 0.005f;
            float tx = parent.ContentSize.Width * 0.01f;
            float dw = iw + ih + od + tx;
            float x = idx * dw;
            float y = th;

            CCSprite icon = new CCSprite (UIHelper.CI (iconFile));
            icon.Scale = Math.Min (ih / icon.ContentSize.Width, th / icon.ContentSize.Height);
            icon.AnchorPoint = new CCPoint (0, 1.0f);
            icon.Position = new CCPoint (x, y);
            parent.AddChild (icon);

            // The number label is as tall as the icon, starts od past the icon's right edge and is
            // vertically centred on it; it is built with a two-digit placeholder and then given
            // the real value.
            float iconHeight = icon.ContentSizeInPixels.Height;
            x += icon.ContentSizeInPixels.Width + od;
            y -= icon.ContentSizeInPixels.Height / 2;
            CCLabelBMFontFit lblGain = new CCLabelBMFontFit ("00", "fonts/std-main-font-export.fnt", iw, iconHeight);
            lblGain.AnchorPoint = new CCPoint (0.0f, 0.5f);
            lblGain.Position = new CCPoint (x, y);
            lblGain.SetString (value.ToString (), true);
            parent.AddChild (lblGain);
        }

    }
}
