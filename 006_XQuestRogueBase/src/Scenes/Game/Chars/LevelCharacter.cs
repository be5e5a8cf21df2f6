/*
 * Models one character on a tile grid, keeping its stats, its cards and its per-turn action
 * counters, and drawing it as a cocos2d node tree inside Container: highlight, radial HP bar, an
 * 8-frame walk sprite and, on the hero side, attack and move icons. Subclasses supply names,
 * sounds, images and the default weapon and armor, while the shared code works out every derived
 * value by walking Equipments, the cloned effect cards in ItemEffects and SpellEffects, and the
 * passive Spells. A character is typically restored with Init, filled for play with
 * InitForNewGame, drawn with InitAsset, and driven by BeginTurn, the SetHas* action methods and
 * EndTurn. Movement runs as a chain of CCMoveTo steps that raises LocationChanged per tile and
 * MovementCompleted at the end, and PrepareForSave strips the per-level state. The HP and
 * action-counter properties push their changes into the HP bar and icons, so they should be set
 * through the properties, not the backing fields.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Microsoft.Xna.Framework;
using System.Linq;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Scenes.Game.Panels;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;
using Newtonsoft.Json;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Chars
{
    /// <summary>
    /// Hero and Enemy are the concrete kinds this code tests for. Two characters are equal when
    /// their CharId strings match, whatever their other state.
    /// </summary>
    public abstract class LevelCharacter
    {
        /// <summary>
        /// Idle and Moving count as still playing (IsPlaying, IsMoving). Kill sets Dead and
        /// ExitDungeon sets Exited. BeginTurn and PrepareForSave can put a character back to Idle.
        /// </summary>
        public enum CharStatuses
        {
            Idle = 0,
            Moving,
            Dead,
            Exited
        }

        /// <summary>
        /// Multiplies the tile width when sizing the highlight. At 1 the highlight spans exactly
        /// one tile width.
        /// </summary>
        private const float HIGHLIGHT_SCALE = 1f;

        /// <summary>
        /// Draw order of the children inside Container, where a higher value is drawn on top:
        /// highlight at the bottom, then the HP bar, the walk sprite, the action icons, effect
        /// panels, and floating texts above everything.
        /// </summary>
        private const int ZORDER_HIGHLIGHT = 1;
        private const int ZORDER_HPBAR = 2;
        private const int ZORDER_SPRITE = 6;
        private const int ZORDER_ACTIONS = 10;
        private const int ZORDER_EFFECTS = 15;
        private const int ZORDER_TEXTS = 16;


        public delegate void LevelCharacterDelegate(LevelCharacter character);
        /// <summary>
        /// The bool result lets a listener stop a walk: when it returns false,
        /// ContinueCharacterMovement clears the rest of the path, so the tile just entered becomes
        /// the last one.
        /// </summary>
        public delegate bool LocationChangedDelegate(LevelCharacter character, int prevRow, int prevCol);

        /// <summary>
        /// Backing fields for the two events. ContinueCharacterMovement invokes them directly after
        /// a null check.
        /// </summary>
        private LevelCharacter.LevelCharacterDelegate _endMovementDelegate;
        private LevelCharacter.LocationChangedDelegate _locationChangedDelegate;


        /// <summary>
        /// Public and not marked ignored, so it is part of the saved state. Use IsPlaying rather
        /// than comparing it by hand when Idle and Moving should both count.
        /// </summary>
        public CharStatuses Status;

        /// <summary>
        /// Set to a new GUID string by the constructor. It is not marked ignored, so a deserialized
        /// character carries its saved id, and Equals relies on it.
        /// </summary>
        public string CharId;

        /// <summary>
        /// Only these two flags decide IsMonster: a character with neither set is treated as a
        /// monster by the dice, kill and stats code. IsMercenary and the other flags play no part
        /// in that test.
        /// </summary>
        public bool IsHero;
        public bool IsHeroCreature;
        public string EvokerCharId;

        /// <summary>
        /// Target angle of the last rotation started by RotateCharacter. It is saved, and InitAsset
        /// reapplies it to the walk sprite and HP bar when it is non-zero. PrepareForSave and
        /// InitForNewGame reset it to 0.
        /// </summary>
        public float SpriteRotation;
        /// <summary>
        /// The display fields below are never persisted. InitAsset rebuilds them, and until it runs
        /// they are null, which is why the UI helpers check for null before touching them.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        public CCNodeRGBA Container;
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        public CCSprite WalkSprite;
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        protected CCRepeatForever walkAnimation;
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        protected CharHpRadialBar hpBar;
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        protected CCSprite highlightSprite;
        /// <summary>
        /// Id of the looping steps sound, where 0 means none is tracked. StopStepsSfx stops the
        /// sound and resets the id to 0, while PauseSoundEffects stops it but keeps the id so
        /// ResumeSoundEffects knows to restart the loop.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        protected int StepsSfxId;
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        protected CCSprite actionAttackSprite, actionMoveSprite;


        public int CharLevel;
        public string Name;
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        public string Description;
        /// <summary>
        /// Fields marked ignored here are neither written nor read back by the XML or JSON
        /// serializers, so after loading they keep whatever the constructor or later code sets.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        public int XPPerKill;
        public int GoldPerKill;
        public int BaseHealthPoints;
        public int BaseMagicPoints;
        public int BaseMovePoints;
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        public int BaseDisarmTrapsDiceCount;
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        public int BaseSpellSlotsCount;
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        public int BaseMaxItemsCount;

        /// <summary>
        /// Private backing fields are not serialized themselves. Their public properties are, so
        /// loading a character goes through the setters, which is harmless before InitAsset because
        /// those setters check their visuals for null.
        /// </summary>
        private int _currentHealthPoints;
        private int _currentMagicPoints;
        public int Row;
        public int Col;
        public bool IsRemovedFromLevel;

        /// <summary>
        /// Backing fields for the three action-state properties. Their setters refresh the attack
        /// and move icons, so assigning the fields directly would leave the icons out of date.
        /// </summary>
        private int _currentAttackOrSearchActions;
        private int _currentMovementSteps;
        private bool _hasCompletedMovement;

        /// <summary>
        /// Plain field: item uses have their own pool, separate from attack/search actions, and
        /// changing it refreshes no icon.
        /// </summary>
        public int CurrentItemActions;

        /// <summary>
        /// HasMoved is set as soon as a walk starts. If it is already set, an attack or search, or
        /// a spell cast without allowMoreMovements, ends the remaining movement. isSkippingNextTurn
        /// is set by Stun, read by IsTurnSkipped and cleared by EndTurn.
        /// </summary>
        public bool HasMoved;
        public bool isSkippingNextTurn;

        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        private bool _isSelected;
        public bool IsBoss;

        // Rogue: enemies strength tables, mercenaries, captains and transformations
        public int StrengthGroup;
        public int StrengthLevel;
        public int SpellSlotsCount;
        /// <summary>
        /// Together with IsBoss, these flags pick the portrait frame colour in GetIconBgColor.
        /// </summary>
        public bool IsMercenary;
        public bool IsEnemyCaptain;
        public bool IsTransformed;

        /// <summary>
        /// Cards the character owns. Equipment bonuses and passive spells are summed from these
        /// lists each time a max or dice value is asked for, so nothing is cached.
        /// </summary>
        public List<GameCardItem> Items;
        public List<GameCardSpell> Spells;
        public List<GameCardEquipment> Equipments;
        /// <summary>
        /// Active effects. AddItemEffects and AddSpellEffects store clones, so BeginTurn and
        /// IsDefendingAttack can count the turn and charge fields down on these copies without
        /// touching the cards in Items or Spells.
        /// </summary>
        public List<GameCardItem> ItemEffects;
        public List<GameCardSpell> SpellEffects;
        
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        protected List<int[]> movingPath;
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        protected float movementTimeSec;


        /// <summary>
        /// Hooks each subclass must provide. GetDefaultAttackWeapon and GetDefaultDefenseArmor are
        /// called every time default gear is needed, and AddDefaultEquipment adds the returned
        /// object straight into the list it is given.
        /// </summary>
        protected abstract string GetCharacterName();
        protected abstract string GetCharacterDescription();
        protected abstract string GetSoundFile(bool isHurt);
        public abstract string GetIconFile();
        public abstract string GetImageFile();
        public abstract string GetWalkAnimationFile();
        protected abstract GameCardEquipment GetDefaultAttackWeapon();
        protected abstract GameCardEquipment GetDefaultDefenseArmor();
        protected abstract void AddFixedSpells();

        /// <summary>
        /// Lock-free add and remove: each pass reads the current delegate, builds the combined or
        /// reduced one, and CompareExchange stores it only if the field still holds the value that
        /// was read. Otherwise the loop retries with the newer value, so two subscribers racing
        /// cannot overwrite each other.
        /// </summary>
        public event LevelCharacter.LevelCharacterDelegate MovementCompleted
        {
            add
            {
                LevelCharacter.LevelCharacterDelegate characterDelegate = this._endMovementDelegate;
                LevelCharacter.LevelCharacterDelegate characterDelegate2;
                do
                {
                    characterDelegate2 = characterDelegate;
                    LevelCharacter.LevelCharacterDelegate value2 = (LevelCharacter.LevelCharacterDelegate)Delegate.Combine(characterDelegate2, value);
                    characterDelegate = System.Threading.Interlocked.CompareExchange<LevelCharacter.LevelCharacterDelegate>(ref this._endMovementDelegate, value2, characterDelegate2);
                }
                while (characterDelegate != characterDelegate2);
            }
            remove
            {
                LevelCharacter.LevelCharacterDelegate characterDelegate = this._endMovementDelegate;
                LevelCharacter.LevelCharacterDelegate characterDelegate2;
                do
                {
                    characterDelegate2 = characterDelegate;
                    LevelCharacter.LevelCharacterDelegate value2 = (LevelCharacter.LevelCharacterDelegate)Delegate.Remove(characterDelegate2, value);
                    characterDelegate = System.Threading.Interlocked.CompareExchange<LevelCharacter.LevelCharacterDelegate>(ref this._endMovementDelegate, value2, characterDelegate2);
                }
                while (characterDelegate != characterDelegate2);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop as MovementCompleted, applied to the per-tile location
        /// listener.
        /// </summary>
        public event LevelCharacter.LocationChangedDelegate LocationChanged
        {
            add
            {
                LevelCharacter.LocationChangedDelegate characterDelegate = this._locationChangedDelegate;
                LevelCharacter.LocationChangedDelegate characterDelegate2;
                do
                {
                    characterDelegate2 = characterDelegate;
                    LevelCharacter.LocationChangedDelegate value2 = (LevelCharacter.LocationChangedDelegate)Delegate.Combine(characterDelegate2, value);
                    characterDelegate = System.Threading.Interlocked.CompareExchange<LevelCharacter.LocationChangedDelegate>(ref this._locationChangedDelegate, value2, characterDelegate2);
                }
                while (characterDelegate != characterDelegate2);
            }
            remove
            {
                LevelCharacter.LocationChangedDelegate characterDelegate = this._locationChangedDelegate;
                LevelCharacter.LocationChangedDelegate characterDelegate2;
                do
                {
                    characterDelegate2 = characterDelegate;
                    LevelCharacter.LocationChangedDelegate value2 = (LevelCharacter.LocationChangedDelegate)Delegate.Remove(characterDelegate2, value);
                    characterDelegate = System.Threading.Interlocked.CompareExchange<LevelCharacter.LocationChangedDelegate>(ref this._locationChangedDelegate, value2, characterDelegate2);
                }
                while (characterDelegate != characterDelegate2);
            }
        }

        /// <summary>
        /// The setter does not clamp. RemoveHealthPoints keeps the value at 0 or more and
        /// IncreaseCurrentHealthPoints keeps it at the maximum or less. Every assignment is pushed
        /// to the HP bar.
        /// </summary>
        public int CurrentHealthPoints
        {
            get
            {
                return this._currentHealthPoints;
            }
            set
            {
                this._currentHealthPoints = value;
                this.UpdateHpBar();
            }
        }

        /// <summary>
        /// Unlike health, magic has no on-screen bar, so the setter only stores the value.
        /// </summary>
        public int CurrentMagicPoints
        {
            get
            {
                return this._currentMagicPoints;
            }
            set
            {
                this._currentMagicPoints = value;
            }
        }

        /// <summary>
        /// True for every character that is neither a hero nor a hero creature. The dice code casts
        /// such a target to Enemy, so any monster used as an attack target or attacker is expected
        /// to be an Enemy.
        /// </summary>
        public bool IsMonster
        {
            get
            {
                return !this.IsHero && !this.IsHeroCreature;
            }
        }

        /// <summary>
        /// All three action-state setters below call UpdateActionsIcons, so the attack and move
        /// icons follow the counters at once.
        /// </summary>
        public int CurrentAttackOrSearchActions
        {
            get
            {
                return this._currentAttackOrSearchActions;
            }
            set
            {
                this._currentAttackOrSearchActions = value;
                UpdateActionsIcons();
            }
        }
        public int CurrentMovementSteps
        {
            get
            {
                return this._currentMovementSteps;
            }
            set
            {
                this._currentMovementSteps = value;
                UpdateActionsIcons();
            }
        }
        public bool HasCompletedMovement
        {
            get
            {
                return this._hasCompletedMovement;
            }
            set
            {
                this._hasCompletedMovement = value;
                UpdateActionsIcons();
            }
        }


        /// <summary>
        /// A fresh GUID and empty lists make a new character usable straight away. Init recreates
        /// any list that deserialization leaves null.
        /// </summary>
        public LevelCharacter()
        {
            CharId = Guid.NewGuid().ToString();
            Status = CharStatuses.Idle;

            Items = new List<GameCardItem>();
            Spells = new List<GameCardSpell>();
            Equipments = new List<GameCardEquipment>();
            ItemEffects = new List<GameCardItem>();
            SpellEffects = new List<GameCardSpell>();
        }

        public bool IsPlaying
        {
            get
            {
                return (Status == CharStatuses.Idle || Status == CharStatuses.Moving);
            }
        }

        /// <summary>
        /// Showing the highlight only works once InitAsset has created it. Deselecting also stops
        /// the looping steps sound, even if a walk is still running.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                _isSelected = value;
                if (this.highlightSprite != null)
                {
                    this.highlightSprite.Visible = _isSelected;
                }

                if (!this._isSelected)
                {
                    StopStepsSfx();
                }
            }
        }

        /// <summary>
        /// Name and Description are filled from the subclass only when empty, so a saved Name
        /// survives a reload, while Description, being ignored by the serializers, is refilled each
        /// time. The method then recreates any null card list and calls Init on each card in all
        /// five lists.
        /// </summary>
        public virtual void Init()
        {
            if (string.IsNullOrEmpty(Name))
            {
                Name = GetCharacterName();
            }
            if (string.IsNullOrEmpty(Description))
            {
                Description = GetCharacterDescription();
            }

            if (Items == null)
                Items = new List<GameCardItem>();
            if (Spells == null)
                Spells = new List<GameCardSpell>();
            if (Equipments == null)
                Equipments = new List<GameCardEquipment>();
            if (ItemEffects == null)
                ItemEffects = new List<GameCardItem>();
            if (SpellEffects == null)
                SpellEffects = new List<GameCardSpell>();

            foreach (GameCardItem item in Items)
            {
                item.Init();
            }
            foreach (GameCardSpell spell in Spells)
            {
                spell.Init();
            }
            foreach (GameCardEquipment equip in Equipments)
            {
                equip.Init();
            }
            foreach (GameCardItem itemEffect in ItemEffects)
            {
                itemEffect.Init();
            }
            foreach (GameCardSpell spellEffect in SpellEffects)
            {
                spellEffect.Init();
            }
        }

        /// <summary>
        /// Row and Col must be set before this runs, because the container is placed on that tile.
        /// Children use negative y values, so the container's position acts as the tile's top-left
        /// corner. Container is replaced on each call, but WalkSprite is only built while it is
        /// null, so RefreshWalkSprite clears it first.
        /// </summary>
        public virtual void InitAsset()
        {
            CCRect tileLocation = LevelHelper.GetCharacterLocation(Row, Col);

            Container = new CCNodeRGBA();
            Container.CascadeOpacityEnabled = true;
            Container.ContentSize = new CCSize(tileLocation.Size.Width, tileLocation.Size.Height);
            Container.Position = new CCPoint(tileLocation.Origin.X, tileLocation.Origin.Y);
            // Monsters start hidden, and other code is expected to make them visible. Hero-side
            // characters show at once.
            Container.Visible = !IsMonster; // the enemies show up only when... just that, the enemy sees the hero

            //add the highlight
            highlightSprite = new CCSprite(UIHelper.CI("game/controls/tl_char_highlight"));
            // Scales the highlight to the tile width, then shifts it up and left by half the gap
            // between the texture's unscaled pixel width and the tile width. For example, a
            // 128-pixel texture on a 100-wide tile gives diff 14 and position (-14, 14), with the
            // anchor at the top-left corner.
            highlightSprite.Scale = tileLocation.Size.Width * HIGHLIGHT_SCALE / this.highlightSprite.ContentSize.Width;
            var diff = (this.highlightSprite.ContentSizeInPixels.Width - tileLocation.Size.Width) / 2f;
            this.highlightSprite.Position = new CCPoint(-diff, diff);
            this.highlightSprite.AnchorPoint = new CCPoint(0f, 1f);
            this.highlightSprite.Opacity = 160;
            this.highlightSprite.Visible = false;
            Container.AddChild(this.highlightSprite, ZORDER_HIGHLIGHT);

            //add the health bar
            float radiusHp = tileLocation.Size.Width * 0.90f;
            float xRadiusHp = tileLocation.Size.Width / 2f;
            float yRadiusHp = -tileLocation.Size.Height / 2f;
            // Colour precedence: a hero gets the hero colour, a hero creature its own, and any
            // other character the enemy colour.
            CharHpRadialBar.CharHpRadialBarColors colorType = CharHpRadialBar.CharHpRadialBarColors.Enemy;
            if (this.IsHero)
                colorType = CharHpRadialBar.CharHpRadialBarColors.Hero;
            else if (this.IsHeroCreature)
                colorType = CharHpRadialBar.CharHpRadialBarColors.HeroCreature;
            // The bar starts with the current HP and the equipment-adjusted maximum. Later changes
            // reach it through UpdateHpBar and UpdateHpBarMax.
            this.hpBar = new CharHpRadialBar(radiusHp, xRadiusHp, yRadiusHp, colorType, this.CurrentHealthPoints, GetMaxHealthPoints());
            Container.AddChild(this.hpBar, ZORDER_HPBAR);

            //the walking player image
            CCSprite walkFrames = new CCSprite(UIHelper.CI(GetWalkAnimationFile()));
            CCTexture2D walkTexture = walkFrames.Texture;
            int walkCount = 8;
            float walkWidth = walkFrames.ContentSize.Width / walkCount;
            float walkHeight = walkFrames.ContentSize.Height;

            List<CCSpriteFrame> frames = new List<CCSpriteFrame>(walkCount);

            for (int i = 0; i < walkCount; ++i)
            {
                CCSpriteFrame frame = new CCSpriteFrame(walkTexture, new CCRect(
                    walkFrames.TextureRect.MinX + i * walkWidth, walkFrames.TextureRect.MinY,
                    walkWidth, walkHeight));

                frames.Add(frame);

                if (WalkSprite == null)
                {
                    WalkSprite = new CCSprite(frame);
                }
            }

            // Scales the sprite to the tile width and centres it on the tile, so the rotations
            // applied later turn it about its middle.
            WalkSprite.Scale = tileLocation.Size.Width / WalkSprite.ContentSize.Width;
            WalkSprite.AnchorPoint = new CCPoint(.5f, .5f);
            WalkSprite.Position = new CCPoint(tileLocation.Size.Width / 2, -tileLocation.Size.Height / 2);
            Container.AddChild(this.WalkSprite, ZORDER_SPRITE);

            // At 0.1 s per frame the 8-frame cycle lasts 0.8 s. The single CCRepeatForever is kept
            // and rerun by MoveCharacter, then stopped when the path ends.
            var animation = new CCAnimation(frames, .1f);
            CCAnimate animate = new CCAnimate(animation);
            this.walkAnimation = new CCRepeatForever(animate);

            // Restores the facing from a saved or earlier rotation, since a newly built sprite
            // starts at 0.
            if (this.SpriteRotation != 0f)
            {
                this.WalkSprite.Rotation = this.SpriteRotation;
                this.hpBar.Rotation = this.SpriteRotation;
            }

            //add icon for showing hero attack or move
            //use the percents: .22f, .49f, .51f in width
            float ptXRadiusHpBar, ptXRadius, ptYRadius;

            // Icon layout for hero-side characters on a tile of width w and height h: each icon is
            // 0.22w wide, the attack icon starts at 0.27w (0.49w - 0.22w) and the move icon at
            // 0.51w, with their tops at -h + 0.209w. On a 100 x 100 tile the icons span x 27-49
            // and 51-73, with tops at y -79.1.
            if (IsHero || IsHeroCreature)
            {
                ptXRadiusHpBar = tileLocation.Size.Width * 0.22f;
                ptXRadius = (tileLocation.Size.Width * 0.49f) - ptXRadiusHpBar;
                ptYRadius = -tileLocation.Size.Height + (ptXRadiusHpBar * 0.95f);

                this.actionAttackSprite = new CCSprite(UIHelper.CI("game/controls/game-action-attack"));
                this.actionAttackSprite.Scale = ptXRadiusHpBar / this.actionAttackSprite.ContentSize.Width;
                this.actionAttackSprite.AnchorPoint = new CCPoint(0f, 1f);
                this.actionAttackSprite.Position = new CCPoint(ptXRadius, ptYRadius);
                this.actionAttackSprite.Opacity = 175;
                this.Container.AddChild(this.actionAttackSprite, ZORDER_ACTIONS);

                ptXRadius = tileLocation.Size.Width * 0.51f;

                this.actionMoveSprite = new CCSprite(UIHelper.CI("game/controls/game-action-move"));
                this.actionMoveSprite.Scale = ptXRadiusHpBar / this.actionMoveSprite.ContentSize.Width;
                this.actionMoveSprite.AnchorPoint = new CCPoint(0f, 1f);
                this.actionMoveSprite.Position = new CCPoint(ptXRadius, ptYRadius);
                this.actionMoveSprite.Opacity = 175;
                this.Container.AddChild(this.actionMoveSprite, ZORDER_ACTIONS);

                // Syncs the new icons with the current counters, since the setters ran before the
                // sprites existed.
                UpdateActionsIcons();
            }
        }

        /// <summary>
        /// Strips per-level state before saving. A dead character loses its items, a living one
        /// (including Exited) returns to Idle, and a completed quest forces Idle and empty items
        /// even for the dead. HP, MP, counters and effects are zeroed, and default gear is removed
        /// so only real equipment is stored; InitForNewGame adds the gear back and refills HP and
        /// MP.
        /// </summary>
        public virtual void PrepareForSave(bool isQuestCompleted)
        {
            //remove items from dead character
            if (Status == CharStatuses.Dead)
            {
                Items = new List<GameCardItem>();
            }

            //continue with the hero
            if (Status != LevelCharacter.CharStatuses.Dead)
            {
                Status = CharStatuses.Idle;
            }


            //reset all if the quest is completed
            if (isQuestCompleted)
            {
                Status = LevelCharacter.CharStatuses.Idle;
                Items = new List<GameCardItem>();
            }

            SpriteRotation = 0f;
            IsRemovedFromLevel = false;
            // Goes through the property so the highlight is hidden and any steps sound stops.
            IsSelected = false;

            //remove its energy
            this.CurrentHealthPoints = 0;
            this.CurrentMagicPoints = 0;


            this.CurrentAttackOrSearchActions = 0;
            this.CurrentItemActions = 0;
            this.HasMoved = false;
            this.HasCompletedMovement = false;
            this.CurrentMovementSteps = 0;
            isSkippingNextTurn = false;

            SpellEffects = new List<GameCardSpell>();
            ItemEffects = new List<GameCardItem>();

            RemoveDefaultEquipment();
        }

        /// <summary>
        /// A dead character stays Dead. Default weapon and armor are added before HP and MP are
        /// filled, so their IncreaseMaxLifeAmount and IncreaseMaxMagicAmount bonuses count toward
        /// the maxima. Each spell card then gets its own InitForNewGame.
        /// </summary>
        public virtual void InitForNewGame()
        {
            if (Status != LevelCharacter.CharStatuses.Dead)
            {
                Status = CharStatuses.Idle;
            }


            //add default equipment
            if (Equipments == null)
            {
                Equipments = new List<GameCardEquipment>();
            }

            AddDefaultEquipment(Equipments);

            SpriteRotation = 0f;
            
            //prepare for fight
            this.CurrentHealthPoints = this.GetMaxHealthPoints();
            this.CurrentMagicPoints = this.GetMaxMagicPoints();

            IsRemovedFromLevel = false;
            IsSelected = false;

            this.CurrentAttackOrSearchActions = 0;
            this.CurrentItemActions = 0;
            this.HasMoved = false;
            this.HasCompletedMovement = false;
            this.CurrentMovementSteps = 0;
            isSkippingNextTurn = false;

            SpellEffects = new List<GameCardSpell>();
            ItemEffects = new List<GameCardItem>();

            if (Spells != null)
            {
                foreach (GameCardSpell spell in Spells)
                {
                    spell.InitForNewGame();
                }
            }
        }

        /// <summary>
        /// Adds only positive bonuses, so negative values on equipment are ignored. Example: base 2
        /// with equipment bonuses of 1 and 0 gives 3.
        /// </summary>
        public int GetMaxSpellSlots()
        {
            int maxSlots = BaseSpellSlotsCount;

            if (Equipments != null)
            {
                foreach (GameCardEquipment equip in Equipments)
                {
                    if (equip.Effect.IncreaseSpellSlotsClount > 0)
                    {
                        maxSlots += equip.Effect.IncreaseSpellSlotsClount;
                    }
                }
            }

            return maxSlots;
        }

        /// <summary>
        /// Adds only positive IncreaseMaxLifeAmount values to the base. Example: base 10 plus armor
        /// +3 gives 13. The HP bar learns the new maximum only when UpdateHpBarMax is called.
        /// </summary>
        public int GetMaxHealthPoints()
        {
            int maxHp = BaseHealthPoints;

            if (Equipments != null)
            {
                foreach (GameCardEquipment equip in Equipments)
                {
                    if (equip.Effect.IncreaseMaxLifeAmount > 0)
                    {
                        maxHp += equip.Effect.IncreaseMaxLifeAmount;
                    }
                }
            }

            return maxHp;
        }

        /// <summary>
        /// Same rule as max HP, using IncreaseMaxMagicAmount.
        /// </summary>
        public int GetMaxMagicPoints()
        {
            int maxMp = BaseMagicPoints;

            if (Equipments != null)
            {
                foreach (GameCardEquipment equip in this.Equipments)
                {
                    if (equip.Effect.IncreaseMaxMagicAmount > 0)
                    {
                        maxMp += equip.Effect.IncreaseMaxMagicAmount;
                    }
                }
            }

            return maxMp;
        }

        /// <summary>
        /// Equipment increases are added and DecreaseMovementCount is subtracted by its absolute
        /// value, then passive spell bonuses are added. Example: base 4, boots +2, heavy armor -3
        /// and a passive +1 give 4. Nothing clamps the result, and IsMovementAllowed treats 0 or
        /// less as no movement.
        /// </summary>
        public int GetMaxMovementPoints()
        {
            int maxMov = BaseMovePoints;

            if (Equipments != null)
            {                
                foreach (GameCardEquipment equip in Equipments)
                {
                    if (equip.Effect.IncreaseMovementCount > 0)
                    {
                        maxMov += equip.Effect.IncreaseMovementCount;
                    }

                    if (equip.Effect.DecreaseMovementCount > 0)
                    {
                        maxMov -= Math.Abs(equip.Effect.DecreaseMovementCount);
                    }
                }
            }

            if (Spells != null)
            {
                foreach (GameCardSpell spell in Spells)
                {
                    if (spell.IsPassiveAbility && spell.Effect.IncreaseMovementStepsCount > 0)
                    {
                        maxMov += spell.Effect.IncreaseMovementStepsCount;
                    }
                }
            }

            return maxMov;
        }

        /// <summary>
        /// Gives one attack/search action and one item action, refills movement from the current
        /// maximum, then drops the effects meant to end at turn start before ticking the rest. The
        /// loop runs backwards so RemoveAt never skips an entry. Each effect card is handled by the
        /// first branch that matches only, so a card with several counters ticks only the first.
        /// </summary>
        public virtual void BeginTurn(bool levelHasPlayingEnemies)
        {
            Status = CharStatuses.Idle;

            this.HasMoved = false;
            this.HasCompletedMovement = false;
            this.CurrentAttackOrSearchActions = 1;
            this.CurrentItemActions = 1;
            this.CurrentMovementSteps = this.GetMaxMovementPoints();

            ClearItemEffects(false);
            ClearSpellEffects(false);

            //reduce turn quantity for spells
            if (SpellEffects != null)
            {
                for (int i = SpellEffects.Count - 1; i >= 0; i--)
                {
                    GameCardSpell card = SpellEffects[i];

                    if (card.Effect.DirectDamageNoDefenseOnePerTurn > 0)
                    {
                        // Deals 1 damage through the level with no attacker, then counts down. A
                        // value of 3 damages the character at the start of three turns and then
                        // the effect is removed.
                        XQGameContext.Lvl.RemoveCharacterLife(this, null, 1);

                        card.Effect.DirectDamageNoDefenseOnePerTurn--;

                        if (card.Effect.DirectDamageNoDefenseOnePerTurn <= 0)
                        {
                            SpellEffects.RemoveAt(i);
                        }
                    }
                    else if (card.Effect.IncreaseLifePointsOnePerTurn > 0)
                    {
                        // Heals 1 per turn, capped at the maximum by IncreaseCurrentHealthPoints,
                        // which also plays the heal effect.
                        IncreaseCurrentHealthPoints(1);

                        card.Effect.IncreaseLifePointsOnePerTurn--;

                        if (card.Effect.IncreaseLifePointsOnePerTurn <= 0)
                        {
                            SpellEffects.RemoveAt(i);
                        }
                    }
                    else if (card.Effect.IncreaseAttackActionsNextTurn > 0)
                    {
                        // One-shot: grants the extra attack actions for this turn and is removed
                        // at once.
                        IncreaseCurrentAttackActions(card.Effect.IncreaseAttackActionsNextTurn);
                        SpellEffects.RemoveAt(i);
                    }
                    else if (card.Effect.PassOverTrapsTurns > 0)
                    {
                        // Turn counters are only decremented here, at turn start. Example:
                        // PassOverTrapsTurns 2 set during turn T becomes 1 at the start of T+1 and
                        // 0, and is removed, at the start of T+2, so it is active for the rest of
                        // T and all of T+1.
                        card.Effect.PassOverTrapsTurns--;
                        if (card.Effect.PassOverTrapsTurns <= 0)
                        {
                            SpellEffects.RemoveAt(i);
                        }
                    }
                    else if (card.Effect.PassAndDamageEnemies > 0)
                    {
                        card.Effect.PassAndDamageEnemies--;
                        if (card.Effect.PassAndDamageEnemies <= 0)
                        {
                            SpellEffects.RemoveAt(i);
                        }
                    }
                    else if (card.Effect.DoubleDamageTurns > 0)
                    {
                        card.Effect.DoubleDamageTurns--;
                        if (card.Effect.DoubleDamageTurns <= 0)
                        {
                            SpellEffects.RemoveAt(i);
                        }
                    }
                    else if (card.Effect.SwitchAttackDefenseTurns > 0)
                    {
                        card.Effect.SwitchAttackDefenseTurns--;
                        if (card.Effect.SwitchAttackDefenseTurns <= 0)
                        {
                            SpellEffects.RemoveAt(i);
                        }
                    }
                    else if (card.Effect.DoubleGoldTurns > 0)
                    {
                        card.Effect.DoubleGoldTurns--;
                        if (card.Effect.DoubleGoldTurns <= 0)
                        {
                            SpellEffects.RemoveAt(i);
                        }
                    }
                    else if ((card.Effect.IncreaseDefenseDicesUntilEnemyVisible != null && card.Effect.IncreaseDefenseDicesUntilEnemyVisible.Count > 0)
                        || (card.Effect.IncreaseAttackDicesUntilEnemyVisible != null && card.Effect.IncreaseAttackDicesUntilEnemyVisible.Count > 0)
                        || (card.Effect.IsDefenseSameAttackUntilEnemyVisible))
                    {
                        if (!levelHasPlayingEnemies)
                        {
                            SpellEffects.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the stun flag, drops the effects meant to end at turn end, then zeroes every
        /// counter, which also hides the action icons.
        /// </summary>
        public void EndTurn()
        {
            this.isSkippingNextTurn = false;
            ClearItemEffects(true);
            ClearSpellEffects(true);
            ConsumeAllActions();
        }

        /// <summary>
        /// Removes each effect whose IsRemovedEndOfTurn equals isEndTurn. An end-of-turn effect
        /// goes at EndTurn, and any other effect survives the opponents' turns and goes at the
        /// holder's next BeginTurn.
        /// </summary>
        private void ClearItemEffects(bool isEndTurn)
        {
            for (int i = ItemEffects.Count - 1; i >= 0; i--)
            {
                if (isEndTurn == ItemEffects[i].IsRemovedEndOfTurn())
                {
                    ItemEffects.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// At turn end this drops evoked one-turn effects and attack-only one-turn effects. An
        /// effect carrying both attack and defense one-turn dice loses only its attack dice, so its
        /// defense dice cover the opponents' turns. At the next BeginTurn any effect still holding
        /// one-turn dice of either kind is removed.
        /// </summary>
        private void ClearSpellEffects(bool isEndTurn)
        {
            for (int i = SpellEffects.Count - 1; i >= 0; i--)
            {
                GameCardSpell effect = SpellEffects[i];

                if (isEndTurn && effect.Effect.IncreaseAttackDefenseDiceEvokedOneTurn != null && effect.Effect.IncreaseAttackDefenseDiceEvokedOneTurn.Count > 0)
                {
                    SpellEffects.RemoveAt(i);
                }
                else if (isEndTurn)
                {
                    if (effect.Effect.IncreaseAttackDicesOneTurn != null && effect.Effect.IncreaseAttackDicesOneTurn.Count > 0)
                    {
                        if (effect.Effect.IncreaseDefenseDicesOneTurn != null && effect.Effect.IncreaseDefenseDicesOneTurn.Count > 0)
                        {
                            effect.Effect.IncreaseAttackDicesOneTurn = new List<XQConsts.DiceColors>();
                        }
                        else
                        {
                            SpellEffects.RemoveAt(i);
                        }
                    }
                }
                else
                {
                    if ((effect.Effect.IncreaseDefenseDicesOneTurn != null && effect.Effect.IncreaseDefenseDicesOneTurn.Count > 0)
                        || (effect.Effect.IncreaseAttackDicesOneTurn != null && effect.Effect.IncreaseAttackDicesOneTurn.Count > 0))
                    {
                        SpellEffects.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Attacking, casting and searching all draw on this single counter, which is why
        /// IsAttackAllowed, IsCastSpellAllowed and IsSearchAllowed make the same test.
        /// </summary>
        public bool HasAttackOrSearchActions()
        {
            return (this.CurrentAttackOrSearchActions > 0);
        }

        /// <summary>
        /// Base disarm dice plus positive bonuses from passive spells only; equipment does not
        /// change this count.
        /// </summary>
        public int GetCurrentDisarmTrapDiceCount()
        {
            int baseDisarmDices = BaseDisarmTrapsDiceCount;
            if (Spells != null)
            {
                foreach (GameCardSpell spell in Spells)
                {
                    if (spell.IsPassiveAbility && spell.Effect.IncreaseDisarmTrapDiceCount > 0)
                    {
                        baseDisarmDices += spell.Effect.IncreaseDisarmTrapDiceCount;
                    }
                }
            }

            return baseDisarmDices;
        }

        /// <summary>
        /// Strictly greater: with a maximum of 3 and 3 items held, the result is false. Items must
        /// not be null here.
        /// </summary>
        public bool HasSpaceForMoreItems()
        {
            return GetCurrentMaxItemsCount() > this.Items.Count;
        }

        public int GetCurrentMaxItemsCount()
        {
            int maxItems = BaseMaxItemsCount;

            if (Equipments != null)
            {
                foreach (GameCardEquipment equip in this.Equipments)
                {
                    if (equip.Effect.IncreaseMaxItemsCount > 0)
                    {
                        maxItems += equip.Effect.IncreaseMaxItemsCount;
                    }
                }
            }

            return maxItems;
        }

        /// <summary>
        /// Walks backwards so RemoveAt is safe, and removes only the entries flagged IsHeroDefault.
        /// </summary>
        public void RemoveDefaultEquipment()
        {
            if (Equipments != null && Equipments.Count > 0)
            {
                for (int i = Equipments.Count - 1; i >= 0; i--)
                {
                    if (Equipments[i].IsHeroDefault)
                    {
                        Equipments.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the default weapon only when the list has no Weapon-category entry, and the default
        /// armor only when it has no Armor-category entry, so a second call adds nothing new. The
        /// dice and defense getters pass a copy of Equipments, so their hypothetical defaults never
        /// reach the real list.
        /// </summary>
        protected void AddDefaultEquipment(List<GameCardEquipment> equips)
        {
            //get weapon
            GameCardEquipment weapon = null;
            if (equips.Count > 0)
            {
                weapon = equips.FirstOrDefault(x => x.EquipmentCategory == XQConsts.EquipCategories.Weapon);
            }
            if (weapon == null)
            {
                equips.Add(GetDefaultAttackWeapon());
            }

            //get armor
            GameCardEquipment armor = null;
            if (equips.Count > 0)
            {
                armor = equips.FirstOrDefault(x => x.EquipmentCategory == XQConsts.EquipCategories.Armor);
            }
            if (armor == null)
            {
                equips.Add(GetDefaultDefenseArmor());
            }
        }

        /// <summary>
        /// Uses the first weapon, or the subclass default when none is equipped, and returns its
        /// Special only if HasSpecialEffect is set. When Equipments is null the result is null
        /// without trying the default.
        /// </summary>
        public GameCardEquipmentSpecial GetAttackSpecialEffect()
        {
            if (Equipments != null)
            {
                GameCardEquipment weapon = Equipments.FirstOrDefault(x => x.EquipmentCategory == XQConsts.EquipCategories.Weapon);
                if (weapon == null)
                {
                    weapon = GetDefaultAttackWeapon();
                }
                if (weapon != null && weapon.HasSpecialEffect)
                {
                    return weapon.Special;
                }
            }

            return null;
        }

        /// <summary>
        /// Shorthand overloads: no target, no default gear added, and in-game effects included.
        /// </summary>
        public List<XQConsts.DiceColors> GetCurrentAttackDices()
        {
            return GetCurrentAttackDices(null);
        }

        public List<XQConsts.DiceColors> GetCurrentAttackDices(LevelCharacter targetChar)
        {
            return GetCurrentAttackDices(targetChar, false, true);
        }

        /// <summary>
        /// Builds the dice in stages on a copy of Equipments, which must not be null because
        /// AddRange would throw. An absolute effect from a spell, or failing that from the first
        /// equipment that has one, forms the base, and every matching bonus is then appended. When
        /// isInGame is false, effects and passive spells are skipped, leaving equipment-only values
        /// for display outside a fight.
        /// </summary>
        public List<XQConsts.DiceColors> GetCurrentAttackDices(LevelCharacter targetChar, bool addDefaultEquipments, bool isInGame)
        {
            List<GameCardEquipment> equips = new List<GameCardEquipment>();
            equips.AddRange(Equipments);
            if (addDefaultEquipments)
            {
                AddDefaultEquipment(equips);
            }

            List<XQConsts.DiceColors> attackDices = new List<XQConsts.DiceColors>();
            
            //1- check absolute value
            if (isInGame && SpellEffects != null)
            {
                foreach (GameCardSpell effect in SpellEffects)
                {
                    if (effect.Effect.AbsoluteAttackDicesUntilHurtDices != null && effect.Effect.AbsoluteAttackDicesUntilHurtDices.Count > 0)
                    {
                        attackDices.AddRange(effect.Effect.AbsoluteAttackDicesUntilHurtDices);
                        return attackDices;
                    }
                }
            }

            // Only the first equipment with an absolute list sets the base, and later absolute
            // lists are ignored. Example: a weapon with two absolute dice plus a ring adding one
            // die gives three dice.
            foreach (GameCardEquipment equip in equips)
            {
                if (equip.Effect.AttackDiceAbsolute != null && equip.Effect.AttackDiceAbsolute.Count > 0)
                {
                    attackDices.AddRange(equip.Effect.AttackDiceAbsolute);
                    break;
                }
            }

            //2- check increase
            foreach (GameCardEquipment equip in equips)
            {
                if (equip.Effect.AttackDiceIncrease != null && equip.Effect.AttackDiceIncrease.Count > 0)
                {
                    attackDices.AddRange(equip.Effect.AttackDiceIncrease);
                }
            }

            //3- check increase and backstab
            if (targetChar != null && IsBackStabbing(targetChar))
            {
                foreach (GameCardEquipment equip in equips)
                {
                    if (equip.Effect.BackstabAttackDiceIncrease != null && equip.Effect.BackstabAttackDiceIncrease.Count > 0)
                    {
                        attackDices.AddRange(equip.Effect.BackstabAttackDiceIncrease);
                    }
                }                
            }

            //4- check increase type char
            if (targetChar != null && targetChar.IsMonster)
            {
                foreach (GameCardEquipment equip in equips)
                {
                    if (equip.Effect.IncreaseAttackVersusCharTypes != null && equip.Effect.IncreaseAttackVersusCharTypes.Count > 0 && equip.Effect.IncreaseAttackVersusCharTypes.Contains(((Enemy)targetChar).EnemyType))
                    {
                        attackDices.AddRange(equip.Effect.IncreaseAttackVersusDice);
                    }
                }
            }

            //5- check cards (one turn, try card)
            if (isInGame && ItemEffects != null)
            {
                foreach (GameCardItem effect in ItemEffects)
                {
                    if (effect.IncreaseAttackDiceOneTurn != null && effect.IncreaseAttackDiceOneTurn.Count > 0)
                    {
                        attackDices.AddRange(effect.IncreaseAttackDiceOneTurn);
                    }
                }
            }
            if (isInGame && SpellEffects != null)
            {
                foreach (GameCardSpell effect in SpellEffects)
                {
                    if (effect.Effect.IncreaseAttackDicesOneTurn != null && effect.Effect.IncreaseAttackDicesOneTurn.Count > 0)
                    {
                        attackDices.AddRange(effect.Effect.IncreaseAttackDicesOneTurn);
                    }
                    if (effect.Effect.IncreaseAttackDicesUntilHurtDices != null && effect.Effect.IncreaseAttackDicesUntilHurtDices.Count > 0)
                    {
                        attackDices.AddRange(effect.Effect.IncreaseAttackDicesUntilHurtDices);
                    }
                    if (effect.Effect.IncreaseAttackDicesUntilEnemyVisible != null && effect.Effect.IncreaseAttackDicesUntilEnemyVisible.Count > 0)
                    {
                        attackDices.AddRange(effect.Effect.IncreaseAttackDicesUntilEnemyVisible);
                    }
                    if (effect.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt != null && effect.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt.Count > 0)
                    {
                        attackDices.AddRange(effect.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt);
                    }
                    if (effect.Effect.IncreaseAttackDefenseDiceEvokedOneTurn != null && effect.Effect.IncreaseAttackDefenseDiceEvokedOneTurn.Count > 0)
                    {
                        attackDices.AddRange(effect.Effect.IncreaseAttackDefenseDiceEvokedOneTurn);
                    }
                    if (effect.Effect.IncreaseAttackDicesIfKill != null && effect.Effect.IncreaseAttackDicesIfKill.Count > 0)
                    {
                        attackDices.AddRange(effect.Effect.IncreaseAttackDicesIfKill);
                    }
                }
            }

            //6- spells
            if (isInGame && Spells != null)
            {
                foreach (GameCardSpell spell in Spells)
                {
                    if (spell.IsPassiveAbility)
                    {
                        if (spell.Effect.IncreaseAttackDiceUnder30PctHP != null && spell.Effect.IncreaseAttackDiceUnder30PctHP.Count > 0 && GetCurrentHealthPct() <= 30f)
                        {
                            attackDices.AddRange(spell.Effect.IncreaseAttackDiceUnder30PctHP);
                        }
                        if (spell.Effect.IncreaseAttackDicesPermanent != null && spell.Effect.IncreaseAttackDicesPermanent.Count > 0)
                        {
                            attackDices.AddRange(spell.Effect.IncreaseAttackDicesPermanent);
                        }
                        if (spell.Effect.IncreaseAttackDicesUnarmed != null && spell.Effect.IncreaseAttackDicesUnarmed.Count > 0
                            && !equips.Any(x => x.EquipmentCategory == XQConsts.EquipCategories.Weapon && !x.IsHeroDefault))
                        {
                            attackDices.AddRange(spell.Effect.IncreaseAttackDicesUnarmed);
                        }
                        if (spell.Effect.IncreaseAttackDicesVsUndead != null && spell.Effect.IncreaseAttackDicesVsUndead.Count > 0
                            && targetChar != null && targetChar is Enemy && ((Enemy)targetChar).IsUndead)
                        {
                            attackDices.AddRange(spell.Effect.IncreaseAttackDicesVsUndead);
                        }
                        if (spell.Effect.IncreaseDefenseAttackDicesNearEvoked != null && spell.Effect.IncreaseDefenseAttackDicesNearEvoked.Count > 0
                            && XQGameContext.Lvl != null
                            && XQGameContext.Lvl.IsNearEvokedCreature(this))
                        {
                            attackDices.AddRange(spell.Effect.IncreaseDefenseAttackDicesNearEvoked);
                        }
                    }
                }
            }

            return attackDices;
        }

        /// <summary>
        /// Compares the angle from this character to the target with the target's current sprite
        /// rotation by exact float equality. A target still turning mid CCRotateTo, or one without
        /// a walk sprite (rotation 0), only matches if the angles happen to be equal.
        /// </summary>
        private bool IsBackStabbing(LevelCharacter targetChar)
        {
            if (targetChar != null)
            {
                float direction = LevelHelper.GetCharacterRotation(this.Row, this.Col, targetChar.Row, targetChar.Col);
                return (direction == targetChar.GetCurrentRotation());
            }

            return false;
        }

        /// <summary>
        /// Same lookup as GetAttackSpecialEffect, using the first armor or the subclass default
        /// armor.
        /// </summary>
        public GameCardEquipmentSpecial GetDefenseSpecialEffect()
        {
            if (Equipments != null)
            {
                GameCardEquipment armor = Equipments.FirstOrDefault(x => x.EquipmentCategory == XQConsts.EquipCategories.Armor);
                if (armor == null)
                {
                    armor = GetDefaultDefenseArmor();
                }
                if (armor != null && armor.HasSpecialEffect)
                {
                    return armor.Special;
                }
            }

            return null;
        }

        public int GetCurrentDefenseFixed()
        {
            return GetCurrentDefenseFixed(false);
        }

        /// <summary>
        /// A spell effect with AbsoluteBaseDefenseUntilHurt returns that value alone, and unlike
        /// the dice getters this check has no in-game gate. Otherwise the first equipment absolute
        /// value replaces 0 and every positive increase is added. Example: armor absolute 2 with a
        /// shield +1 gives 3.
        /// </summary>
        public int GetCurrentDefenseFixed(bool addDefaultEquipments)
        {
            List<GameCardEquipment> equips = new List<GameCardEquipment>();
            equips.AddRange(Equipments);
            if (addDefaultEquipments)
            {
                AddDefaultEquipment(equips);
            }
           
            //1- check absolute
            if (SpellEffects != null)
            {
                foreach (GameCardSpell effect in SpellEffects)
                {
                    if (effect.Effect.AbsoluteBaseDefenseUntilHurt > 0)
                    {
                        return effect.Effect.AbsoluteBaseDefenseUntilHurt;
                    }
                }
            }
            int defense = 0;
            foreach (GameCardEquipment equip in equips)
            {
                if (equip.Effect.DefenseFixedValueAbsolute > 0)
                {
                    defense = equip.Effect.DefenseFixedValueAbsolute;
                    break;
                }
            }

            //2- check increase
            foreach (GameCardEquipment equip in equips)
            {
                if (equip.Effect.DefenseFixedValueIncrease > 0)
                {
                    defense += equip.Effect.DefenseFixedValueIncrease;
                }
            }

            return defense;
        }

        public List<XQConsts.DiceColors> GetCurrentDefenseDices()
        {
            return GetCurrentDefenseDices(null);
        }

        public List<XQConsts.DiceColors> GetCurrentDefenseDices(LevelCharacter targetChar)
        {
            return GetCurrentDefenseDices(targetChar, false);
        }

        /// <summary>
        /// Mirrors GetCurrentAttackDices for defense. Spell and item effects and passive spells are
        /// always included here, with no in-game flag.
        /// </summary>
        public List<XQConsts.DiceColors> GetCurrentDefenseDices(LevelCharacter attackerChar, bool addDefaultEquipments)
        {
            List<GameCardEquipment> equips = new List<GameCardEquipment>();
            equips.AddRange(Equipments);
            if (addDefaultEquipments)
            {
                AddDefaultEquipment(equips);
            }

            List<XQConsts.DiceColors> defenseDices = new List<XQConsts.DiceColors>();

            //1 - check absolute
            if (SpellEffects != null)
            {
                // The first effect in list order that applies decides: either fixed until-hurt
                // dice, or a copy of the attacker's own attack dice against this character, where
                // backstab and versus bonuses apply. Without an attacker, the copying effect is
                // passed over and the scan continues.
                foreach (GameCardSpell effect in SpellEffects)
                {
                    if (effect.Effect.AbsoluteDefenseDicesUntilHurtDices != null && effect.Effect.AbsoluteDefenseDicesUntilHurtDices.Count > 0)
                    {
                        defenseDices.AddRange(effect.Effect.AbsoluteDefenseDicesUntilHurtDices);
                        return defenseDices;
                    }
                    else if (effect.Effect.IsDefenseSameAttackUntilEnemyVisible && attackerChar != null)
                    {
                        defenseDices.AddRange(attackerChar.GetCurrentAttackDices(this));
                        return defenseDices;
                    }
                }
            }
            
            foreach (GameCardEquipment equip in equips)
            {
                if (equip.Effect.DefenseDiceAbsolute != null && equip.Effect.DefenseDiceAbsolute.Count > 0)
                {
                    defenseDices.AddRange(equip.Effect.DefenseDiceAbsolute);
                    break;
                }
            }

            //2- check increase
            foreach (GameCardEquipment equip in equips)
            {
                if (equip.Effect.DefenseDiceIncrease != null && equip.Effect.DefenseDiceIncrease.Count > 0)
                {
                    defenseDices.AddRange(equip.Effect.DefenseDiceIncrease);
                }
            }

            //3- check increase type char
            if (attackerChar != null && attackerChar.IsMonster)
            {
                foreach (GameCardEquipment equip in equips)
                {
                    if (equip.Effect.IncreaseDefenseVersusCharTypes != null && equip.Effect.IncreaseDefenseVersusCharTypes.Count > 0 && equip.Effect.IncreaseDefenseVersusCharTypes.Contains(((Enemy)attackerChar).EnemyType))
                    {
                        defenseDices.AddRange(equip.Effect.IncreaseDefenseVersusDice);
                    }
                }
            }

            //5- check cards (one turn, try card)
            if (ItemEffects != null)
            {
                foreach (GameCardItem effect in ItemEffects)
                {
                    if (effect.IncreaseDefenseDiceOneTurn != null && effect.IncreaseDefenseDiceOneTurn.Count > 0)
                    {
                        defenseDices.AddRange(effect.IncreaseDefenseDiceOneTurn);
                    }
                }
            }
            if (SpellEffects != null)
            {
                foreach (GameCardSpell effect in SpellEffects)
                {
                    if (effect.Effect.IncreaseDefenseDicesOneTurn != null && effect.Effect.IncreaseDefenseDicesOneTurn.Count > 0)
                    {
                        defenseDices.AddRange(effect.Effect.IncreaseDefenseDicesOneTurn);
                    }
                    if (effect.Effect.IncreaseDefenseDicesUntilHurtDices != null && effect.Effect.IncreaseDefenseDicesUntilHurtDices.Count > 0)
                    {
                        defenseDices.AddRange(effect.Effect.IncreaseDefenseDicesUntilHurtDices);
                    }
                    if (effect.Effect.IncreaseDefenseDicesUntilEnemyVisible != null && effect.Effect.IncreaseDefenseDicesUntilEnemyVisible.Count > 0)
                    {
                        defenseDices.AddRange(effect.Effect.IncreaseDefenseDicesUntilEnemyVisible);
                    }
                    if (effect.Effect.IncreaseAttackDefenseDiceEvokedOneTurn != null && effect.Effect.IncreaseAttackDefenseDiceEvokedOneTurn.Count > 0)
                    {
                        defenseDices.AddRange(effect.Effect.IncreaseAttackDefenseDiceEvokedOneTurn);
                    }
                }
            }

            //6- spells
            if (Spells != null)
            {
                foreach (GameCardSpell spell in Spells)
                {
                    if (spell.IsPassiveAbility)
                    {
                        if (spell.Effect.IncreaseDefenseDicesPermanent != null && spell.Effect.IncreaseDefenseDicesPermanent.Count > 0)
                        {
                            defenseDices.AddRange(spell.Effect.IncreaseDefenseDicesPermanent);
                        }
                        if (spell.Effect.IncreaseDefenseAttackDicesNearEvoked != null && spell.Effect.IncreaseDefenseAttackDicesNearEvoked.Count > 0
                            && XQGameContext.Lvl != null
                            && XQGameContext.Lvl.IsNearEvokedCreature(this))
                        {
                            defenseDices.AddRange(spell.Effect.IncreaseDefenseAttackDicesNearEvoked);
                        }
                    }
                }
            }

            return defenseDices;
        }


        public bool IsAttackAllowed()
        {
            return (this.CurrentAttackOrSearchActions > 0);
        }

        /// <summary>
        /// Needs a spare action and any equipment flagged for diagonal attacks. Default gear counts
        /// only once it is actually in Equipments.
        /// </summary>
        public bool IsAttackDiagonalAllowed()
        {
            if (this.CurrentAttackOrSearchActions > 0)
            {
                if (Equipments == null)
                    return false;

                GameCardEquipment equip = Equipments.FirstOrDefault(x => x.Effect.IsAllowDiagonalAttack);
                return (equip != null);
            }

            return false;
        }

        /// <summary>
        /// Same rule as diagonal attacks, with the ranged flag.
        /// </summary>
        public bool IsAttackRangedAllowed()
        {
            if (this.CurrentAttackOrSearchActions > 0)
            {
                if (Equipments == null)
                    return false;

                GameCardEquipment equip = Equipments.FirstOrDefault(x => x.Effect.IsAllowRangedAttack);
                return (equip != null);
            }

            return false;
        }

        public bool IsCastSpellAllowed()
        {
            return (this.CurrentAttackOrSearchActions > 0);
        }    

        public bool IsSearchAllowed()
        {
            return (this.CurrentAttackOrSearchActions > 0);
        }

        /// <summary>
        /// Both conditions are needed: SetMoveComplete zeroes the steps, but a bonus from
        /// IncreaseCurrentMovementSteps could raise them again, and the completed flag still blocks
        /// movement.
        /// </summary>
        public bool IsMovementAllowed()
        {
            return (this.HasCompletedMovement == false && this.CurrentMovementSteps > 0);
        }

        /// <summary>
        /// Goes through the property setters, so the action icons are hidden as well.
        /// </summary>
        public void ConsumeAllActions()
        {
            this.HasCompletedMovement = true;
            this.HasMoved = true;
            this.CurrentMovementSteps = 0;
            this.CurrentAttackOrSearchActions = 0;
            this.CurrentItemActions = 0;
        }

        /// <summary>
        /// Spends one action without going below 0. Moving and then attacking ends the turn's
        /// movement, while attacking first leaves the movement intact because HasMoved is still
        /// false.
        /// </summary>
        public void SetHasAttacked(bool removeAttackEffects)
        {
            if (this.CurrentAttackOrSearchActions > 0)
            {
                this.CurrentAttackOrSearchActions--;
            }

            if (HasMoved)
            {
                SetMoveComplete();
            }
        }

        /// <summary>
        /// Like SetHasAttacked, but allowMoreMovements lets a character who has already moved keep
        /// its remaining steps after casting.
        /// </summary>
        public void SetHasCastSpell(bool allowMoreMovements)
        {
            if (this.CurrentAttackOrSearchActions > 0)
            {
                this.CurrentAttackOrSearchActions--;
            }

            if (HasMoved && !allowMoreMovements)
            {
                SetMoveComplete();
            }
        }

        /// <summary>
        /// The search-area effect only plays when an action was actually spent.
        /// </summary>
        public void SetHasSearchedArea()
        {
            if (this.CurrentAttackOrSearchActions > 0)
            {
                this.CurrentAttackOrSearchActions--;
                CreateEffectSearchArea();
            }

            if (HasMoved)
            {
                SetMoveComplete();
            }
        }

        public void SetHasSearchedItem()
        {
            SetHasSearched();
        }

        /// <summary>
        /// Shared by item searches: spends an action with the search effect, then ends movement if
        /// the character has already moved.
        /// </summary>
        public void SetHasSearched()
        {
            if (this.CurrentAttackOrSearchActions > 0)
            {
                this.CurrentAttackOrSearchActions--;
                CreateEffectSearch();
            }

            if (HasMoved)
            {
                SetMoveComplete();
            }
        }

        /// <summary>
        /// Locks movement for the rest of the turn, and the setters hide the move icon.
        /// </summary>
        public void SetMoveComplete()
        {
            HasMoved = true;
            this.HasCompletedMovement = true;
            this.CurrentMovementSteps = 0;            
        }

        public void SetHasUsedItem()
        {
            if (this.CurrentItemActions > 0)
            {
                this.CurrentItemActions--;
            }
        }

        public void SetHasMoved()
        {
            this.HasMoved = true;
        }

        /// <summary>
        /// Plays the bleed effect, a damage number and the hurt sound. HP is not changed here;
        /// RemoveHealthPoints subtracts before calling this. Any hit also ends every until-hurt
        /// spell effect. Container must exist.
        /// </summary>
        public void Hurt(LevelCharacter attacker, int damageAmount)
        {
            this.Container.AddChild(new CharEffectPanel(
                CharEffectPanel.CharEffectTypes.Bleed,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                -this.Container.ContentSize.Height / 2
                ), ZORDER_EFFECTS);

            this.Container.AddChild(new CharTextPanel(
                CharTextPanel.CharTextTypes.Damage, -damageAmount,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                0), ZORDER_TEXTS);

            if (SpellEffects != null)
            {
                for (int i = SpellEffects.Count - 1; i >= 0; i--)
                {
                    GameCardSpell card = SpellEffects[i];

                    if ((card.Effect.AbsoluteDefenseDicesUntilHurtDices != null && card.Effect.AbsoluteDefenseDicesUntilHurtDices.Count > 0)
                        || (card.Effect.AbsoluteAttackDicesUntilHurtDices != null && card.Effect.AbsoluteAttackDicesUntilHurtDices.Count > 0)
                        || (card.Effect.IncreaseDefenseDicesUntilHurtDices != null && card.Effect.IncreaseDefenseDicesUntilHurtDices.Count > 0)
                        || (card.Effect.IncreaseAttackDicesUntilHurtDices != null && card.Effect.IncreaseAttackDicesUntilHurtDices.Count > 0)
                        || (card.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt != null && card.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt.Count > 0)
                        || (card.Effect.AbsoluteBaseDefenseUntilHurt > 0))
                    {
                        SpellEffects.RemoveAt(i);
                    }
                }
            }

            UIHelper.PlayEffect(GetSoundFile(true));
        }

        /// <summary>
        /// Marks the character Dead, then grants gold and statistics for monsters. Gold uses the
        /// attacker's equipment factor but doubling from this character's own effects, and XP goes
        /// only to a Hero attacker. The container waits 0.6 s, fades for 0.8 s and removes itself,
        /// 1.4 s in all; cascading opacity makes the children fade too.
        /// </summary>
        public void Kill(LevelCharacter attacker)
        {
            this.Status = CharStatuses.Dead;

            this.Container.AddChild(new CharEffectPanel(
                CharEffectPanel.CharEffectTypes.Death,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                -this.Container.ContentSize.Height / 2
                ), ZORDER_EFFECTS);

            if (this.IsMonster)
            {
                //callback to hero
                IncreasePlayerGold(attacker, this.GoldPerKill);

                //experience to the killer
                if (attacker != null && attacker is Hero)
                {
                    ((Hero)attacker).IncreaseCurrentXP(this.XPPerKill);
                }

                //achievements
                if (this is Enemy) Engine.Achievements.AchievementContext.EnemyKilled((Enemy)this);

                //after fight stats
                if (this is Enemy) XQContext.StatsIncreaseEnemiesKilled();
            }

            UIHelper.PlayEffect(GetSoundFile(false));
            CCDelayTime delay = new CCDelayTime(.6f);
            CCFadeOut fadeOut = new CCFadeOut(.8f);
            CCRemoveSelf remove = new CCRemoveSelf(true);
            CCSequence seq = new CCSequence(delay, fadeOut, remove);

            this.Container.RunAction(seq);
        }

        /// <summary>
        /// Only sets the flag; the caller decides what a skipped turn means through IsTurnSkipped.
        /// EndTurn clears the flag again.
        /// </summary>
        public void Stun()
        {
            isSkippingNextTurn = true; 
            CreateEffectStun();
        }

        /// <summary>
        /// The Create* helpers below add a self-contained panel or text to Container, mostly with a
        /// sound. Effect panels sit centred on the tile at ZORDER_EFFECTS, and texts sit at the top
        /// edge at ZORDER_TEXTS.
        /// </summary>
        public void CreateDefenseEffect()
        {
            this.Container.AddChild(new CharEffectPanel(
                CharEffectPanel.CharEffectTypes.Defend,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                -this.Container.ContentSize.Height / 2
                ), ZORDER_EFFECTS);

            UIHelper.PlayEffect("sounds/sfx/sfx_effect_defend");
        }

        public void CreateEffectHeal(int healAmount)
        {
            this.Container.AddChild(new CharEffectPanel(
                CharEffectPanel.CharEffectTypes.Heal,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                -this.Container.ContentSize.Height / 2
                ), ZORDER_EFFECTS);

            this.Container.AddChild(new CharTextPanel(
                CharTextPanel.CharTextTypes.Heal, healAmount,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                0), ZORDER_TEXTS);

            UIHelper.PlayEffect("sounds/sfx/sfx_effect_heal");
        }

        /// <summary>
        /// Reuses the heal sound, with its own panel and text type.
        /// </summary>
        public void CreateEffectRestoreMagicPoints(int magicAmount)
        {
            this.Container.AddChild(new CharEffectPanel(
                CharEffectPanel.CharEffectTypes.RestoreMagic,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                -this.Container.ContentSize.Height / 2
                ), ZORDER_EFFECTS);

            this.Container.AddChild(new CharTextPanel(
                CharTextPanel.CharTextTypes.RestoreMagic, magicAmount,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                0), ZORDER_TEXTS);

            UIHelper.PlayEffect("sounds/sfx/sfx_effect_heal");
        }

        public void CreateEffectSpell()
        {
            this.Container.AddChild(new CharEffectPanel(
                CharEffectPanel.CharEffectTypes.Spell,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                -this.Container.ContentSize.Height / 2
                ), ZORDER_EFFECTS);

            UIHelper.PlayEffect("sounds/sfx/sfx_effect_spell");
        }

        /// <summary>
        /// Uses the spell sound with the item panel.
        /// </summary>
        public void CreateEffectItem()
        {
            this.Container.AddChild(new CharEffectPanel(
                CharEffectPanel.CharEffectTypes.Item,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                -this.Container.ContentSize.Height / 2
                ), ZORDER_EFFECTS);

            UIHelper.PlayEffect("sounds/sfx/sfx_effect_spell");
        }

        public void CreateEffectDisarmTrap()
        {
            this.Container.AddChild(new CharEffectPanel(
                CharEffectPanel.CharEffectTypes.Disarm,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                -this.Container.ContentSize.Height / 2
                ), ZORDER_EFFECTS);

            UIHelper.PlayEffect("sounds/sfx/sfx_effect_disarm");
        }

        public void CreateEffectSearch()
        {
            this.Container.AddChild(new CharEffectPanel(
                CharEffectPanel.CharEffectTypes.Search,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                -this.Container.ContentSize.Height / 2
                ), ZORDER_EFFECTS);

            UIHelper.PlayEffect("sounds/sfx/sfx_effect_search");
        }

        /// <summary>
        /// Text only, with a value of 0 and no effect panel.
        /// </summary>
        public void CreateEffectStun()
        {
            this.Container.AddChild(new CharTextPanel(
                CharTextPanel.CharTextTypes.Stun, 0,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                0), ZORDER_TEXTS);


            UIHelper.PlayEffect("sounds/sfx/sfx_effect_stun");
        }

        public void CreateEffectTrap()
        {
            this.Container.AddChild(new CharTextPanel(
                CharTextPanel.CharTextTypes.Trap, 0,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                0), ZORDER_TEXTS);
        }

        /// <summary>
        /// This and the next two helpers return quietly when no Container exists; the helpers above
        /// would throw in that case.
        /// </summary>
        public void CreateEffectMiss()
        {
            if (this.Container == null)
                return;

            this.Container.AddChild(new CharTextPanel(
                CharTextPanel.CharTextTypes.Miss, 0,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                0), ZORDER_TEXTS);
        }

        public void CreateEffectSearchArea()
        {
            if (this.Container == null)
                return;

            this.Container.AddChild(new CharEffectPanel(
                CharEffectPanel.CharEffectTypes.SearchArea,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                -this.Container.ContentSize.Height / 2
                ), ZORDER_EFFECTS);

            UIHelper.PlayEffect("sounds/sfx/sfx_effect_search");
        }

        /// <summary>
        /// Shows the current CharLevel, so it should run after the level has been raised.
        /// </summary>
        public void CreateEffectLevelUp()
        {
            if (this.Container == null)
                return;

            this.Container.AddChild(new CharTextPanel(
                CharTextPanel.CharTextTypes.LevelUp, this.CharLevel,
                this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                this.Container.ContentSize.Width / 2,
                0), ZORDER_TEXTS);
        }

        /// <summary>
        /// Rebuild the walking sprite (after a transformation).
        /// </summary>
        public void RefreshWalkSprite()
        {
            if (this.Container == null)
                return;

            CCNode parent = this.Container.Parent;
            int zOrder = this.Container.ZOrder;
            this.Container.RemoveFromParentAndCleanup(true);
            this.Container = null;
            this.WalkSprite = null;
            InitAsset();
            if (parent != null)
            {
                parent.AddChild(this.Container, zOrder);
            }
        }

        #region Rogue spell states
        /// <summary>
        /// True while a "defend next attacks" effect is active: the next attack is parried (one per attack).
        /// </summary>
        public bool IsDefendingAttack()
        {
            if (SpellEffects != null)
            {
                for (int i = SpellEffects.Count - 1; i >= 0; i--)
                {
                    GameCardSpell effect = SpellEffects[i];
                    if (effect.Effect.DefendNextAttacks > 0)
                    {
                        effect.Effect.DefendNextAttacks--;
                        if (effect.Effect.DefendNextAttacks <= 0)
                        {
                            SpellEffects.RemoveAt(i);
                        }
                        CreateDefenseEffect();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True while an effect keeps the character alive (1 HP left instead of dying).
        /// </summary>
        public bool IsUnkillable()
        {
            return ItemEffects != null && ItemEffects.Any(x => x.IsUnkillableOneTurn);
        }

        public bool HasDoubleDamage()
        {
            return SpellEffects != null && SpellEffects.Any(x => x.Effect.DoubleDamageTurns > 0);
        }

        public bool IsAttackDefenseSwitched()
        {
            return SpellEffects != null && SpellEffects.Any(x => x.Effect.SwitchAttackDefenseTurns > 0);
        }
        #endregion

        /// <summary>
        /// The key item that opens a lock of the given type (keys 1-4), or null.
        /// </summary>
        public GameCardItem GetItemByRequiredKey(int requiredKeyType)
        {
            if (Items == null)
                return null;

            return Items.FirstOrDefault(x => x.KeyType == requiredKeyType);
        }

        /// <summary>
        /// Colour of the portrait frame: heroes, mercenaries/evoked creatures, captains, bosses and other enemies.
        /// </summary>
        public CCColor3B GetIconBgColor()
        {
            if (IsHero)
                return new CCColor3B(90, 160, 255);
            if (IsMercenary || IsHeroCreature)
                return new CCColor3B(110, 220, 110);
            if (IsBoss)
                return new CCColor3B(200, 60, 220);
            if (IsEnemyCaptain)
                return new CCColor3B(255, 170, 40);
            return new CCColor3B(230, 60, 60);
        }

        /// <summary>
        /// Does nothing before InitAsset. Called from the CurrentHealthPoints setter.
        /// </summary>
        public void UpdateHpBar()
        {
            if (this.hpBar != null)
            {
                this.hpBar.Value = this.CurrentHealthPoints;
            }
        }

        /// <summary>
        /// The bar's maximum is only refreshed here, so equipment changes that alter max HP need
        /// this call to show up.
        /// </summary>
        public void UpdateHpBarMax()
        {
            if (this.hpBar != null)
            {
                this.hpBar.MaxValue = this.GetMaxHealthPoints();
            }
        }

        /// <summary>
        /// Runs from the counter setters, including during loading and before InitAsset, so it
        /// checks for missing sprites and logs any exception instead of throwing.
        /// </summary>
        public void UpdateActionsIcons()
        {
            try
            {
                if (this.IsHero || this.IsHeroCreature)
                {
                    if (this.actionAttackSprite != null && this.actionMoveSprite != null)
                    {
                        this.actionAttackSprite.Visible = this.HasAttackOrSearchActions();
                        this.actionMoveSprite.Visible = this.IsMovementAllowed();
                    }
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error updating actions: " + ex);
            }
        }

        /// <summary>
        /// Ignores amounts of 0 or less and stops at 0.
        /// </summary>
        public void RemoveMagicPoints(int removeAmount)
        {
            if (removeAmount > 0)
            {
                this.CurrentMagicPoints -= removeAmount;
                if (CurrentMagicPoints <= 0)
                {
                    CurrentMagicPoints = 0;
                }
            }
        }

        /// <summary>
        /// An amount of 0 or less counts as fully blocked and only plays the defense effect.
        /// Otherwise HP drops, clamped at 0, and the character is killed or hurt. The full
        /// requested amount goes into the statistics: a 5-point hit on a monster with 3 HP leaves 0
        /// HP and records 5 damage done. Kill does not run Hurt's removal of until-hurt effects.
        /// </summary>
        public void RemoveHealthPoints(LevelCharacter attacker, int removeAmount)
        {
            if (removeAmount > 0)
            {
                this.CurrentHealthPoints -= removeAmount;
                if (CurrentHealthPoints <= 0)
                {
                    CurrentHealthPoints = 0;
                    Kill(attacker);
                }
                else
                {
                    Hurt(attacker, removeAmount);
                }

                if (IsMonster)
                {
                    XQContext.StatsIncreaseDamageDone(removeAmount);
                }
                else
                {
                    XQContext.StatsIncreaseDamageTaken(removeAmount);
                }
            }
            else
            {
                CreateDefenseEffect();
            }
        }

        /// <summary>
        /// No cap; the setter refreshes the move icon.
        /// </summary>
        public void IncreaseCurrentMovementSteps(int increaseSteps)
        {
            this.CurrentMovementSteps += increaseSteps;
        }

        /// <summary>
        /// No cap; the setter refreshes the attack icon.
        /// </summary>
        public void IncreaseCurrentAttackActions(int increaseActions)
        {
            this.CurrentAttackOrSearchActions += increaseActions;
        }

        /// <summary>
        /// Capped at the maximum, but the floating text shows the amount requested: 8/10 HP healed
        /// by 5 ends at 10 and still shows 5.
        /// </summary>
        public void IncreaseCurrentHealthPoints(int increaseLifePoints)
        {
            int hp = this.CurrentHealthPoints;

            hp += increaseLifePoints;

            if (hp > this.GetMaxHealthPoints())
            {
                hp = this.GetMaxHealthPoints();
            }

            this.CurrentHealthPoints = hp;

            this.CreateEffectHeal(increaseLifePoints);
        }

        /// <summary>
        /// Same capping for magic points, with the restore-magic effect showing the requested
        /// amount.
        /// </summary>
        public void IncreaseCurrentMagicPoints(int increaseMagicPoints)
        {
            int hp = this.CurrentMagicPoints;

            hp += increaseMagicPoints;

            if (hp > this.GetMaxMagicPoints())
            {
                hp = this.GetMaxMagicPoints();
            }

            this.CurrentMagicPoints = hp;

            this.CreateEffectRestoreMagicPoints(increaseMagicPoints);
        }


        /// <summary>
        /// Keeps at most one effect per SpellType, and a repeat cast is ignored without refreshing
        /// the existing counters. The stored copy is a clone, so counting it down leaves the
        /// original spell card intact. SpellEffects must not be null.
        /// </summary>
        public void AddSpellEffects(GameCardSpell spell)
        {
            foreach (GameCardSpell effect in SpellEffects)
            {
                if (effect.SpellType == spell.SpellType)
                {
                    return;
                }
            }

            GameCardSpell newEffect = ObjectHelper<GameCardSpell>.Clone(spell);
            newEffect.Init();
            SpellEffects.Add(newEffect);
        }

        /// <summary>
        /// Refuses a second effect of the same ItemType, and treats the A and B variants of the
        /// one-turn attack items, and of the defense items, as one family, so at most one of each
        /// family is active.
        /// </summary>
        public void AddItemEffects(GameCardItem item)
        {
            foreach (GameCardItem effect in ItemEffects)
            {
                if (effect.ItemType == item.ItemType
                    || ((effect.ItemType == XQConsts.ItemCardTypes.IncreaseAttackTurnA || effect.ItemType == XQConsts.ItemCardTypes.IncreaseAttackTurnB)
                            && (item.ItemType == XQConsts.ItemCardTypes.IncreaseAttackTurnA || item.ItemType == XQConsts.ItemCardTypes.IncreaseAttackTurnB))
                    || ((effect.ItemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnA || effect.ItemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnB)
                            && (item.ItemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnA || item.ItemType == XQConsts.ItemCardTypes.IncreaseDefenseTurnB)))
                {
                    return;
                }
            }

            GameCardItem newEffect = ObjectHelper<GameCardItem>.Clone(item);
            newEffect.Init();
            ItemEffects.Add(newEffect);
        }

        public virtual bool IsTurnSkipped()
        {
            return (this.isSkippingNextTurn);
        }

        /// <summary>
        /// Starts from the given hero's gold factor (1 without a hero) and doubles it for each
        /// active DoubleGoldTurns effect on this character, then truncates. Example: 15 gold at
        /// factor 1.25 gives 18.75, truncated to 18; with one doubling effect, 15 x 2.5 gives 37.
        /// </summary>
        public void IncreasePlayerGold(LevelCharacter hero, int goldAmount)
        {
            float currentGoldFactor = 1f;
            if (hero != null)
            {
                currentGoldFactor = hero.GetCurrentGoldFactor();
            }
            if (SpellEffects != null)
            {
                foreach (GameCardSpell effect in SpellEffects)
                {
                    if (effect.Effect.DoubleGoldTurns > 0)
                    {
                        currentGoldFactor *= 2;
                    }
                }
            }
            int realGoldAmount = (int)(goldAmount * currentGoldFactor);
            XQContext.AddPlayerGold(realGoldAmount);

            if (Container != null)
            {
                Container.AddChild(new CharTextPanel(
                    CharTextPanel.CharTextTypes.Gold, realGoldAmount,
                    this.Container.ContentSize.Width, this.Container.ContentSize.Height,
                    this.Container.ContentSize.Width / 2,
                    0), ZORDER_TEXTS);
            }

            UIHelper.PlayEffect("sounds/sfx/sfx_coins");
        }

        /// <summary>
        /// Records which portal a Hero used, then fades the container out and removes it. The delay
        /// is shorter in fast-movement mode, followed by a 0.45 s fade. Row and Col are not changed
        /// here.
        /// </summary>
        public void ExitDungeon(LevelItem exitItem)
        {
            Status = CharStatuses.Exited;

            if (exitItem != null && this is Hero)
            {
                ((Hero)this).ExitedExitIndex = exitItem.PortalId;
                ((Hero)this).ExitedExitIsPrimary = exitItem.IsSpecial;
            }

            float delayTime = XQContext.Settings.IsFastMovements ? .22f : .34f;
            CCDelayTime delay = new CCDelayTime(delayTime);
            CCFadeOut fadeOut = new CCFadeOut(.45f);
            CCRemoveSelf remove = new CCRemoveSelf(true);
            CCSequence seq = new CCSequence(delay, fadeOut, remove);

            if (this.Container != null)
            {
                this.Container.RunAction(seq);
            }
        }

        /// <summary>
        /// Percentage of the current maximum: 3 of 10 HP gives 30.
        /// </summary>
        public float GetCurrentHealthPct()
        {
            return (this.CurrentHealthPoints * 100f) / this.GetMaxHealthPoints();
        }


        public bool CanPassOverTraps()
        {
            if (SpellEffects != null)
            {
                foreach (GameCardSpell effect in SpellEffects)
                {
                    if (effect.Effect.PassOverTrapsTurns > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each positive percentage bonus adds to a base of 1: bonuses of 10 and 15 give 1.25.
        /// </summary>
        public float GetCurrentGoldFactor()
        {
            float goldFactor = 1f;
            if (Equipments != null)
            {
                foreach (GameCardEquipment equip in Equipments)
                {
                    if (equip.Effect.IncreaseGoldFactor > 0)
                    {
                        goldFactor += (equip.Effect.IncreaseGoldFactor / 100f); ;
                    }
                }
            }


            return goldFactor;
        }

        /// <summary>
        /// Unlike the gold factor, luck starts at 0: bonuses of 5 and 10 give 0.15.
        /// </summary>
        public float GetCurrentLuckFactor()
        {
            float luckFactor = 0;
            if (Equipments != null)
            {
                foreach (GameCardEquipment equip in Equipments)
                {
                    if (equip.Effect.IncreaseLuckFactor > 0)
                    {
                        luckFactor += (equip.Effect.IncreaseLuckFactor / 100f);
                    }
                }
            }

            return luckFactor;
        }

        /// <summary>
        /// Takes the first positive percentage found in equipment order; values are not summed.
        /// </summary>
        public float GetAttackStunPct()
        {
            if (Equipments != null)
            {
                foreach (GameCardEquipment equip in Equipments)
                {
                    if (equip.Effect.TargetSkipTurnPct > 0)
                    {
                        return equip.Effect.TargetSkipTurnPct;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// True only while steps remain queued. Because each step is dequeued before it animates,
        /// this is already false while the final tile's move is still playing.
        /// </summary>
        public bool IsMoving()
        {
            return (this.Status == CharStatuses.Idle || this.Status == CharStatuses.Moving) && this.movingPath != null && this.movingPath.Count > 0;
        }


        /// <summary>
        /// Requires InitAsset to have run, since WalkSprite and walkAnimation are used directly.
        /// The path is copied, so the caller's list is left alone. Existing sprite actions are
        /// stopped before the shared walk animation is started again, then the looping steps sound
        /// starts and the first step begins.
        /// </summary>
        public void MoveCharacter(List<int[]> path, float movementTimeSec)
        {
            this.SetHasMoved();
            this.movementTimeSec = movementTimeSec;

            this.movingPath = new List<int[]>();
            this.movingPath.AddRange(path);

            this.Status = LevelCharacter.CharStatuses.Moving;

            this.WalkSprite.StopAllActions();
            this.WalkSprite.RunAction(this.walkAnimation);

            this.StepsSfxId = UIHelper.PlayEffect("sounds/sfx/sfx_steps", true);

            this.ContinueCharacterMovement();
        }

        public void StopStepsSfx()
        {
            if (StepsSfxId != 0)
            {
                UIHelper.StopEffect(StepsSfxId);
                StepsSfxId = 0;
            }
        }

        /// <summary>
        /// Restarts the loop only when an id was kept, as PauseSoundEffects leaves it.
        /// </summary>
        public void ResumeSoundEffects()
        {
            if (StepsSfxId != 0)
            {
                StepsSfxId = UIHelper.PlayEffect("sounds/sfx/sfx_steps", true);
            }
        }

        public void PauseSoundEffects()
        {
            if (StepsSfxId != 0)
            {
                UIHelper.StopEffect(StepsSfxId);
            }
        }

        /// <summary>
        /// Each call dequeues one tile, updates Row and Col before animating, spends one step and
        /// asks the listener whether to continue. It then rotates, moves and schedules itself again
        /// after the move. A 3-tile path makes three such calls, and the fourth finds the path
        /// empty and finishes. Dead or Exited status is left unchanged at the end.
        /// </summary>
        protected void ContinueCharacterMovement()
        {
            if (this.movingPath.Count > 0)
            {
                int[] temp = this.movingPath[0];
                this.movingPath.RemoveAt(0);

                CCRect tileLocation = LevelHelper.GetCharacterLocation(temp[0], temp[1]);
                float rotation = LevelHelper.GetCharacterRotation(this.Row, this.Col, temp[0], temp[1]);

                int prevRow = this.Row;
                int prevCol = this.Col;

                this.Row = temp[0];
                this.Col = temp[1];
                CurrentMovementSteps--;

                // A false answer empties the queue, but this tile's move still runs and its
                // callback lands in the finishing branch.
                if (this._locationChangedDelegate != null && !this._locationChangedDelegate(this, prevRow, prevCol))
                {
                    this.movingPath.Clear();
                }

                this.RotateCharacter(rotation);

                CCMoveTo moveTo = new CCMoveTo(this.movementTimeSec, tileLocation.Origin);
                CCCallFunc func = new CCCallFunc(this.ContinueCharacterMovement);
                CCSequence seq = new CCSequence(moveTo, func);

                // If starting the move throws, every action on the container is stopped and the
                // same sequence is started once more.
                try
                {
                    this.Container.RunAction(seq);
                }
                catch
                {
                    this.Container.StopAllActions();
                    this.Container.RunAction(seq);
                }
            }
            else
            {
                if (this.Status == LevelCharacter.CharStatuses.Moving)
                {
                    this.Status = LevelCharacter.CharStatuses.Idle;
                }

                this.WalkSprite.StopAllActions();
                StopStepsSfx();

                if (this._endMovementDelegate != null)
                {
                    this._endMovementDelegate(this);
                }
            }
        }

        /// <summary>
        /// Does nothing when the sprite is already at the target angle. Tag 200 lets a new turn
        /// cancel an unfinished one without stopping the walk animation, and separate copies are
        /// run on the sprite and the HP bar so each node has its own action. Errors are logged, not
        /// thrown.
        /// </summary>
        private void RotateCharacter(float rotation)
        {
            try
            {
                if (this.WalkSprite.Rotation != rotation)
                {
                    this.SpriteRotation = rotation;

                    CCRotateTo rotateTo;

                    rotateTo = new CCRotateTo(.2f, rotation);
                    rotateTo.Tag = 200;

                    this.WalkSprite.StopActionByTag(200);
                    this.WalkSprite.RunAction(rotateTo.Copy());

                    this.hpBar.StopActionByTag(200);
                    this.hpBar.RunAction(rotateTo.Copy());
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error rotating: " + ex);
            }
        }

        /// <summary>
        /// Identity is CharId alone, so a clone or a reloaded copy with the same id compares equal.
        /// </summary>
        public override bool Equals(object o)
        {
            return (o != null && o is LevelCharacter && ((LevelCharacter)o).CharId == this.CharId);
        }

        public void RotateTowards(LevelCharacter enemy)
        {
            float rotation = LevelHelper.GetCharacterRotation(this.Row, this.Col, enemy.Row, enemy.Col);
            RotateCharacter(rotation);
        }

        public void RotateTowards(Scenes.Game.Items.LevelItem item)
        {
            float rotation = LevelHelper.GetCharacterRotation(this.Row, this.Col, item.Row, item.Col);
            RotateCharacter(rotation);
        }

        /// <summary>
        /// Returns 0 before InitAsset. Backstab checks read this value.
        /// </summary>
        public float GetCurrentRotation()
        {
            if (this.WalkSprite == null)
                return 0f;
            else
                return this.WalkSprite.Rotation;
        }


        /// <summary>
        /// Returns a new list, empty when Spells is null, holding only the spells whose
        /// IsCastableInGame accepts this character.
        /// </summary>
        public List<GameCardSpell> GetCastableSpells()
        {
            List<GameCardSpell> cards = new List<GameCardSpell>();
            if (Spells != null)
            {
                cards.AddRange(Spells.Where(x => x.IsCastableInGame(this)).ToList());
            }

            return cards;
        }

    }
}
