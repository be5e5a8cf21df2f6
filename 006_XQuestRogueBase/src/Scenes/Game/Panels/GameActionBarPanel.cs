/*
 * A bar across the bottom of the window, 16% of its height, with buttons laid out right to left:
 * end turn, search, inventory, then up to four spell slots. Each button tap is passed on as one of
 * the panel's events, and a spell tap looks up its spell in shownSpells by slot index. The owner
 * sets the characters with SetCharacter1/SetCharacter2 and the turn with IsPlayerTurn. Those calls
 * rebuild the portraits, stats text and enabled buttons, and the enabled state depends only on
 * SelectedChar1.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Panels;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    /// <summary>
    /// The game's bottom action bar: the selected character's and the selected enemy's portraits (tap = character sheet),
    /// the castable spells and abilities, inventory, search and end turn, and the turns left when the level has a limit.
    /// </summary>
    public class GameActionBarPanel : CCNode
    {
        /// <summary>
        /// Caps both how many spell buttons are made and how many active spells are kept; any
        /// further active spells of a character get no button.
        /// </summary>
        private const int MAX_SPELL_BUTTONS = 4;

        public delegate void SpellTappedDelegate(GameCardSpell spell, int idx);
        public delegate void ActionTappedDelegate();
        public delegate void CharInfoTappedDelegate(LevelCharacter character);

        public event SpellTappedDelegate SpellTapped;
        public event ActionTappedDelegate InventoryTapped;
        public event ActionTappedDelegate SearchTapped;
        public event ActionTappedDelegate EndTurnTapped;
        public event CharInfoTappedDelegate CharInfoTapped;

        public LevelCharacter SelectedChar1 { get; private set; }
        public LevelCharacter SelectedChar2 { get; private set; }

        private readonly GameLayer gameLayer;
        private bool isPlayerTurn;

        private CDControlButton btnInventory;
        private CDControlButton btnSearch;
        private CDControlButton btnEndTurn;
        private readonly List<CDControlButton> spellButtons = new List<CDControlButton>();
        /// <summary>
        /// Kept parallel to spellButtons: slot i shows shownSpells[i]. It is rebuilt on every
        /// UpdateEnabledActions call.
        /// </summary>
        private readonly List<GameCardSpell> shownSpells = new List<GameCardSpell>();
        private CharIconPanel char1Panel;
        private CharIconPanel char2Panel;
        private CCLabelBMFontFit char1StatsLabel;
        private CCLabelBMFontFit char2StatsLabel;
        private CCLabelBMFontFit turnsLabel;

        private float barHeight;
        private float buttonSize;

        public GameActionBarPanel(GameLayer gameLayer)
        {
            this.gameLayer = gameLayer;
            CreateContents();
        }

        /// <summary>
        /// The setter always recomputes the enabled buttons, even when the value does not change.
        /// </summary>
        public bool IsPlayerTurn
        {
            get { return isPlayerTurn; }
            set
            {
                isPlayerTurn = value;
                UpdateEnabledActions();
            }
        }

        private void CreateContents()
        {
            CCSize sz = CCDirector.SharedDirector.WinSize;
            // Example with an 800x480 window: barHeight 76.8 and buttonSize 61.44. End turn sits
            // at x 763.136, and each next button is 64.512 further left: search 698.624, inventory
            // 634.112, spells 569.6 down to 376.064.
            barHeight = sz.Height * 0.16f;
            buttonSize = barHeight * 0.8f;
            ContentSize = new CCSize(sz.Width, barHeight);
            AnchorPoint = new CCPoint(0, 0);
            Position = new CCPoint(0, 0);

            float y = barHeight / 2f;
            float x = sz.Width - buttonSize * 0.6f;

            btnEndTurn = UIHelper.CreateSquareSizeButton("game/controls/game-action-endturn", buttonSize, x, y);
            btnEndTurn.OnButtonTap += delegate(object sender) { if (EndTurnTapped != null) EndTurnTapped(); };
            AddChild(btnEndTurn);

            x -= buttonSize * 1.05f;
            btnSearch = UIHelper.CreateSquareSizeButton("game/controls/game-action-search", buttonSize, x, y);
            btnSearch.OnButtonTap += delegate(object sender) { if (SearchTapped != null) SearchTapped(); };
            AddChild(btnSearch);

            x -= buttonSize * 1.05f;
            btnInventory = UIHelper.CreateSquareSizeButton("game/controls/game-action-inventory", buttonSize, x, y);
            btnInventory.OnButtonTap += delegate(object sender) { if (InventoryTapped != null) InventoryTapped(); };
            AddChild(btnInventory);

            for (int i = 0; i < MAX_SPELL_BUTTONS; i++)
            {
                x -= buttonSize * 1.05f;
                // A for loop shares one variable across iterations, so each handler needs its own
                // copy; without it every spell button would see i == 4.
                int idx = i;
                CDControlButton btnSpell = UIHelper.CreateSquareSizeButton("game/controls/game-action-spell", buttonSize, x, y);
                btnSpell.OnButtonTap += delegate(object sender)
                {
                    // The guard keeps a tap on a slot beyond the current spell list from indexing
                    // past its end.
                    if (SpellTapped != null && idx < shownSpells.Count)
                        SpellTapped(shownSpells[idx], idx);
                };
                // Spell slots start hidden and disabled until UpdateEnabledActions fills them.
                btnSpell.Visible = btnSpell.Enabled = false;
                spellButtons.Add(btnSpell);
                AddChild(btnSpell);
            }

            // Sits just above the bar, bottom-centred, and stays hidden until UpdateTurnsLimit
            // gets a positive limit.
            turnsLabel = new CCLabelBMFontFit(" ", XQConsts.FONT_SINGLE_LINE, sz.Width * 0.2f, barHeight * 0.25f);
            turnsLabel.AnchorPoint = new CCPoint(0.5f, 0f);
            turnsLabel.Position = new CCPoint(sz.Width / 2f, barHeight * 1.05f);
            turnsLabel.Visible = false;
            AddChild(turnsLabel);

            // The stats labels sit to the right of their portraits: the portraits are centred at
            // 0.5 and 3.1 bar heights, the labels start at 1.0 and 3.6.
            char1StatsLabel = new CCLabelBMFontFit(" ", XQConsts.FONT_SINGLE_LINE, barHeight * 1.6f, barHeight * 0.22f);
            char1StatsLabel.AnchorPoint = new CCPoint(0f, 0f);
            char1StatsLabel.Position = new CCPoint(barHeight * 1.0f, barHeight * 0.1f);
            AddChild(char1StatsLabel);

            char2StatsLabel = new CCLabelBMFontFit(" ", XQConsts.FONT_SINGLE_LINE, barHeight * 1.6f, barHeight * 0.22f);
            char2StatsLabel.AnchorPoint = new CCPoint(0f, 0f);
            char2StatsLabel.Position = new CCPoint(barHeight * 3.6f, barHeight * 0.1f);
            AddChild(char2StatsLabel);
        }

        #region Characters
        /// <summary>
        /// Only the first character drives which actions are enabled, so only this setter refreshes
        /// them. Passing null removes the portrait and blanks the stats.
        /// </summary>
        public void SetCharacter1(LevelCharacter character)
        {
            SelectedChar1 = character;
            char1Panel = ReplacePortrait(char1Panel, character, 1, barHeight * 0.5f);
            UpdateCharsStats();
            UpdateEnabledActions();
        }

        public void SetCharacter2(LevelCharacter character)
        {
            SelectedChar2 = character;
            char2Panel = ReplacePortrait(char2Panel, character, 2, barHeight * 3.1f);
            UpdateCharsStats();
        }

        /// <summary>
        /// The old portrait's handler is detached before the panel is removed, so it no longer
        /// raises taps. For a null character this returns null, which the caller stores as the
        /// current panel.
        /// </summary>
        private CharIconPanel ReplacePortrait(CharIconPanel panel, LevelCharacter character, int idx, float x)
        {
            if (panel != null)
            {
                panel.CharIconTapped -= charPanel_CharIconTapped;
                panel.RemoveFromParentAndCleanup(true);
            }
            if (character == null)
                return null;

            float size = barHeight * 0.85f;
            CharIconPanel newPanel = new CharIconPanel(character, idx, true, true, false, false, false, new CCSize(size, size), false);
            newPanel.Position = new CCPoint(x, barHeight / 2f);
            newPanel.CharIconTapped += charPanel_CharIconTapped;
            AddChild(newPanel);
            return newPanel;
        }

        /// <summary>
        /// Only the character is passed on; the sender and slot index are dropped.
        /// </summary>
        private void charPanel_CharIconTapped(CharIconPanel sender, LevelCharacter item, int idx)
        {
            if (CharInfoTapped != null)
                CharInfoTapped(item);
        }

        public void UpdateCharsStats()
        {
            char1StatsLabel.Text = GetStatsText(SelectedChar1);
            char2StatsLabel.Text = GetStatsText(SelectedChar2);
        }

        /// <summary>
        /// Example: "HP 12/20  MP 3/5". With no character it returns a single space.
        /// </summary>
        private static string GetStatsText(LevelCharacter character)
        {
            if (character == null)
                return " ";
            return "HP " + character.CurrentHealthPoints + "/" + character.GetMaxHealthPoints()
                + "  MP " + character.CurrentMagicPoints + "/" + character.GetMaxMagicPoints();
        }
        #endregion

        #region Actions
        public void UpdateEnabledActions()
        {
            LevelCharacter character = SelectedChar1;
            // Search, inventory and spells need the player's turn and a selected, playing,
            // non-monster character; end turn needs only the player's turn. When canAct is true
            // the character is non-null, so the calls below are reached only then.
            bool canAct = isPlayerTurn && character != null && character.IsPlaying && !character.IsMonster;

            btnEndTurn.Enabled = isPlayerTurn;
            btnSearch.Enabled = canAct && character.IsSearchAllowed();
            btnInventory.Enabled = canAct && (character.IsHero || character.IsMercenary);

            // Keeps the first four non-passive spells in the character's order, and still lists
            // them when actions are disabled.
            shownSpells.Clear();
            if (character != null && character.Spells != null)
            {
                foreach (GameCardSpell spell in character.Spells)
                {
                    if (!spell.IsPassiveAbility && shownSpells.Count < MAX_SPELL_BUTTONS)
                        shownSpells.Add(spell);
                }
            }
            for (int i = 0; i < spellButtons.Count; i++)
            {
                bool shown = i < shownSpells.Count;
                spellButtons[i].Visible = shown;
                // The && chain reads shownSpells[i] only when i is inside the list, and the cast
                // checks run only when canAct holds.
                spellButtons[i].Enabled = shown && canAct && shownSpells[i].IsCastableInGame(character) && character.IsCastSpellAllowed();
            }

            UpdateCharsStats();
        }

        /// <summary>
        /// Example: current 7, limit 10 gives "3 / 10"; current 12 gives "0 / 10". A limit of 0
        /// hides the label, though its text is still set.
        /// </summary>
        public void UpdateTurnsLimit(int currentTurn, int turnsLimit)
        {
            turnsLabel.Visible = turnsLimit > 0;
            turnsLabel.Text = Math.Max(0, turnsLimit - currentTurn) + " / " + turnsLimit;
        }
        #endregion
    }
}
