/*
 * Shows four on/off switches for fast combats, fast movement, music and sound, each started from
 * the current XQContext.Settings value. CreateContent builds the switches and lays them out in
 * rows using their tag number. Every switch reports to valueChanged, which writes the new value
 * back to the settings and saves them. The music switch also starts or stops playback through the
 * parent MainLayer. IsTouchInsideDialog counts touches on any switch as inside the dialog.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Main;

namespace Zenvodor.XQuest2Base.Scenes.Main
{
    public class SettingsDialog : ConfirmDialog
    {
        /// <summary>
        /// Each tag is both the switch's row index in CreateSwitch and its identity in
        /// valueChanged, so the tags must stay distinct and start at 0.
        /// </summary>
        private const int TAG_FAST_COMBATS = 0;
        private const int TAG_FAST_MOVE = 1;
        private const int TAG_MUSIC = 2;
        private const int TAG_SOUND = 3;

        private CCControlSwitch swtFastCombats;
        private CCControlSwitch swtFastMovements;
        private CCControlSwitch swtSound;
        private CCControlSwitch swtMusic;

        private MainLayer parent;

        public SettingsDialog(MainLayer parent)
            : base(null, 25, true)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Adds the switch areas to the base hit test. The null checks cover touches that arrive
        /// before CreateContent has built the switches.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            if (base.IsTouchInsideDialog(touch))
            {
                return true;
            }
            else if (swtFastCombats != null && swtFastCombats.IsTouchInside(touch) == true)
            {
                return true;
            }
            else if (swtFastMovements != null && swtFastMovements.IsTouchInside(touch) == true)
            {
                return true;
            }
            else if (swtMusic != null && swtMusic.IsTouchInside(touch) == true)
            {
                return true;
            }
            else if (swtSound != null && swtSound.IsTouchInside(touch) == true)
            {
                return true;
            }
            return false;
        }

        protected override void CreateContent()
        {
            base.CreateContent();

            // Rows are ordered by tag: fast combats first, then fast movement, music and sound.
            swtFastCombats = CreateSwitch(XQuest2Base.Res.Strings.XRes.settingsFastCombats, TAG_FAST_COMBATS, XQContext.Settings.IsFastCombats);
            swtFastMovements = CreateSwitch(XQuest2Base.Res.Strings.XRes.settingsFastMovement, TAG_FAST_MOVE, XQContext.Settings.IsFastMovements);
            swtMusic = CreateSwitch(XQuest2Base.Res.Strings.XRes.settingsMusic, TAG_MUSIC, XQContext.Settings.IsMusicOn);
            swtSound = CreateSwitch(XQuest2Base.Res.Strings.XRes.settingsSfx, TAG_SOUND, XQContext.Settings.IsSoundOn);
        }

        private CCControlSwitch CreateSwitch(string label, int idx, bool isOn)
        {
            return CreateSwitch(label, idx, isOn, null, null);
        }

        /// <summary>
        /// The row position comes from the panel size and the tag. For a panel 500 high: paddingY
        /// is 110, rowMargin 30 and labelH 30, so the label tops fall at 390, 330, 270 and 210 for
        /// tags 0 to 3.
        /// </summary>
        private CCControlSwitch CreateSwitch(string label, int idx, bool isOn, string lblOn, string lblOff)
        {
            var winW = DialogPanel.ContentSize.Width;
            var winH = DialogPanel.ContentSize.Height;

            var paddingX = winW * 0.15f;
            var paddingY = winH * 0.22f;
            var rowMargin = winH * 0.06f;

            var labelW = winW * 0.6f;
            var labelH = winH * 0.06f;
            var switchH = labelH * 1.2f;

            var posX = paddingX;
            var posY = winH - paddingY;
            posY -= (rowMargin + labelH) * idx;

            var lbl = new CCLabelBMFontFit(label, "fonts/std-main-font-export.fnt", labelW, labelH);
            lbl.AnchorPoint = new CCPoint(0, 1);
            lbl.Position = new CCPoint(posX, posY);
            lbl.Color = new CCColor3B(0, 0, 0);
            DialogPanel.AddChild(lbl);

            var ctrl = new CCControlSwitch(
                new CCSprite("extensions/switch-mask"),
                new CCSprite("extensions/switch-on"),
                new CCSprite("extensions/switch-off"),
                new CCSprite("extensions/switch-thumb"));

            // Scales the switch so that its height is 1.2 times the label height, whatever the
            // sprite size.
            ctrl.Scale = switchH / ctrl.ContentSize.Height;
            ctrl.AnchorPoint = new CCPoint(0.5f, 0.5f);

            // The label is anchored at its top-left corner, so half its height below posY is its
            // vertical middle. The centre-anchored switch is placed there with its right edge
            // paddingX in from the panel edge.
            var ctrlY = posY - lbl.ContentSizeInPixels.Height / 2;
            var ctrlX = winW - paddingX - ctrl.ContentSizeInPixels.Width / 2;

            ctrl.Position = new CCPoint(ctrlX, ctrlY);
            // The tag is the only thing valueChanged uses to tell the switches apart.
            ctrl.Tag = idx;
            ctrl.SetOn(isOn);

            ctrl.AddTargetWithActionForControlEvents(this, valueChanged, CCControlEvent.ValueChanged);
            DialogPanel.AddChild(ctrl);

            return ctrl;
        }

        /// <summary>
        /// Generic method for all switches.
        /// We look at the object tag in order to determine to which switch it refers
        /// </summary>
        public void valueChanged(object sender, CCControlEvent controlEvent)
        {
            try
            {
                // One save follows every change, so each toggle is stored on its own. Any
                // exception, including one from the cast or from Save, is caught and dropped.
                CCControlSwitch ctrl = (CCControlSwitch)sender;
                if (ctrl.Tag == TAG_FAST_COMBATS)
                {
                    XQContext.Settings.IsFastCombats = ctrl.IsOn();
                }
                else if (ctrl.Tag == TAG_FAST_MOVE)
                {
                    XQContext.Settings.IsFastMovements = ctrl.IsOn();
                }
                else if (ctrl.Tag == TAG_MUSIC)
                {
                    XQContext.Settings.IsMusicOn = ctrl.IsOn();
                    // Music takes effect at once through the parent layer; the other settings are
                    // only stored.
                    if (XQContext.Settings.IsMusicOn)
                    {
                        parent.MusicPlay();
                    }
                    else
                    {
                        parent.MusicStop();
                    }
                }
                else if (ctrl.Tag == TAG_SOUND)
                {
                    XQContext.Settings.IsSoundOn = ctrl.IsOn();
                }
                XQContext.Settings.Save();
            }
            catch
            {
            }
        }
    }
}
