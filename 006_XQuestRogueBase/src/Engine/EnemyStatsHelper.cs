/*
 * Sets up the enemies' numbers: base stats and kill rewards scaled by character level, weapon and
 * armor cards, and spell lists per equipment tier. It also turns a level's difficulty into an
 * enemy level and an equipment tier, picks a random regular enemy type by how close its strength
 * is to a target, and prices the three hireable mercenaries. Apart from the resource lookup, every
 * method reads only its arguments, the shared random generator and one static list. That list is
 * built when the class is first used. Each random pick overwrites the list's scores and reorders
 * it in place. GetRecruitableMercenaries reuses GetEnemyEquipmentLevel and then rescales the gold
 * on the enemies it builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Engine
{
    /// <summary>
    /// All members are static, and the class keeps no per-enemy state. The only shared data is the
    /// strength list below, so the stat, equipment and spell methods return the same result for the
    /// same arguments.
    /// </summary>
    public class EnemyStatsHelper
    {
#region AddInitStatistics
        #region statics
        /// <summary>
        /// Filled with 16 entries by LoadEnemyStrengthStats, one per regular enemy type; bosses,
        /// evo, trasf and merc types are absent. GetRandomEnemyByStrength overwrites each entry's
        /// CalcValue and sorts the list in place on every call, so both the scores and the order
        /// left behind depend on the previous pick's arguments.
        /// </summary>
        private static List<EnemyStrengthStats> enemyStrengthStats;
        /// <summary>
        /// The static constructor runs before any static member of the class is first used. That
        /// guarantees the strength list exists before the first random pick without any explicit
        /// setup call.
        /// </summary>
        static EnemyStatsHelper()
        {
            LoadEnemyStrengthStats();
        }
        #endregion

        #region InitEnemyStats
        /// <summary>
        /// Fills an enemy's numbers from its type. XPPerKill, StrengthGroup and SpellSlotsCount are
        /// overwritten every time. GoldPerKill, BaseHealthPoints, BaseMagicPoints and
        /// BaseMovePoints are written only while they are 0, so a value the caller set beforehand
        /// survives. StrengthLevel is set only for the 16 regular types. A type with no case leaves
        /// the enemy untouched. CharLevel must be set before the call, because every formula reads
        /// it.
        /// </summary>
        public static void InitEnemyStats(LevelCharacter enemy, XQConsts.EnemiesTypes enemyType)
        {
            // The cases share three formulas, all rounded with Convert.ToInt32, which rounds to
            // the nearest integer and sends exact halves to the even neighbour. XP = base +
            // round(1.3 × CharLevel × k). Gold = round(3k × CharLevel) + 30. Health = round(b +
            // (CharLevel − 1) × r × b), which is b × (1 + (CharLevel − 1) × r). For the regular
            // types and the bosses, the XP base is about 25 × k and the gold multiplier is exactly
            // 3 × k. Keep these in step when retuning one of them.
            switch(enemyType)
            {
                #region enemies


			    // Weakest tier, group 1 / strength level 2, the same pair stored for this type in
			    // LoadEnemyStrengthStats. Worked at CharLevel 10: XP 38, gold 60, health 3, move
			    // 9.
			    case XQConsts.EnemiesTypes.goblin_warrior:
				    // These two numbers repeat the goblin_warrior entry of the strength list. If
				    // one copy is changed and the other is not, the enemy's own StrengthGroup and
				    // the random picker stop agreeing.
				    enemy.StrengthGroup=1; enemy.StrengthLevel=2; 
					// k = 1.00 here. At CharLevel 1 the product is 1.3, which rounds to 1, giving
					// 26. At CharLevel 10 it is 13, giving 38.
					enemy.XPPerKill= 25 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)1.00); 
					// Multiplier 3 = 3 × 1.00. At CharLevel 10: 30 + 30 = 60. A caller-provided
					// nonzero GoldPerKill is left as is.
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)3*enemy.CharLevel)+30; }
				    // Base 1, rate 0.25. At CharLevel 1 the growth term is 0, so health is 1. At
				    // CharLevel 10: 1 + 9 × 0.25 = 3.25, rounded to 3.
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)1+(enemy.CharLevel-1)*(float)0.25*1)+0;}
				    // Writing 0 over 0 changes nothing; only a preset nonzero value would differ,
				    // and it is kept.
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=9;}
					// Overwritten even if the caller set it. This stays 0 for every type except
					// orc_wizard, necromancer and vampire (1) and merc_wizard (2).
					enemy.SpellSlotsCount=0;
				    break;

			    // k = 1.15, and base 29 is about 25 × 1.15. Gold multiplier 3.45 = 3 × 1.15. At
			    // CharLevel 4: XP 29 + round(5.98) = 35, and gold round(13.8) + 30 = 44. Health
			    // matches goblin_warrior; move is one lower at 8.
			    case XQConsts.EnemiesTypes.goblin_archer:
				    enemy.StrengthGroup=1; enemy.StrengthLevel=2; 
					enemy.XPPerKill= 29 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)1.15); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)3.45*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)1+(enemy.CharLevel-1)*(float)0.25*1)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=8;}
					enemy.SpellSlotsCount=0;
				    break;

			    // k = 1.10, base 28, gold multiplier 3.3000002. Health uses base 2 and rate 0.12.
			    // At CharLevel 10: XP 28 + round(14.3) = 42, gold 33 + 30 = 63, health 2 + 9 ×
			    // 0.24 = 4.16, rounded to 4.
			    case XQConsts.EnemiesTypes.zombie:
				    enemy.StrengthGroup=1; enemy.StrengthLevel=2; 
					enemy.XPPerKill= 28 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)1.10); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)3.3000002*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)2+(enemy.CharLevel-1)*(float)0.12*2)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=6;}
					enemy.SpellSlotsCount=0;
				    break;

			    // Health and move are the same as zombie's. At CharLevel 10 the gold product is
			    // 3.7500002 × 10, which sits just above 37.5 and rounds to 38, so gold is 68. XP
			    // is 31 + round(16.25) = 47.
			    case XQConsts.EnemiesTypes.mummy:
				    enemy.StrengthGroup=1; enemy.StrengthLevel=2; 
					enemy.XPPerKill= 31 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)1.25); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)3.7500002*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)2+(enemy.CharLevel-1)*(float)0.12*2)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=6;}
					enemy.SpellSlotsCount=0;
				    break;

			    // Group 2 / level 3. Health base 3, rate 0.08. At CharLevel 10: XP 32 +
			    // round(16.9) = 49, gold 39 + 30 = 69, health 3 + 9 × 0.24 = 5.16, rounded to 5.
			    case XQConsts.EnemiesTypes.orc_warrior:
				    enemy.StrengthGroup=2; enemy.StrengthLevel=3; 
					enemy.XPPerKill= 32 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)1.30); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)3.90*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)3+(enemy.CharLevel-1)*(float)0.08*3)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=7;}
					enemy.SpellSlotsCount=0;
				    break;

			    // The only group-2 type with magic: MP 2 and one spell slot. GetEnemySpells gives
			    // it one spell from tier 1 up and none at tier 0. At CharLevel 10: XP 34 +
			    // round(17.55) = 52, health 3.25, rounded to 3.
			    case XQConsts.EnemiesTypes.orc_wizard:
				    enemy.StrengthGroup=2; enemy.StrengthLevel=4; 
					enemy.XPPerKill= 34 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)1.35); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)4.05*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)1+(enemy.CharLevel-1)*(float)0.25*1)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=2;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=6;}
					enemy.SpellSlotsCount=1;
				    break;

			    // Same XP and gold as skeleton_warrior, and the same strength pair (2, 6). At
			    // CharLevel 10: XP 40 + round(20.8) = 61, gold 48 + 30 = 78, health 5.16, rounded
			    // to 5.
			    case XQConsts.EnemiesTypes.gnoll:
				    enemy.StrengthGroup=2; enemy.StrengthLevel=6; 
					enemy.XPPerKill= 40 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)1.60); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)4.80*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)3+(enemy.CharLevel-1)*(float)0.08*3)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=7;}
					enemy.SpellSlotsCount=0;
				    break;

			    // Differs from gnoll only in health base 2 and rate 0.12. At CharLevel 10 that
			    // gives 4.16, rounded to 4, against gnoll's 5.
			    case XQConsts.EnemiesTypes.skeleton_warrior:
				    enemy.StrengthGroup=2; enemy.StrengthLevel=6; 
					enemy.XPPerKill= 40 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)1.60); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)4.80*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)2+(enemy.CharLevel-1)*(float)0.12*2)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=7;}
					enemy.SpellSlotsCount=0;
				    break;

			    // At CharLevel 10 the gold product is exactly 52.5. Convert.ToInt32 rounds that
			    // half to the even 52, so gold is 82, not 83. XP 44 + round(22.75) = 67. Health 3
			    // + 9 × 0.36 = 6.24, rounded to 6.
			    case XQConsts.EnemiesTypes.burgbear:
				    enemy.StrengthGroup=3; enemy.StrengthLevel=8; 
					enemy.XPPerKill= 44 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)1.75); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)5.25*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)3+(enemy.CharLevel-1)*(float)0.12*3)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=8;}
					enemy.SpellSlotsCount=0;
				    break;

			    // Rate 0.20 makes health grow fastest among the group-3 types. At CharLevel 10: 2
			    // + 9 × 0.4 = 5.6, rounded to 6. XP 48 + round(24.7) = 73. Gold 57 + 30 = 87.
			    case XQConsts.EnemiesTypes.arpy:
				    enemy.StrengthGroup=3; enemy.StrengthLevel=8; 
					enemy.XPPerKill= 48 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)1.90); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)5.7000003*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)2+(enemy.CharLevel-1)*(float)0.20*2)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=9;}
					enemy.SpellSlotsCount=0;
				    break;

			    // Strength level jumps to 13 within group 3. Health base 5. At CharLevel 10: XP 52
			    // + round(27.3) = 79, gold 63 + 30 = 93, health 5 + 9 × 0.3 = 7.7, rounded to 8.
			    case XQConsts.EnemiesTypes.ogre:
				    enemy.StrengthGroup=3; enemy.StrengthLevel=13; 
					enemy.XPPerKill= 52 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)2.10); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)6.30*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)5+(enemy.CharLevel-1)*(float)0.06*5)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=6;}
					enemy.SpellSlotsCount=0;
				    break;

			    // At CharLevel 10: XP 60 + round(31.2) = 91, gold 72 + 30 = 102, health 4 + 9 ×
			    // 0.2 = 5.8, rounded to 6.
			    case XQConsts.EnemiesTypes.devourer:
				    enemy.StrengthGroup=3; enemy.StrengthLevel=14; 
					enemy.XPPerKill= 60 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)2.40); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)7.2000003*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)4+(enemy.CharLevel-1)*(float)0.05*4)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=8;}
					enemy.SpellSlotsCount=0;
				    break;

			    // At CharLevel 10 the gold product is exactly 82.5, which rounds to the even 82,
			    // so gold is 112. XP 69 + round(35.75) = 105. Health 5 + 9 × 0.3 = 7.7, rounded to
			    // 8.
			    case XQConsts.EnemiesTypes.cyclop:
				    enemy.StrengthGroup=4; enemy.StrengthLevel=15; 
					enemy.XPPerKill= 69 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)2.75); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)8.25*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)5+(enemy.CharLevel-1)*(float)0.06*5)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=6;}
					enemy.SpellSlotsCount=0;
				    break;

			    // MP 2 and one slot line up with the single spell GetEnemySpells gives it from
			    // tier 1. At CharLevel 10: XP 75 + 39 = 114, gold 90 + 30 = 120, health 4 + 9 ×
			    // 0.2 = 5.8, rounded to 6.
			    case XQConsts.EnemiesTypes.necromancer:
				    enemy.StrengthGroup=4; enemy.StrengthLevel=17; 
					enemy.XPPerKill= 75 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)3.00); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)9.00*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)4+(enemy.CharLevel-1)*(float)0.05*4)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=2;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=6;}
					enemy.SpellSlotsCount=1;
				    break;

			    // Same strength pair (4, 17) as necromancer but a higher multiplier. At CharLevel
			    // 10: XP 80 + round(41.6) = 122, gold 96 + 30 = 126, health 6, move 8.
			    case XQConsts.EnemiesTypes.vampire:
				    enemy.StrengthGroup=4; enemy.StrengthLevel=17; 
					enemy.XPPerKill= 80 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)3.20); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)9.60*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)4+(enemy.CharLevel-1)*(float)0.05*4)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=2;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=8;}
					enemy.SpellSlotsCount=1;
				    break;

			    // The highest regular strength level, 18. At CharLevel 10: XP 85 + round(44.2) =
			    // 129, gold 102 + 30 = 132, health 7.7, rounded to 8.
			    case XQConsts.EnemiesTypes.chaos_warrior:
				    enemy.StrengthGroup=4; enemy.StrengthLevel=18; 
					enemy.XPPerKill= 85 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)3.40); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)10.200001*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)5+(enemy.CharLevel-1)*(float)0.06*5)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=8;}
					enemy.SpellSlotsCount=0;
				    break;

			    // Bosses set StrengthGroup 5 but not StrengthLevel, which keeps whatever value the
			    // enemy already had. None of them is in the strength list, so
			    // GetRandomEnemyByStrength cannot return a boss. At CharLevel 10: XP 625 + 325 =
			    // 950, gold 750 + 30 = 780, health 8 + 9 × 0.4 = 11.6, rounded to 12.
			    case XQConsts.EnemiesTypes.boss_eyebeast:
				    enemy.StrengthGroup=5; 
					enemy.XPPerKill= 625 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)25.00); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)75.00*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)8+(enemy.CharLevel-1)*(float)0.05*8)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=9;}
					enemy.SpellSlotsCount=0;
				    break;

			    // Base 688 is about 25 × 27.5. At CharLevel 10: gold 825 + 30 = 855, health 9 + 9
			    // × 0.63 = 14.67, rounded to 15.
			    case XQConsts.EnemiesTypes.boss_worm:
				    enemy.StrengthGroup=5; 
					enemy.XPPerKill= 688 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)27.50); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)82.50*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)9+(enemy.CharLevel-1)*(float)0.07*9)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=9;}
					enemy.SpellSlotsCount=0;
				    break;

			    // At CharLevel 10: XP 750 + 390 = 1140, gold 900 + 30 = 930, health 10 + 9 × 0.6 =
			    // 15.4, rounded to 15.
			    case XQConsts.EnemiesTypes.boss_skeleton:
				    enemy.StrengthGroup=5; 
					enemy.XPPerKill= 750 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)30.00); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)90.00*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)10+(enemy.CharLevel-1)*(float)0.06*10)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=9;}
					enemy.SpellSlotsCount=0;
				    break;

			    // At CharLevel 10 the gold product 97.50001 × 10 lands just above 975 and rounds
			    // to 975, giving 1005. Health 12 + 9 × 0.6 = 17.4, rounded to 17.
			    case XQConsts.EnemiesTypes.boss_demon:
				    enemy.StrengthGroup=5; 
					enemy.XPPerKill= 812 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)32.50); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)97.50001*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)12+(enemy.CharLevel-1)*(float)0.05*12)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=9;}
					enemy.SpellSlotsCount=0;
				    break;

			    // The largest numbers in the table. At CharLevel 10: XP 875 + 455 = 1330, gold
			    // 1050 + 30 = 1080, health 14 + 9 × 0.56 = 19.04, rounded to 19.
			    case XQConsts.EnemiesTypes.boss_dragon:
				    enemy.StrengthGroup=5; 
					enemy.XPPerKill= 875 + Convert.ToInt32((float)1.3*enemy.CharLevel*(float)35.00); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)105.00001*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)14+(enemy.CharLevel-1)*(float)0.04*14)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=9;}
					enemy.SpellSlotsCount=0;
				    break;

			    // Group 0 and zero multipliers, so XP is 0 at any level. Unpreset gold is 30. The
			    // health formula yields 0, so BaseHealthPoints stays 0 unless the caller set it.
			    // Among the evo types only move differs.
			    case XQConsts.EnemiesTypes.evo_minotaur:
				    enemy.StrengthGroup=0; 
					enemy.XPPerKill= Convert.ToInt32((float)1.3*enemy.CharLevel*(float)0); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)0*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)0+(enemy.CharLevel-1)*(float)0*0)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=6;}
					enemy.SpellSlotsCount=0;
				    break;

			    // Same numbers as evo_minotaur: XP 0, gold 30 if unset, health left at 0 unless
			    // preset, move 6.
			    case XQConsts.EnemiesTypes.evo_golem:
				    enemy.StrengthGroup=0; 
					enemy.XPPerKill= Convert.ToInt32((float)1.3*enemy.CharLevel*(float)0); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)0*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)0+(enemy.CharLevel-1)*(float)0*0)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=6;}
					enemy.SpellSlotsCount=0;
				    break;

			    // Same as the other evo types except move 8.
			    case XQConsts.EnemiesTypes.evo_minion:
				    enemy.StrengthGroup=0; 
					enemy.XPPerKill= Convert.ToInt32((float)1.3*enemy.CharLevel*(float)0); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)0*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)0+(enemy.CharLevel-1)*(float)0*0)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=8;}
					enemy.SpellSlotsCount=0;
				    break;

			    // XP is 0, but unlike the evo types health has a real base. At CharLevel 10: 6 + 9
			    // × 0.3 = 8.7, rounded to 9.
			    case XQConsts.EnemiesTypes.trasf_druid1:
				    enemy.StrengthGroup=0; 
					enemy.XPPerKill= Convert.ToInt32((float)1.3*enemy.CharLevel*(float)0); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)0*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)6+(enemy.CharLevel-1)*(float)0.05*6)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=7;}
					enemy.SpellSlotsCount=0;
				    break;

			    // At CharLevel 10: 7 + 9 × 0.35 = 10.15, rounded to 10. Move 9 is the highest of
			    // the three trasf types.
			    case XQConsts.EnemiesTypes.trasf_druid2:
				    enemy.StrengthGroup=0; 
					enemy.XPPerKill= Convert.ToInt32((float)1.3*enemy.CharLevel*(float)0); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)0*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)7+(enemy.CharLevel-1)*(float)0.05*7)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=9;}
					enemy.SpellSlotsCount=0;
				    break;

			    // At CharLevel 10: 8 + 9 × 0.4 = 11.6, rounded to 12.
			    case XQConsts.EnemiesTypes.trasf_druid3:
				    enemy.StrengthGroup=0; 
					enemy.XPPerKill= Convert.ToInt32((float)1.3*enemy.CharLevel*(float)0); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)0*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)8+(enemy.CharLevel-1)*(float)0.05*8)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=6;}
					enemy.SpellSlotsCount=0;
				    break;

			    // Mercenary XP has no constant base. At CharLevel 10 it is round(9.75) = 10. The
			    // gold multipliers 600 / 800 / 720 are 800 × 0.75 / 1.00 / 0.90, the same ratios
			    // as the XP multipliers. At CharLevel 10 this type's gold is 6030, before
			    // GetRecruitableMercenaries rescales it.
			    case XQConsts.EnemiesTypes.merc_archer:
				    enemy.StrengthGroup=0; 
					enemy.XPPerKill= Convert.ToInt32((float)1.3*enemy.CharLevel*(float)0.75); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)600*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)5+(enemy.CharLevel-1)*(float)0.06*5)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=9;}
					enemy.SpellSlotsCount=0;
				    break;

			    // At CharLevel 10: XP 13, gold 8030, health 7 + 9 × 0.42 = 10.78, rounded to 11.
			    case XQConsts.EnemiesTypes.merc_fighter:
				    enemy.StrengthGroup=0; 
					enemy.XPPerKill= Convert.ToInt32((float)1.3*enemy.CharLevel*(float)1.00); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)800*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)7+(enemy.CharLevel-1)*(float)0.06*7)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=0;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=7;}
					enemy.SpellSlotsCount=0;
				    break;

			    // MP 4 and two slots match the two spells GetEnemySpells gives it from tier 1 (one
			    // at tier 0). At CharLevel 10: XP round(11.7) = 12, gold 7230, health 4 + 9 × 0.24
			    // = 6.16, rounded to 6.
			    case XQConsts.EnemiesTypes.merc_wizard:
				    enemy.StrengthGroup=0; 
					enemy.XPPerKill= Convert.ToInt32((float)1.3*enemy.CharLevel*(float)0.90); 
					if(enemy.GoldPerKill == 0) { enemy.GoldPerKill= Convert.ToInt32((float)720*enemy.CharLevel)+30; }
				    if(enemy.BaseHealthPoints == 0) { enemy.BaseHealthPoints=Convert.ToInt32((float)4+(enemy.CharLevel-1)*(float)0.06*4)+0;}
				    if(enemy.BaseMagicPoints == 0) { enemy.BaseMagicPoints=4;}
				    if(enemy.BaseMovePoints == 0) { enemy.BaseMovePoints=8;}
					enemy.SpellSlotsCount=2;
				    break;
                #endregion
            }
        }
        #endregion
#endregion

#region GetEnemyWeaponArmor
        /// <summary>
        /// Builds a new weapon card for one enemy type and equipment tier. Tiers 0 to 3 are matched
        /// exactly. Any other value, including negatives and values above 4, takes the last branch.
        /// A type with no case in the chosen branch gets a card with only its category set here.
        /// Each case passes four dice counts to DiceHelper.GetDiceArray, and every case that sets a
        /// Special field also sets HasSpecialEffect.
        /// </summary>
        public static GameCardEquipment GetEnemyWeapon(XQConsts.EnemiesTypes enemyType, int equipmentLevel)
        {
            // A new instance per call, so enemies of the same type do not share one card object.
            GameCardEquipment enemyEquipment = new GameCardEquipment(XQConsts.EquipCardTypes.EnemyWeapon);
            // The category is set right after construction; every branch below only adds dice and
            // effects on top of it.
            enemyEquipment.EquipmentCategory = XQConsts.EquipCategories.Weapon;

            // Tier 0. GetEnemyEquipmentLevel returns it for difficulty below 5 when the enemy is
            // not a captain.
            if (equipmentLevel == 0)
            {
                // Unlisted types fall through with no dice; the card still comes back.
                switch (enemyType)
                {
                    // The evo, trasf and merc cases come first in each tier. Their order within
                    // the switch has no effect on the result.
                    case XQConsts.EnemiesTypes.evo_minotaur:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        break;

                    // The golem sets IsTargetSkipTurn at every tier, as do trasf_druid3,
                    // boss_eyebeast and boss_skeleton. HasSpecialEffect is set alongside it, so an
                    // added special should set both.
                    case XQConsts.EnemiesTypes.evo_golem:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.evo_minion:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid1:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid2:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid3:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    // Ranged attack lives on Effect, not Special, so it is set without
                    // HasSpecialEffect. goblin_archer, orc_wizard, necromancer, merc_archer and
                    // merc_wizard are the types that get it, at every tier.
                    case XQConsts.EnemiesTypes.merc_archer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;

                    case XQConsts.EnemiesTypes.merc_fighter:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.merc_wizard:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;


                    case XQConsts.EnemiesTypes.goblin_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 0);
                        break;
                    // Same dice as goblin_warrior at this tier; the ranged flag is the only
                    // difference.
                    case XQConsts.EnemiesTypes.goblin_archer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.zombie:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.mummy:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.orc_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.orc_wizard:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.gnoll:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;

                    // IncreaseResult grows with the tier: 1 at tiers 0 and 1, 2 at tier 2, and 3
                    // at tier 3 and above.
                    case XQConsts.EnemiesTypes.arpy:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseResult = 1;
                        break;
                    // IncreaseActions stays 1 at every tier; only the dice change with the tier.
                    case XQConsts.EnemiesTypes.ogre:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseActions = 1;
                        break;
                    // IsIgnoreTargetBaseDefense appears at every tier for devourer, chaos_warrior,
                    // boss_worm and boss_demon.
                    case XQConsts.EnemiesTypes.devourer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    // The 50 percent life gain on damage is the same at every tier for cyclop.
                    case XQConsts.EnemiesTypes.cyclop:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseLifeEqualToDamagePct = 50.0f;
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.vampire:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;


                        #region bosses
                    // Each boss keeps one special across all tiers; only its dice, and for the
                    // dragon the life amount, change.
                    case XQConsts.EnemiesTypes.boss_eyebeast:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_worm:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 2);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 2);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_demon:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    // IncreaseLifeAmount rises from 2 here to 3 at tier 1 and 4 from tier 2 on.
                    case XQConsts.EnemiesTypes.boss_dragon:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseLifeAmount = 2;
                        break;
                        #endregion bosses

                }
            }
            else if (equipmentLevel == 1)
            {
                // Tier 1, for difficulty 5 to 9, or a captain one band lower.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.evo_minotaur:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.evo_golem:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 1, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.evo_minion:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid1:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid2:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid3:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    // At tiers 0 and 1 the mercenaries carry no special effect; specials start at
                    // tier 2.
                    case XQConsts.EnemiesTypes.merc_archer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;

                    case XQConsts.EnemiesTypes.merc_fighter:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.merc_wizard:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;


                    case XQConsts.EnemiesTypes.goblin_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.goblin_archer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.zombie:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.mummy:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.orc_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.orc_wizard:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(3, 0, 0, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.gnoll:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 1);
                        break;
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 0, 0);
                        break;
                    // Same IncreaseResult as tier 0; the dice are the only change.
                    case XQConsts.EnemiesTypes.arpy:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseResult = 1;
                        break;
                    case XQConsts.EnemiesTypes.ogre:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseActions = 1;
                        break;
                    case XQConsts.EnemiesTypes.devourer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 0, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseLifeEqualToDamagePct = 50.0f;
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 1);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.vampire:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;


                        #region bosses
                    case XQConsts.EnemiesTypes.boss_eyebeast:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 2, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_worm:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 3);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_demon:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 3);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    // The dragon's life amount is 3 at this tier.
                    case XQConsts.EnemiesTypes.boss_dragon:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 3);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseLifeAmount = 3;
                        break;
                        #endregion bosses
                }
            }
            else if (equipmentLevel == 2)
            {
                // Tier 2, for difficulty 10 to 14. From here on all three mercenaries gain a
                // special: the archer IsDoubleResult, the fighter IsTargetSkipTurn, the wizard
                // IncreaseMagicAmount.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.evo_minotaur:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.evo_golem:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.evo_minion:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid1:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid2:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid3:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    // IsDoubleResult stays on the archer at tiers 2, 3 and 4.
                    case XQConsts.EnemiesTypes.merc_archer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 1);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsDoubleResult = true;
                        break;

                    // The fighter's skip-turn special starts at this tier and continues through
                    // tier 4.
                    case XQConsts.EnemiesTypes.merc_fighter:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 2);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    // IncreaseMagicAmount is 1 here and at tier 3, and 2 in the last branch.
                    case XQConsts.EnemiesTypes.merc_wizard:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseMagicAmount = 1;
                        break;


                    case XQConsts.EnemiesTypes.goblin_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 1);
                        break;
                    case XQConsts.EnemiesTypes.goblin_archer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 1);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.zombie:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 1);
                        break;
                    case XQConsts.EnemiesTypes.mummy:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 1);
                        break;
                    case XQConsts.EnemiesTypes.orc_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;
                    case XQConsts.EnemiesTypes.orc_wizard:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 1);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.gnoll:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;

                    // The arpy's bonus reaches 2 at this tier.
                    case XQConsts.EnemiesTypes.arpy:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseResult = 2;
                        break;
                    case XQConsts.EnemiesTypes.ogre:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 2, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseActions = 1;
                        break;
                    case XQConsts.EnemiesTypes.devourer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 2, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 2);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseLifeEqualToDamagePct = 50.0f;
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 1);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.vampire:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 0, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;


                        #region bosses
                    case XQConsts.EnemiesTypes.boss_eyebeast:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 3);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_worm:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 3);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 3);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_demon:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 3);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_dragon:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 4);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseLifeAmount = 4;
                        break;
                        #endregion bosses
                }
            }
            else if (equipmentLevel == 3)
            {
                // Tier 3, for difficulty 15 to 19.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.evo_minotaur:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.evo_golem:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 2);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.evo_minion:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid1:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid2:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid3:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 3);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.merc_archer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 2);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsDoubleResult = true;
                        break;

                    case XQConsts.EnemiesTypes.merc_fighter:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.merc_wizard:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 1);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseMagicAmount = 1;
                        break;


                    case XQConsts.EnemiesTypes.goblin_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 1);
                        break;
                    case XQConsts.EnemiesTypes.goblin_archer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 2, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.zombie:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        break;
                    case XQConsts.EnemiesTypes.mummy:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 2);
                        break;
                    case XQConsts.EnemiesTypes.orc_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        break;
                    case XQConsts.EnemiesTypes.orc_wizard:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.gnoll:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        break;
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        break;
                    // The arpy's bonus reaches its highest value, 3, here and keeps it in the last
                    // branch.
                    case XQConsts.EnemiesTypes.arpy:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 3, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseResult = 3;
                        break;
                    case XQConsts.EnemiesTypes.ogre:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 3, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseActions = 1;
                        break;
                    case XQConsts.EnemiesTypes.devourer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 3, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseLifeEqualToDamagePct = 50.0f;
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 3, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.vampire:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 3, 0);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;


                        #region bosses
                    case XQConsts.EnemiesTypes.boss_eyebeast:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 3);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_worm:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 3);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 4);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_demon:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 4);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_dragon:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 4);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseLifeAmount = 4;
                        break;
                        #endregion bosses
                }
            }
            else
            {
                // Reached for tier 4 and for every value not matched above. A negative
                // equipmentLevel therefore gets the strongest weapons rather than the weakest.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.evo_minotaur:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        break;

                    case XQConsts.EnemiesTypes.evo_golem:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 2);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.evo_minion:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid1:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid2:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 3);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid3:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.merc_archer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 2);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsDoubleResult = true;
                        break;

                    case XQConsts.EnemiesTypes.merc_fighter:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    // The only place the wizard's IncreaseMagicAmount is 2.
                    case XQConsts.EnemiesTypes.merc_wizard:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseMagicAmount = 2;
                        break;


                    case XQConsts.EnemiesTypes.goblin_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        break;
                    case XQConsts.EnemiesTypes.goblin_archer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.zombie:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        break;
                    case XQConsts.EnemiesTypes.mummy:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 2);
                        break;
                    case XQConsts.EnemiesTypes.orc_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 3, 0);
                        break;
                    case XQConsts.EnemiesTypes.orc_wizard:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 2);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.gnoll:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        break;
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 3, 0);
                        break;
                    case XQConsts.EnemiesTypes.arpy:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 3, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseResult = 3;
                        break;
                    case XQConsts.EnemiesTypes.ogre:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseActions = 1;
                        break;
                    case XQConsts.EnemiesTypes.devourer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseLifeEqualToDamagePct = 50.0f;
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 0);
                        enemyEquipment.Effect.IsAllowRangedAttack = true;
                        break;
                    case XQConsts.EnemiesTypes.vampire:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 3);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 3);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;


                        #region bosses
                    case XQConsts.EnemiesTypes.boss_eyebeast:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 4, 0);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_worm:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 1);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsTargetSkipTurn = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_demon:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 4);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IsIgnoreTargetBaseDefense = true;
                        break;

                    case XQConsts.EnemiesTypes.boss_dragon:
                        enemyEquipment.Effect.AttackDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 4);
                        enemyEquipment.HasSpecialEffect = true;
                        enemyEquipment.Special.IncreaseLifeAmount = 4;
                        break;
                        #endregion bosses
                }
            }

            // The card is returned even when no case matched, so callers get a weapon with no dice
            // rather than null.
            return enemyEquipment;
        }

        /// <summary>
        /// Builds the armor card on the same tier rule as GetEnemyWeapon, including negative values
        /// falling into the last branch. Cases set DefenseDiceAbsolute and, from tier 1 on,
        /// sometimes a flat DefenseFixedValueAbsolute. No armor case sets a special effect.
        /// Unlisted types get an armor card with only its category set here.
        /// </summary>
        public static GameCardEquipment GetEnemyArmor(XQConsts.EnemiesTypes enemyType, int equipmentLevel)
        {
            // A new instance per call, as with the weapon.
            GameCardEquipment enemyEquipment = new GameCardEquipment(XQConsts.EquipCardTypes.EnemyArmor);
            enemyEquipment.EquipmentCategory = XQConsts.EquipCategories.Armor;

            // At tier 0 no type gets a fixed defense value; every case sets dice only.
            if (equipmentLevel == 0)
            {
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.evo_minotaur:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;

                    // The golem's armor is two counts in the second dice slot at tier 0, then
                    // gains a fixed value of 1 at tiers 1 and 2, 2 at tier 3 and 3 in the last
                    // branch.
                    case XQConsts.EnemiesTypes.evo_golem:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.evo_minion:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid1:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid2:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid3:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;

                    // The mercenaries never get a fixed defense value at any tier; only their dice
                    // change.
                    case XQConsts.EnemiesTypes.merc_archer:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.merc_fighter:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.merc_wizard:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 0);
                        break;


                    case XQConsts.EnemiesTypes.goblin_warrior:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.goblin_archer:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.zombie:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.mummy:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.orc_warrior:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.orc_wizard:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.gnoll:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.arpy:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.ogre:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.devourer:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.vampire:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;


                        #region bosses
                    // Boss armor at tier 0 is dice only; fixed values start at tier 1.
                    case XQConsts.EnemiesTypes.boss_eyebeast:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.boss_worm:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 2);
                        break;

                    case XQConsts.EnemiesTypes.boss_demon:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        break;

                    case XQConsts.EnemiesTypes.boss_dragon:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 3);
                        break;
                        #endregion bosses
                }
            }
            else if (equipmentLevel == 1)
            {
                // Tier 1. Fixed values first appear here: golem, trasf_druid2, trasf_druid3,
                // chaos_warrior and every boss.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.evo_minotaur:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.evo_golem:
                        // The flat value is assigned together with the dice; both fields belong to
                        // the same Effect.
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.evo_minion:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid1:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid2:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 2, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid3:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.merc_archer:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.merc_fighter:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.merc_wizard:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 0);
                        break;


                    case XQConsts.EnemiesTypes.goblin_warrior:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.goblin_archer:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.zombie:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.mummy:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.orc_warrior:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 1);
                        break;
                    case XQConsts.EnemiesTypes.orc_wizard:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.gnoll:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 2, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.arpy:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 1, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.ogre:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.devourer:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 1, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.vampire:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 2, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 1);
                        break;


                        #region bosses
                    case XQConsts.EnemiesTypes.boss_eyebeast:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.boss_worm:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 2);
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 3, 0);
                        break;

                    case XQConsts.EnemiesTypes.boss_demon:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 0);
                        break;

                    // The dragon has the highest fixed value at every tier from 1: 2 here, 3 from
                    // tier 2.
                    case XQConsts.EnemiesTypes.boss_dragon:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 3);
                        break;
                        #endregion bosses
                }
            }
            else if (equipmentLevel == 2)
            {
                // Tier 2. All group-3 and group-4 regular types gain a fixed value of 1 here,
                // except chaos_warrior, which gets 2.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.evo_minotaur:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.evo_golem:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.evo_minion:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid1:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid2:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid3:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.merc_archer:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.merc_fighter:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.merc_wizard:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 1, 0, 0);
                        break;


                    case XQConsts.EnemiesTypes.goblin_warrior:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.goblin_archer:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.zombie:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.mummy:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.orc_warrior:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 0, 0);
                        break;
                    case XQConsts.EnemiesTypes.orc_wizard:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.gnoll:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.arpy:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;
                    case XQConsts.EnemiesTypes.ogre:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 1);
                        break;
                    case XQConsts.EnemiesTypes.devourer:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 4, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 2, 0);
                        break;
                    case XQConsts.EnemiesTypes.vampire:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 1);
                        break;

                    // chaos_warrior's fixed value goes 1, 2, 3 across tiers 1 to 3 and stays 3 in
                    // the last branch.
                    case XQConsts.EnemiesTypes.chaos_warrior:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 1, 0);
                        break;


                        #region bosses
                    case XQConsts.EnemiesTypes.boss_eyebeast:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 4, 0, 0);
                        break;

                    case XQConsts.EnemiesTypes.boss_worm:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 3, 0);
                        break;

                    case XQConsts.EnemiesTypes.boss_demon:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 0);
                        break;

                    case XQConsts.EnemiesTypes.boss_dragon:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 3);
                        break;
                        #endregion bosses
                }
            }
            else if (equipmentLevel == 3)
            {
                // Tier 3. Every regular type from zombie upward now has a fixed value; the goblins
                // still have none.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.evo_minotaur:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.evo_golem:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        break;

                    case XQConsts.EnemiesTypes.evo_minion:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid1:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid2:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid3:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 1);
                        break;


                    #region fraction new monsters
                    // As at every tier, the mercenary armor is dice only.
                    case XQConsts.EnemiesTypes.merc_archer:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.merc_fighter:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.merc_wizard:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 0);
                        break;


                    // The goblins get no fixed defense until the last branch, where it becomes 1.
                    case XQConsts.EnemiesTypes.goblin_warrior:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        break;
                    case XQConsts.EnemiesTypes.goblin_archer:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 2, 0);
                        break;
                    case XQConsts.EnemiesTypes.zombie:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 2, 0);
                        break;
                    case XQConsts.EnemiesTypes.mummy:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 1);
                        break;
                    case XQConsts.EnemiesTypes.orc_warrior:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 2);
                        break;
                    case XQConsts.EnemiesTypes.orc_wizard:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 2, 0);
                        break;
                    case XQConsts.EnemiesTypes.gnoll:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 2);
                        break;
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 2);
                        break;

                    // Fixed value 2 for burgbear, arpy, ogre and cyclop at this tier; devourer
                    // stays at 1.
                    case XQConsts.EnemiesTypes.burgbear:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        break;
                    case XQConsts.EnemiesTypes.arpy:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        break;
                    case XQConsts.EnemiesTypes.ogre:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 3, 0);
                        break;
                    case XQConsts.EnemiesTypes.devourer:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 0);
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 2);
                        break;
                    case XQConsts.EnemiesTypes.vampire:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 0);
                        break;


                    #endregion complete enemies



                    #region bosses
                    // Every boss has fixed value 2 here except the dragon at 3.
                    case XQConsts.EnemiesTypes.boss_eyebeast:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.boss_worm:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 0);
                        break;

                    case XQConsts.EnemiesTypes.boss_demon:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 3);
                        break;

                    case XQConsts.EnemiesTypes.boss_dragon:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 3);
                        break;
                        #endregion bosses
                }
            }
            else
            {
                // Tier 4 and every unmatched value, negatives included.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.evo_minotaur:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        break;

                    case XQConsts.EnemiesTypes.evo_golem:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        break;

                    case XQConsts.EnemiesTypes.evo_minion:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid1:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 1, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid2:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 2, 0);
                        break;

                    case XQConsts.EnemiesTypes.trasf_druid3:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        break;


                    #region fraction new monsters
                    // Still dice only for the mercenaries.
                    case XQConsts.EnemiesTypes.merc_archer:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(2, 0, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.merc_fighter:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 2, 0, 1);
                        break;

                    case XQConsts.EnemiesTypes.merc_wizard:
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 2, 0, 0);
                        break;


                    // The goblins' first fixed defense value, 1, appears only in this branch.
                    case XQConsts.EnemiesTypes.goblin_warrior:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 2);
                        break;
                    case XQConsts.EnemiesTypes.goblin_archer:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 2);
                        break;
                    case XQConsts.EnemiesTypes.zombie:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        break;
                    case XQConsts.EnemiesTypes.mummy:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        break;
                    case XQConsts.EnemiesTypes.orc_warrior:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 2, 1);
                        break;
                    case XQConsts.EnemiesTypes.orc_wizard:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 0);
                        break;
                    case XQConsts.EnemiesTypes.gnoll:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 3, 0, 1);
                        break;
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 2);
                        break;

                    case XQConsts.EnemiesTypes.burgbear:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 2;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 0);
                        break;
                    case XQConsts.EnemiesTypes.arpy:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 0, 3);
                        break;
                    // ogre, cyclop and chaos_warrior reach fixed value 3 here, matching the
                    // bosses.
                    case XQConsts.EnemiesTypes.ogre:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 3);
                        break;
                    case XQConsts.EnemiesTypes.devourer:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 4, 0);
                        break;

                    case XQConsts.EnemiesTypes.cyclop:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 3);
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 3);
                        break;
                    case XQConsts.EnemiesTypes.vampire:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 1;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 3, 1);
                        break;

                    case XQConsts.EnemiesTypes.chaos_warrior:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 3);
                        break;


                    #endregion complete enemies



                    #region bosses
                    // All five bosses share fixed value 3 in this branch; only their dice differ.
                    case XQConsts.EnemiesTypes.boss_eyebeast:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 3, 0);
                        break;

                    case XQConsts.EnemiesTypes.boss_worm:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 3, 0);
                        break;

                    case XQConsts.EnemiesTypes.boss_skeleton:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(1, 0, 0, 3);
                        break;

                    case XQConsts.EnemiesTypes.boss_demon:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 1, 0, 3);
                        break;

                    case XQConsts.EnemiesTypes.boss_dragon:
                        enemyEquipment.Effect.DefenseFixedValueAbsolute = 3;
                        enemyEquipment.Effect.DefenseDiceAbsolute = DiceHelper.GetDiceArray(0, 0, 1, 3);
                        break;
                        #endregion bosses
                }
            }

            // Returned even when no case matched.
            return enemyEquipment;
        }
#endregion

#region GetEnemySpells

        /// <summary>
        /// Returns a new list of spell cards. Tier 0 gives only merc_wizard a spell. Tiers 1 to 3
        /// are matched exactly and 4 or more by a range check, so a negative level matches no
        /// branch and yields an empty list. Types without a case also get an empty list. Spell
        /// ranks rise with the tier for orc_wizard, necromancer and vampire (1, 1, 2, 3 over tiers
        /// 1 to 4) and for merc_wizard (1, 1, 2, 3, 4 over tiers 0 to 4).
        /// </summary>
        public static List<GameCardSpell> GetEnemySpells(XQConsts.EnemiesTypes enemyType, int equipmentLevel)
        {
            // Created before the branches so every path, including no match, returns a non-null
            // list.
            List<GameCardSpell> listSpells = new List<GameCardSpell>();

            if (equipmentLevel == 0)
            {
                switch (enemyType)
                {
                    // A single healing spell at tier 0, although InitEnemyStats gives merc_wizard
                    // two spell slots.
                    case XQConsts.EnemiesTypes.merc_wizard:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.MercHealingSphere1));
                        break;
                }
            }
            else if (equipmentLevel == 1)
            {
                switch (enemyType)
                {
                    // This case adds nothing, so skeleton_warrior gets the same empty list as a
                    // type with no case.
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        break;

                    // orc_wizard's first spell appears at tier 1; at tier 0 its one spell slot
                    // stays empty.
                    case XQConsts.EnemiesTypes.orc_wizard:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.EnemyBloodLust1));
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.EnemyDarkEvocations1));
                        break;

                    case XQConsts.EnemiesTypes.vampire:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.EnemySilencing1));
                        break;

                    // Cards are added in this order, so chain lightning sits at index 0 and
                    // healing at index 1 at every tier from 1.
                    case XQConsts.EnemiesTypes.merc_wizard:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.MercChainLightning1));
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.MercHealingSphere1));
                        break;
                }
            }
            else if (equipmentLevel == 2)
            {
                // Tier 2. Only merc_wizard's spells move up a rank here; the other casters keep
                // rank 1.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        break;

                    case XQConsts.EnemiesTypes.orc_wizard:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.EnemyBloodLust1));
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.EnemyDarkEvocations1));
                        break;

                    case XQConsts.EnemiesTypes.vampire:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.EnemySilencing1));
                        break;

                    case XQConsts.EnemiesTypes.merc_wizard:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.MercChainLightning2));
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.MercHealingSphere2));
                        break;
                }
            }
            else if (equipmentLevel == 3)
            {
                // Tier 3. The three regular casters move to rank 2 and the mercenary to rank 3.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        break;

                    case XQConsts.EnemiesTypes.orc_wizard:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.EnemyBloodLust2));
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.EnemyDarkEvocations2));
                        break;

                    case XQConsts.EnemiesTypes.vampire:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.EnemySilencing2));
                        break;

                    case XQConsts.EnemiesTypes.merc_wizard:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.MercChainLightning3));
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.MercHealingSphere3));
                        break;
                }
            }
            else if (equipmentLevel >= 4)
            {
                // Tier 4 and above. Every caster reaches its highest rank here.
                switch (enemyType)
                {
                    case XQConsts.EnemiesTypes.skeleton_warrior:
                        break;

                    case XQConsts.EnemiesTypes.orc_wizard:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.EnemyBloodLust3));
                        break;

                    case XQConsts.EnemiesTypes.necromancer:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.EnemyDarkEvocations3));
                        break;

                    case XQConsts.EnemiesTypes.vampire:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.EnemySilencing3));
                        break;

                    case XQConsts.EnemiesTypes.merc_wizard:
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.MercChainLightning4));
                        listSpells.Add(new GameCardSpell(XQConsts.SpellCardTypes.MercHealingSphere4));
                        break;
                }
            }

            // The caller receives the only reference to this new list.
            return listSpells;
        }
#endregion

#region helper_functions

        /// <summary>
        /// Looks up a display name under the key "enemy_" plus the enum member's name, for example
        /// "enemy_goblin_warrior", in the resource's current culture. If the lookup throws or finds
        /// nothing, the raw enum name is returned, so the result is never null or empty.
        /// </summary>
        public static string GetEnemyName(XQConsts.EnemiesTypes enemyType)
        {
            // Starting empty means a thrown lookup leaves a value that the check below replaces.
            string enemyName = "";

            // Every exception is swallowed, so a broken resource only loses the translation and
            // does not stop the caller.
            try
            {
                // ResourceManager.GetString returns null when the key is missing for the culture
                // and its fallbacks; that null is handled below.
                enemyName = XRes.ResourceManager.GetString("enemy_" + enemyType.ToString(), XRes.Culture);
            }
            catch { }

            // Covers both a missing key (null) and an entry whose text is empty.
            if (string.IsNullOrEmpty(enemyName))
            {
                enemyName = enemyType.ToString();
            }
            return enemyName;
        }

        /// <summary>
        /// Picks an enemy's level from the level's difficulty. Regular enemies get a random level
        /// near the difficulty. Bosses and captains get difficulty + 2, capped at 25, regardless of
        /// the draw.
        /// </summary>
        public static int GetEnemyDifficultyLevel(bool isBoss, bool isCaptain, int levelDifficultyLevel)
        {
            int minEnemyLevel;
            int maxEnemyLevel;

            // Lower bound one below the difficulty, floored at 1. Difficulty 1 gives 1 rather than
            // 0; difficulty 10 gives 9.
            minEnemyLevel = Math.Max(1, levelDifficultyLevel - 1);
            // Upper bound three above the difficulty, capped at 26. Difficulty 10 gives 13;
            // difficulty 24 gives 26 rather than 27.
            maxEnemyLevel = Math.Min(26, levelDifficultyLevel + 3);

            // The generator is the shared one on XQGameContext, so every call here advances the
            // same random sequence other code uses.
            int enemyLevel = XQGameContext.Rnd.Next(minEnemyLevel, maxEnemyLevel);

            // The draw above is made even for bosses and captains and then thrown away. Removing
            // it or moving it into an else would shift every later number from the shared
            // generator.
            if (isCaptain || isBoss)
            {
                // Difficulty 10 gives 12. There is no lower clamp on this path, so difficulty −3
                // would give −1.
                enemyLevel = levelDifficultyLevel + 2;
                // Difficulty 24 gives 26, which is cut to 25.
                if (enemyLevel > 25)
                {
                    enemyLevel = 25;
                }
            }

            return enemyLevel;
        }

        /// <summary>
        /// Maps difficulty to an equipment tier from 0 to 4 in bands of five levels. A captain gets
        /// one tier more, never above 4. The result feeds the equipmentLevel parameter of the
        /// weapon, armor and spell methods.
        /// </summary>
        public static int GetEnemyEquipmentLevel(bool isBoss, bool isCaptain, int levelDifficultyLevel)
        {
            int enemyEquipmentLevel = 0;
            // Bands: 0–4 → 0, 5–9 → 1, 10–14 → 2, 15–19 → 3, 20 or more → 4. Negative difficulty
            // lands in tier 0.
            if (levelDifficultyLevel < 5) { enemyEquipmentLevel = 0; }
            else if (levelDifficultyLevel < 10) { enemyEquipmentLevel = 1; }
            else if (levelDifficultyLevel < 15) { enemyEquipmentLevel = 2; }
            else if (levelDifficultyLevel < 20) { enemyEquipmentLevel = 3; }
            else { enemyEquipmentLevel = 4; }

            // Difficulty 12 gives tier 2, and a captain there gets 3. At difficulty 20 or more the
            // bump is undone by the cap.
            if (isCaptain)
            {
                enemyEquipmentLevel++;
                if (enemyEquipmentLevel > 4)
                {
                    enemyEquipmentLevel = 4;
                }
            }
            return enemyEquipmentLevel;
        }

        /// <summary>
        /// Scores every entry of the strength list by distance from the requested group and
        /// difficulty. It then sorts the shared list and returns the type at a random index below
        /// 5. The result is therefore always one of the 16 regular types, never a boss, evo, trasf
        /// or merc type.
        /// </summary>
        public static XQConsts.EnemiesTypes GetRandomEnemyByStrength(int strengthGroup, int levelDifficulty)
        {
            // Only the first five positions after sorting can be chosen.
            int maxEnemiesCountConsidered = 5;
            // A one-group difference costs 20 points, as much as about 5.6 strength levels at 3.6
            // points each. Group distance therefore dominates the score.
            float strengthGroupFactor = 20.0f;
            float strengthLevelFactor = 3.6f;


            #region Enemy Stats data
            // The static constructor has already filled the list; this reload only runs if the
            // field is null.
            if (enemyStrengthStats == null)
            {
                LoadEnemyStrengthStats();

            }


            #endregion

            // Example with group 2 and difficulty 5: orc_wizard, gnoll and skeleton_warrior score
            // 3.6, and orc_warrior scores 7.2. The four group-1 types, burgbear and arpy each
            // score 20 + 10.8 = 30.8, and ogre scores 48.8.
            foreach (EnemyStrengthStats enemyStrengthStat in enemyStrengthStats)
            {
                // Scores are rebuilt from scratch for each call; the assignment discards the value
                // left by the previous call.
                enemyStrengthStat.CalcValue = (float)Math.Abs(enemyStrengthStat.StrengthGroup - strengthGroup) * strengthGroupFactor;
                enemyStrengthStat.CalcValue += (float)Math.Abs(enemyStrengthStat.StrengthLevel - levelDifficulty) * strengthLevelFactor;
            }

            // The order comes from EnemyStrengthStats' own comparison. The sort is in place on the
            // shared list, so it also changes the order the next call starts from.
            enemyStrengthStats.Sort();

            // With 16 entries, any index under 5 is valid. The list must keep at least five
            // entries for every draw to stay in range.
            int enemyIndex = XQGameContext.Rnd.Next(maxEnemiesCountConsidered);

            // Returns only the type; the entry's CalcValue stays on the shared list until the next
            // call overwrites it.
            return enemyStrengthStats[enemyIndex].EnemyType;
        }

        /// <summary>
        /// Rebuilds the strength table: one (group, level) pair for each of the 16 regular types.
        /// These pairs repeat the StrengthGroup and StrengthLevel values InitEnemyStats assigns, so
        /// both places must change together.
        /// </summary>
        private static void LoadEnemyStrengthStats()
        {
            // A new list replaces any old one; earlier scores and ordering are dropped.
            enemyStrengthStats = new List<EnemyStrengthStats>();

            // Group 1: all four types share strength level 2, so they tie on every score.
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.goblin_warrior, (float)1.0, (float)2.0));
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.goblin_archer, (float)1.0, (float)2.0));
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.zombie, (float)1.0, (float)2.0));
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.mummy, (float)1.0, (float)2.0));

            // Group 2: levels 3, 4, 6 and 6, with gnoll and skeleton_warrior tied.
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.orc_warrior, (float)2.0, (float)3.0));
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.orc_wizard, (float)2.0, (float)4.0));
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.gnoll, (float)2.0, (float)6.0));
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.skeleton_warrior, (float)2.0, (float)6.0));

            // Group 3: levels 8, 8, 13 and 14.
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.burgbear, (float)3.0, (float)8.0));
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.arpy, (float)3.0, (float)8.0));
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.ogre, (float)3.0, (float)13.0));
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.devourer, (float)3.0, (float)14.0));

            // Group 4: levels 15, 17, 17 and 18, with necromancer and vampire tied.
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.cyclop, (float)4.0, (float)15.0));
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.necromancer, (float)4.0, (float)17.0));
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.vampire, (float)4.0, (float)17.0));
            enemyStrengthStats.Add(new EnemyStrengthStats(XQConsts.EnemiesTypes.chaos_warrior, (float)4.0, (float)18.0));
        }
#endregion

#region GetRecruitableMercenaries
        /// <summary>
        /// Builds one archer, one fighter and one wizard mercenary at the hero's level. It scales
        /// each one's gold by the hero's type, then rounds any amount above 200 down to a multiple
        /// of 25. The list order archer, fighter, wizard is fixed and relied on below.
        /// </summary>
        public static List<Enemy> GetRecruitableMercenaries(Hero hero)
        {
            List<Enemy> lstEnemyMercs = new List<Enemy>();

            // The hero's CharLevel is used both as the mercenaries' level and as the difficulty
            // for their equipment tier.
            int enemyLevel = hero.CharLevel;

            // Neither boss nor captain, so the tier is the plain band. Hero level 12 gives tier 2.
            int enemyEquipLevel = GetEnemyEquipmentLevel(false, false, enemyLevel);
            // Added first, so it is index 0 and receives factorArcher below.
            lstEnemyMercs.Add(new Enemy(XQConsts.EnemiesTypes.merc_archer, 1, 1, enemyLevel, enemyEquipLevel, false, true, false));

            // Same arguments, so this recomputation returns the same tier as before.
            enemyEquipLevel = GetEnemyEquipmentLevel(false, false, enemyLevel);
            lstEnemyMercs.Add(new Enemy(XQConsts.EnemiesTypes.merc_fighter, 1, 1, enemyLevel, enemyEquipLevel, false, true, false));

            enemyEquipLevel = GetEnemyEquipmentLevel(false, false, enemyLevel);
            lstEnemyMercs.Add(new Enemy(XQConsts.EnemiesTypes.merc_wizard, 1, 1, enemyLevel, enemyEquipLevel, false, true, false));

            //adjust enemy's gold amount based on heroclass..
            float factorArcher = 1.0f;
            // Hero types not named in the branches below keep all three factors at 1.0.
            float factorFighter = 1.0f;
            float factorWizard = 1.0f;
            // Hero types in this branch raise the fighter most (1.30) and the archer by 1.20; the
            // wizard stays at 1.0.
            if (hero.HeroType == XQConsts.HeroesTypes.knight || hero.HeroType == XQConsts.HeroesTypes.fighter || hero.HeroType == XQConsts.HeroesTypes.berserker)
            {
                factorFighter = 1.30f;
                factorArcher = 1.20f;
            }
            else if (hero.HeroType == XQConsts.HeroesTypes.evoker || hero.HeroType == XQConsts.HeroesTypes.witch)
            {
                factorFighter = 1.10f;
                factorArcher = 1.10f;
            }
            else if (hero.HeroType == XQConsts.HeroesTypes.wizard)
            {
                factorFighter = 0.8f;
                factorArcher = 0.8f;
                factorWizard = 1.10f;
            }
            else if (hero.HeroType == XQConsts.HeroesTypes.cleric)
            {
                factorWizard = 1.10f;
            }

            // Rounded with Convert.ToInt32. A GoldPerKill of 8030 under factor 1.30 becomes 10439.
            lstEnemyMercs[0].GoldPerKill = Convert.ToInt32(lstEnemyMercs[0].GoldPerKill * factorArcher);
            lstEnemyMercs[1].GoldPerKill = Convert.ToInt32(lstEnemyMercs[1].GoldPerKill * factorFighter);
            lstEnemyMercs[2].GoldPerKill = Convert.ToInt32(lstEnemyMercs[2].GoldPerKill * factorWizard);

            // Runs after all three factors so the rounding sees the scaled amounts.
            foreach (Enemy enemyMerc in lstEnemyMercs)
            {
                // Amounts of 200 or less are left unrounded; 190 stays 190.
                if (enemyMerc.GoldPerKill > 200)
                {
                    // Subtracting the remainder rounds down to a multiple of 25: 10439 − 14 =
                    // 10425, and 210 − 10 = 200.
                    enemyMerc.GoldPerKill -= (enemyMerc.GoldPerKill % 25);
                }
            }

            // The caller gets the three mercenaries in archer, fighter, wizard order.
            return lstEnemyMercs;
        }
#endregion GetRecruitableMercenaries

    }
}
