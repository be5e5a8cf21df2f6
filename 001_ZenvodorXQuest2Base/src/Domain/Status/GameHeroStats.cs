/*
 * Holds a hero's experience progress across a level change, plus lists of enemies killed and hurt.
 * Each enemy entry is a snapshot of an Enemy's id, type, level and per-kill XP. Entries compare
 * equal by CharId alone, so List lookups such as Contains treat two snapshots of one character as
 * the same.
 */
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Status;
using System.Collections.Generic;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;

namespace Zenvodor.XQuest2Base.Domain.Status
{
	public class GameHeroStats
	{
		public int CharLevelPrevious;

		public int CharLevelNext;

		public long XPStartPrevLevel;

		public long XPNeededPrevLevel;

		public long XPPrevious;

		public long XPStartCurrLevel;

		public long XPNeededCurrLevel;

		public long XPCurrent;

		public long XPEarned;

		public string NewLevelDescription;

		public List<GameHeroStatsEnemy> KilledEnemies;
		
		public List<GameHeroStatsEnemy> HurtEnemies;
		
		public GameHeroStats ()
		{
			// Both lists start empty rather than null, so callers can add entries right away.
			KilledEnemies = new List<GameHeroStatsEnemy>();
			HurtEnemies = new List<GameHeroStatsEnemy>();
		}

	}

	public class GameHeroStatsEnemy
	{
		public string CharId;

		public XQConsts.EnemiesTypes EnemyType;

		public int CharLevel;

		public int XpPerKill;

		public GameHeroStatsEnemy ()
		{
		}

		/// <summary>
		/// Copies the values at construction, so later changes to the enemy do not show here.
		/// </summary>
		public GameHeroStatsEnemy (Enemy enemy)
		{
			CharId = enemy.CharId;
			EnemyType = enemy.EnemyType;
			CharLevel = enemy.CharLevel;
			XpPerKill = enemy.XPPerKill;
		}

		public override bool Equals (object obj)
		{
			// Type, level and XP are ignored, so entries with the same CharId match even if those
			// differ.
			return obj != null && obj is GameHeroStatsEnemy && 
				((GameHeroStatsEnemy)obj).CharId == CharId;
		}
	}
}
