/*
 * Runs a paid spinning-wheel minigame inside a dialog. CreateContent lays out the spin cost, the
 * player's gold, the wheel with its centred spin button and pointer, a result area and a close
 * button. A tap on the spin button charges goldPerSpin, clears the last result and starts a
 * four-second eased rotation. The rotation's end callback, SpinCompleted, reads the wheel's final
 * angle and picks a prize type. ApplyAndShowResult then grants gold, a consumable card or an
 * equipment card (or nothing), fills the result container and fades it in. The isSpinning flag is
 * shared by the tap handler, EnableActions and Close, so the dialog can neither be spun again nor
 * closed mid-spin.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using System;


namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameMiniGameWheelDialog : BaseDialog
    {
        /// <summary>
        /// Length of one spin in seconds; it is also multiplied by 900 to give the base rotation, 4
        /// × 900 = 3600 degrees, which is exactly ten full turns.
        /// </summary>
        private const float SPIN_TIME_SEC = 4f;
        /// <summary>
        /// Multipliers of goldPerSpin for a gold prize; the special one applies when the gold came
        /// from a random slice, e.g. goldPerSpin 100 pays 250 normally and 300 from a random slice.
        /// </summary>
        private const float WIN_GOLD_FACTOR = 2.5f;
        private const float WIN_GOLD_FACTOR_SPECIAL = 3f;

        /// <summary>
        /// Receives the consumables and equipment won; its row and column are used to drop a
        /// consumable when its inventory is full.
        /// </summary>
        public Hero Hero;
        private LevelItem levelItem;
        /// <summary>
        /// Cost of one spin, set once in the constructor and also the base amount for gold prizes.
        /// </summary>
        private int goldPerSpin;

        private CDControlButton btnClose;
        private CCLabelBMFontFit playerGoldLabel;
        private CDControlButton btnSpin;

        /// <summary>
        /// True from a successful spin tap until SpinCompleted runs; it blocks a second spin and
        /// makes Close do nothing.
        /// </summary>
        private bool isSpinning;
        private CCSprite wheelSprite;
        /// <summary>
        /// Holds only the current prize display; it is emptied at each spin start and before each
        /// new result is drawn.
        /// </summary>
        private CCNodeRGBA resultContainer;

        /// <summary>
        /// Only stores the hero, level item and spin cost; no widgets exist until CreateContent
        /// builds them.
        /// </summary>
        public GameMiniGameWheelDialog(Hero hero, LevelItem levelItem, int goldPerSpin) :
            base(XRes.gameWheelTitle)
        {
            this.Hero = hero;
            this.levelItem = levelItem;
            this.goldPerSpin = goldPerSpin;
        }

        /// <summary>
        /// Reports a touch as inside only when it lands on the title close button, the spin button
        /// or the bottom close button; any other point returns false.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            if ((btnCloseDialog != null) && (btnCloseDialog.IsTouchInside(touch)))
            {
                return true;
            }

            if ((btnSpin != null) && (btnSpin.IsTouchInside(touch)))
            {
                return true;
            }

            if ((btnClose != null) && (btnClose.IsTouchInside(touch)))
            {
                return true;
            }

            return false;
        }

        protected override void CreateContent()
        {
            CCSize parentSize = DialogPanel.ContentSize;

            float x, y, width, height;
            float space, space2;
            CCLabelBMFontFit lblGold;
            CCSprite sprGold;

            CCRect ContentRect = this.ContentRect;

            // gold
            y = ContentRect.MaxY - (this.ContentRect.Size.Height * 0.05f);
            x = 0.0f;
            width = this.ContentRect.Size.Width * 0.45f;
            height = this.ContentRect.Size.Height * 0.72f;

            // The wheel is square, and its side is the smaller of 45% of the content width and 72%
            // of the content height, so it fits in both directions.
            float wheelSize = Math.Min(width, height);

            CCRect ContentRect1 = this.ContentRect;
            // Wheel centre X: 4% in from the content's left edge plus half the wheel, so the
            // wheel's left edge sits on that 4% margin.
            float xWheel = ContentRect1.MinX + (this.ContentRect.Size.Width * 0.04f) + (wheelSize / 2.0f);

            float lblWidth = this.ContentRect.Size.Width * 0.25f;
            float lblHeight = this.ContentRect.Size.Height * 0.08f;

            // top
            CCRect ContentRect2 = this.ContentRect;
            y = ContentRect2.MaxY - (this.ContentRect.Size.Height * 0.02f) - lblHeight;
            x = xWheel;
            // The cost label is right-anchored at the wheel's centre X and the gold icon below is
            // left-anchored just right of it, so the price pair straddles the wheel's axis.
            lblGold = new CCLabelBMFontFit(goldPerSpin.ToString("#,##0"), "fonts/std-main-font-export.fnt", lblWidth, lblHeight);
            lblGold.AnchorPoint = new CCPoint(1.0f, 0.0f);
            lblGold.Position = new CCPoint(x, y);
            DialogPanel.AddChild(lblGold);

            x = xWheel + (this.ContentRect.Size.Width * 0.01f);
            space = lblHeight * 1.2f;
            sprGold = new CCSprite(UIHelper.CI("controls/icon-gold"));
            sprGold.Scale = space / sprGold.ContentSize.Width;
            sprGold.AnchorPoint = new CCPoint(0.0f, 0.0f);
            sprGold.Position = new CCPoint(x, y);
            DialogPanel.AddChild(sprGold);

            lblWidth = this.ContentRect.Size.Width * 0.2f;
            CCRect ContentRect3 = this.ContentRect;
            x = ContentRect3.MaxX;
            y = lblGold.Position.Y;
            // The placeholder text gives the label its first size, which the icon beside it is
            // positioned from; UpdatePlayerGold replaces the text at the end of CreateContent.
            playerGoldLabel = new CCLabelBMFontFit("0,000,000", "fonts/std-main-font-export.fnt", lblWidth, lblHeight);
            playerGoldLabel.AnchorPoint = new CCPoint(1.0f, 0.0f);
            playerGoldLabel.Position = new CCPoint(x, y);
            DialogPanel.AddChild(playerGoldLabel);

            // The icon is right-anchored 1% of the content width left of the label's pixel width
            // as measured with the placeholder text.
            x = playerGoldLabel.Position.X - playerGoldLabel.ContentSizeInPixels.Width - (this.ContentRect.Size.Width * 0.01f);
            space2 = lblHeight * 1.2f;
            sprGold = new CCSprite(UIHelper.CI("controls/icon-gold"));
            sprGold.Scale = space2 / sprGold.ContentSize.Width;
            sprGold.AnchorPoint = new CCPoint(1.0f, 0.0f);
            sprGold.Position = new CCPoint(x, y);
            DialogPanel.AddChild(sprGold);

            // wheel
            y = (lblGold.PositionY - (this.ContentRect.Size.Height * 0.06f)) - (wheelSize / 2.0f);
            // The wheel is centred 6% of the content height below the cost label's baseline, minus
            // half its size; this y is reused for the spin button so the button sits on the
            // wheel's hub.
            this.wheelSprite = new CCSprite("game/controls/minigame_wheel");
            wheelSprite.Scale = wheelSize / wheelSprite.ContentSize.Width;
            wheelSprite.AnchorPoint = new CCPoint(0.5f, 0.5f);
            wheelSprite.Position = new CCPoint(xWheel, y);
            DialogPanel.AddChild(wheelSprite);

            // spin button
            width = wheelSize * 0.28f;
            this.btnSpin = UIHelper.CreateFixedSizeButton("game/controls/minigame_button", width, width, xWheel, y);
            this.btnSpin.OnButtonTap += btnSpin_OnButtonTap;
            DialogPanel.AddChild(this.btnSpin);

            // indicator
            y = y + ((wheelSize / 2.0f)) - (wheelSize * 0.05f);

            // The pointer is centred on the wheel's axis, 5% of the wheel size below its top edge;
            // SpinCompleted reads the result from the wheel's rotation alone, not from this
            // sprite.
            width = wheelSize * 0.15f;
            CCSprite sprindicator = new CCSprite("game/controls/minigame_indicator");
            sprindicator.Scale = width / sprindicator.ContentSize.Width;
            sprindicator.AnchorPoint = new CCPoint(0.5f, 0.5f);
            sprindicator.Position = new CCPoint(xWheel, y);
            DialogPanel.AddChild(sprindicator);

            // contents from spin
            width = this.ContentRect.Size.Width * 0.35f;
            height = this.ContentRect.Size.Height * 0.65f;
            CCRect ContentRect4 = this.ContentRect;
            // Result area on the right, 35% by 65% of the content, with its right edge 4% in from
            // MaxX and its centre 3% above the wheel's centre.
            x = ContentRect4.MaxX - (this.ContentRect.Size.Width * 0.04f) - (width / 2.0f);
            y = wheelSprite.PositionY + (this.ContentRect.Size.Height * 0.03f);

            this.resultContainer =
                new CCNodeRGBA
                {
                    ContentSize = new CCSize(width, height),
                    AnchorPoint = new CCPoint(0.5f, 0.5f),
                    Position = new CCPoint(x, y),
                    CascadeOpacityEnabled = true   // This is needed for card itform
                };
            this.DialogPanel.AddChild(this.resultContainer);


            // close
            width = parentSize.Width * 0.280f;
            // Unlike the rest of the layout, the close button is sized and placed from the panel's
            // full size, centred horizontally at 9% of the panel height.
            height = parentSize.Height * 0.12f;
            y = parentSize.Height * 0.09f;
            x = parentSize.Width / 2.0f;
            this.btnClose = UIHelper.CreateFixedSizeButton("controls/button-std",
                width, height, x, y, XRes.stdClose);
            this.btnClose.OnButtonTap += btnClose_OnButtonTap;
            DialogPanel.AddChild(this.btnClose);

            // gold
            UpdatePlayerGold();
        }

        /// <summary>
        /// Taps during a spin are ignored. A player holding at least the cost may spin, even if
        /// that leaves zero gold; the buttons are locked, the cost is deducted and the label
        /// refreshed before the rotation starts. Otherwise the parent GameLayer shows a toast, and
        /// any exception closes the dialog and goes to the common error handler.
        /// </summary>
        void btnSpin_OnButtonTap(object sender)
        {
            try
            {
                if (!isSpinning)
                {
                    if (XQContext.Slot.LevelStatus.PlayerGold >= goldPerSpin)
                    {
                        isSpinning = true;
                        EnableActions(false);

                        XQContext.RemovePlayerGold(goldPerSpin);
                        UpdatePlayerGold();

                        // The total turn is 3600 degrees plus this offset; since 3600 is a
                        // multiple of 360, the final angle is the previous normalised angle plus
                        // the offset, e.g. 0 + 70 ends at 70 degrees.
                        int addend = XQGameContext.Rnd.Next(360);
                        int dest = (int)(GameMiniGameWheelDialog.SPIN_TIME_SEC * 900);
                        CCRotateBy actionRotateLeft = new CCRotateBy(GameMiniGameWheelDialog.SPIN_TIME_SEC, dest + addend);
                        // The exponential ease-out starts the wheel fast and slows it toward the
                        // stop; the sequence runs SpinCompleted only after the rotation has
                        // finished.
                        CCEaseExponentialOut easeRotateLeft = new CCEaseExponentialOut(actionRotateLeft);

                        CCCallFunc actionCallBack = new CCCallFunc(SpinCompleted);
                        this.wheelSprite.RunAction(new CCSequence(easeRotateLeft, actionCallBack));

                        // The previous prize disappears as soon as the new spin starts, not when
                        // it ends.
                        CleanupResult();

                        UIHelper.PlayEffect("sounds/sfx/sfx_wheel");
                    }
                    else
                    {
                        (this.Parent as GameLayer).ShowToastMessage(XRes.gameWheelNoGold);
                    }
                }
            }
            catch (Exception ex)
            {
                this.Close(false);
                XQHelper.HandleCommonError(ex, this.Parent);
            }
        }

        /// <summary>
        /// Clears isSpinning first, which also lets the Close in the catch block take effect, and
        /// re-enables the buttons before working out the prize.
        /// </summary>
        private void SpinCompleted()
        {
            bool hasWonGold = false;
            bool hasWonConsumable = false;
            bool hasWonEquip = false;
            bool hasWonRandom = false;

            try
            {
                isSpinning = false;
                EnableActions(true);

                // Calcula o resultado
                while (this.wheelSprite.Rotation >= 360.0f)
                    this.wheelSprite.Rotation -= 360.0f;

                // The rotation is now in [0, 360) after whole turns were subtracted; the else-if
                // chain below maps it to a prize.
                float val = this.wheelSprite.Rotation;
                float width = 22.5f;
                // Each test adds 22.5 to i, and only adds the second 22.5 when val >= i, because
                // && stops early. The circle is therefore sixteen 22.5-degree slices where the
                // even ones win nothing: [0,22.5) nothing, [22.5,45) consumable, [45,67.5)
                // nothing, [67.5,90) gold. The odd slices then give random, equipment, consumable,
                // gold, random and gold up to [337.5,360). For example, 100 degrees fails the
                // third test at i = 112.5 and every later one, so no flag is set.
                float i = 0;

                if (val >= (i += width) && val < (i += width))
                {
                    hasWonConsumable = true;
                }
                else if (val >= (i += width) && val < (i += width))
                {
                    hasWonGold = true;
                }
                else if (val >= (i += width) && val < (i += width))
                {
                    hasWonRandom = true;
                }
                else if (val >= (i += width) && val < (i += width))
                {
                    hasWonEquip = true;
                }
                else if (val >= (i += width) && val < (i += width))
                {
                    hasWonConsumable = true;
                }
                else if (val >= (i += width) && val < (i += width))
                {
                    hasWonGold = true;
                }
                else if (val >= (i += width) && val < (i += width))
                {
                    hasWonRandom = true;
                }
                else if (val >= (i += width) && val < (i += width))
                {
                    hasWonGold = true;
                }

                // resultado
                ApplyAndShowResult(
                    hasWonGold,
                    hasWonConsumable,
                    hasWonEquip,
                    hasWonRandom);
            }
            catch (Exception ex)
            {
                this.Close(false);
                XQHelper.HandleCommonError(ex, this.Parent);
            }
        }

        /// <summary>
        /// Limpa o resultado atual
        /// </summary>
        private void CleanupResult()
        {
            // Removes every child of the result container with cleanup.
            this.resultContainer.RemoveAllChildrenWithCleanup(true);
        }

        /// <summary>
        /// Grants at most one prize, checked in the order gold, consumable, equipment; with no flag
        /// set it shows the won-nothing text. A random slice is first turned into one of the other
        /// flags and marks the prize as lucky.
        /// </summary>
        private void ApplyAndShowResult(
            bool hasWonGold,
            bool hasWonConsumable,
            bool hasWonEquip,
            bool hasWonRandom)
        {
            bool isLucky = false;

            this.CleanupResult();

            float width = this.resultContainer.ContentSize.Width;
            float height = this.resultContainer.ContentSize.Height;

            float x = this.resultContainer.ContentSize.Width / 2.0f;
            float y = this.resultContainer.ContentSize.Height / 2.0f;

            // random
            if (hasWonRandom)
            {
                isLucky = true;

                // By case: r of 3 or more gives gold, 2 a consumable and 1 equipment; any other
                // value leaves every flag false, so the result is nothing while isLucky stays
                // true.
                int r = XQGameContext.Rnd.Next(6);
                if (r >= 3)
                {
                    // gold
                    hasWonGold = true;
                }
                else if (r >= 2)
                {
                    // consumable
                    hasWonConsumable = true;
                }
                else if (r == 1)
                {
                    // equipment
                    hasWonEquip = true;
                }
            }

            // panel
            if (!(hasWonConsumable || hasWonEquip))
            {
                // The framed background is drawn only for gold or no prize; consumable and
                // equipment results use their own detail panels instead.
                CCSprite pnl = new CCSprite(UIHelper.CI("controls/pnl-large"));
                pnl.ScaleX = width / pnl.ContentSize.Width;
                pnl.ScaleY = height / pnl.ContentSize.Width;
                pnl.AnchorPoint = new CCPoint(0.5f, 0.5f);
                pnl.Position = new CCPoint(x, y);
                this.resultContainer.AddChild(pnl);
            }

            if (hasWonGold)
            {
                // gold reward
                int goldWon = (int)(goldPerSpin * GameMiniGameWheelDialog.WIN_GOLD_FACTOR);
                if (isLucky)
                {
                    goldWon = (int)(goldPerSpin * GameMiniGameWheelDialog.WIN_GOLD_FACTOR_SPECIAL);
                }
                // Gold is credited before it is displayed, and UpdatePlayerGold at the end of this
                // branch refreshes the balance label.
                XQContext.AddPlayerGold(goldWon);

                // The icon is 30% of the container wide and centred at 70% of its height; the
                // amount label hangs below it, its top edge half an icon plus 5% of the height
                // lower.
                width = this.resultContainer.ContentSize.Width * 0.3f;
                x = this.resultContainer.ContentSize.Width / 2.0f;
                y = this.resultContainer.ContentSize.Height * 0.7f;
                CCSprite prgold = new CCSprite(UIHelper.CI("controls/icon-gold"));
                prgold.Scale = width / prgold.ContentSize.Width;
                prgold.AnchorPoint = new CCPoint(0.5f, 0.5f);
                prgold.Position = new CCPoint(x, y);
                this.resultContainer.AddChild(prgold);

                // label
                y -= width / 2.0f;

                y -= this.resultContainer.ContentSize.Height * 0.05f;

                width = this.resultContainer.ContentSize.Width * 0.7f;
                height = this.resultContainer.ContentSize.Height * 0.17f;
                CCLabelBMFontFit lblValue = new CCLabelBMFontFit("+" + goldWon.ToString("#,##0"), "fonts/std-main-font-export.fnt", width, height);
                lblValue.AnchorPoint = new CCPoint(0.5f, 1.0f);
                lblValue.Position = new CCPoint(x, y);
                this.resultContainer.AddChild(lblValue);

                UpdatePlayerGold();
            }
            else if (hasWonConsumable)
            {
                // random consumable
                XQConsts.ItemCardTypes itemType =
                    CardsHelper.GetRandomConsumable();
                GameCardItem card =
                    new GameCardItem(itemType, 0);

                // The card goes into the hero's items when there is room and is otherwise dropped
                // on the level at the hero's row and column; it is displayed as won either way.
                if (Hero.HasSpaceForMoreItems())
                {
                    Hero.Items.Add(card);
                }
                else
                {
                    XQGameContext.Lvl.DropConsumableItem(
                        Hero.Row, Hero.Col, card);
                }

                // display item
                x = 0;
                y = this.resultContainer.ContentSize.Height;
                // width and height still hold the full container size here, and the panel is given
                // the point (0, container height).
                GameItemDetailsPanel itemDetail =
                    new GameItemDetailsPanel(width, height, x, y);
                itemDetail.SetCurrentItem(card, GameItemDetailsPanel.GameItemDetailsModes.WheelItem);
                this.resultContainer.AddChild(itemDetail);
            }
            else if (hasWonEquip)
            {
                // items
                bool hasWon1 = false;
                bool hasWon2 = false;
                bool hasWon3 = false;
                // hasWon1 always stays false; a normal equipment slice passes hasWon2 to
                // GetRandomDropEquipment and a lucky one passes hasWon3.
                if (!isLucky)
                {
                    hasWon2 = true;
                }
                else
                {
                    hasWon3 = true;
                }

                GameCardEquipment card = CardsHelper.GetRandomDropEquipment(
                    XQContext.Slot.LevelStatus.Equipments,
                    this.Hero.HeroType,
                    this.Hero.CharLevel,
                    hasWon1,
                    hasWon2,
                    hasWon3);

                // When no card comes back, nothing is added to the hero or shown in the container.
                if (card != null)
                {
                    XQContext.AddEquipment(
                        card,
                        this.Hero,
                        false);

                    // display
                    x = 0;
                    y = this.resultContainer.ContentSize.Height;
                    GameEquipmentDetailsPanel itemDetail =
                        new GameEquipmentDetailsPanel(
                            this.Hero,
                            width, height, x, y);
                    itemDetail.SetCurrentItem(
                        card,
                        GameEquipmentDetailsPanel.EquipmentDetailsModes.DisplayItem,
                        true);
                    this.resultContainer.AddChild(itemDetail);
                }
            }
            else
            {
                // no reward
                x = this.resultContainer.ContentSize.Width / 2.0f;
                // The won-nothing message is centred, 85% of the container wide and 15% tall.
                y = this.resultContainer.ContentSize.Height * 0.5f;
                width = this.resultContainer.ContentSize.Width * 0.85f;
                height = this.resultContainer.ContentSize.Height * 0.15f;
                CCLabelBMFontFit lbl = new CCLabelBMFontFit(XRes.gameWheelWonNothing, "fonts/std-main-font-export.fnt", width, height);
                lbl.AnchorPoint = new CCPoint(0.5f, 0.5f);
                lbl.Position = new CCPoint(x, y);
                this.resultContainer.AddChild(lbl);
            }


            // The container starts transparent and fades in over 0.6 s while scaling to 1.1 and
            // back to 1.0; its children fade with it because it cascades opacity.
            resultContainer.Opacity = 0;
            CCFadeIn fade = new CCFadeIn(0.6f);
            CCScaleTo biggerScale = new CCScaleTo(FADE_APPEAR_TIME_SEC, 1.1f);
            CCScaleTo normalScale = new CCScaleTo(FADE_APPEAR_TIME_SEC, 1.0f);
            CCSequence sequence = new CCSequence(biggerScale, normalScale);
            resultContainer.RunAction(new CCParallel(fade, sequence));

            // result sound
            if (hasWonConsumable || hasWonEquip || hasWonGold)
            {
                // The sound follows the final flags, so a random slice that rolled nothing plays
                // the negative effect.
                UIHelper.PlayEffect("sounds/sfx/sfx_positive");
            }
            else
            {
                UIHelper.PlayEffect("sounds/sfx/sfx_negative");
            }

        }

        private void EnableActions(bool enabled)
        {
            // Hides as well as disables the spin, close and title close buttons, so nothing can be
            // tapped while a spin runs.
            this.btnSpin.Visible = this.btnSpin.Enabled = enabled;
            this.btnClose.Visible = this.btnClose.Enabled = enabled;
            this.btnCloseDialog.Visible = this.btnCloseDialog.Enabled = enabled;
        }

        private void UpdatePlayerGold()
        {
            try
            {
                // Exceptions are swallowed, so a failed refresh leaves the previous text in place.
                this.playerGoldLabel.Text =
                    XQContext.Slot.LevelStatus.PlayerGold.ToString("#,##0");
            }
            catch { }
        }

        void btnClose_OnButtonTap(object sender)
        {
            // Has no effect while a spin is running, because of the Close override below.
            this.Close(false);
        }

        public override void Close(bool dialogResult)
        {
            // While a spin runs, Close does nothing, whether it comes from the close buttons or
            // the error handlers; the dialog can close only once SpinCompleted has cleared the
            // flag.
            if (!isSpinning) {
                base.Close(dialogResult);
            }
        }

    }
}
