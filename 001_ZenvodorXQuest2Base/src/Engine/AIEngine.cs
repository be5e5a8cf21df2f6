/*
 * Decides one enemy's actions as a small state machine. BeginTurn resets Status to None, and the
 * caller then calls CalculateNextAction repeatedly, reading Status together with the exposed path,
 * target and spell. The first call tries three things in order: a self-cast spell, a ranged attack
 * on a highlighted hero, and a move toward the hero picked by CalculateBestTarget. Later calls
 * step Move to Attack or end the turn with Complete. Candidates come from the level's square
 * highlighting, so each branch highlights before it reads square states.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Scenes.Game.Items;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine.Handlers;

namespace Zenvodor.XQuest2Base.Engine
{
	public class AIEngine
	{
		public enum AIStatuses {None, Move, Attack, Spell, Complete};
		
		const int MAX_TURNS_TO_REACH_TARGET = 3;
		const float THINK_TIME_SEC = 0.4f;
		const int WAIT_BETWEEN_MOVES_TIME_MS = 150;
		const int WAIT_FOR_COMPLETE_TIME_MS = 1500;
		
		public AIStatuses Status;
		Enemy enemy;
		/// <summary>
		/// Survives BeginTurn, so CalculateBestTarget keeps favouring the target chosen in an
		/// earlier turn.
		/// </summary>
		LevelCharacter currentPathTarget;
		List<int[]> movePath;
		LevelCharacter attackTarget;
		GameCardSpell castingSpell;

		public AIEngine(Enemy enemy)
		{
			Status = AIStatuses.None;
			this.enemy = enemy;
		}
		
		public List<int[]> GetMovePath()
		{
			return movePath;
		}
		
		public LevelCharacter GetAttackTarget()
		{
			return attackTarget;
		}

		public GameCardSpell GetCastingSpell()
		{
			return castingSpell;
		}

		public void BeginTurn()
		{
			Status = AIStatuses.None;			
			attackTarget = null;
			movePath = null;
		}
		
		/// <summary>
		/// Only the first call after BeginTurn plans. A later call with Status Move and an attack
		/// target set becomes Attack; every other call ends with Complete, including the call after
		/// Spell or Attack.
		/// </summary>
		public void CalculateNextAction(Level level)
		{
			if (Status == AIStatuses.None) {				
				// 1-Exists castable spell? Cast it!
				List<GameCardSpell> castableSpells = enemy.GetCastableSpells();
				if (castableSpells.Count > 0) {
					var spell = castableSpells[0];
					// Only the first castable spell is considered. It is chosen only when it is
					// self-castable-only and GetCharsInSameRoom returns at least one character;
					// otherwise the steps below still run.
					if (spell.IsSelfCastableOnly) {
						var settedChars = level.GetCharsInSameRoom(enemy, true, false);
						if (settedChars != null && settedChars.Count > 0) {
							castingSpell = spell;
							attackTarget = null;
							currentPathTarget = null;
							Status = AIStatuses.Spell;
						}
					}
				}
				// 2-Can reach its current target in the actual turn? Attack it!
				if (Status == AIStatuses.None && enemy.IsAttackRangedAllowed()) {
					level.HighlightPlayerRangedAttacks(enemy);
					var targetPaths = new List<TargetPath>();
					foreach (var othChar in level.Heroes){
						if (othChar.IsPlaying && level.Squares[othChar.Row][othChar.Col].HighlightStatus == LevelSquare.HighlightStatuses.EnemyRangedAttack) {
							// Ranged candidates get an empty path, so CalculateBestTarget scores
							// them as zero turns away.
							targetPaths.Add(new TargetPath(othChar, new List<int[]>()));
						}
					}
					if (targetPaths.Count > 0) {
						var bestTarget = CalculateBestTarget(targetPaths);
						attackTarget = bestTarget.Character;
						currentPathTarget = bestTarget.Character;
						Status = AIStatuses.Attack;
					}
				}
				// 3-Can reach and attack one target in its next turns? Go to that target!
				if (Status == AIStatuses.None) {
					// Searches three turns ahead, so 4 steps per turn gives a 12-step highlight
					// and reaches heroes this turn cannot.
					int movementSteps = enemy.CurrentMovementSteps * MAX_TURNS_TO_REACH_TARGET;
					level.HighlightCharacterMovements(enemy, movementSteps);					
					var targetPaths = new List<TargetPath>();
					foreach (var othChar in level.Heroes) {
						if (othChar.IsPlaying && level.Squares[othChar.Row][othChar.Col].HighlightStatus == LevelSquare.HighlightStatuses.EnemyMovement) {
							if (level.Squares[othChar.Row][othChar.Col].HighlightPath != null && level.Squares[othChar.Row][othChar.Col].HighlightPath.Count > 0)
								targetPaths.Add(new TargetPath(othChar, level.Squares[othChar.Row][othChar.Col].HighlightPath));
						}
					}
					if (targetPaths.Count > 0) {
						var bestTargetPath = CalculateBestTarget(targetPaths);
						movePath = bestTargetPath.Path;
						// An empty path after this removal means the enemy is already next to the
						// hero and attacks without moving.
						movePath.RemoveAt(movePath.Count - 1);		// Reach character, no attack from actual square
						if (movePath.Count == 0) {
							attackTarget = bestTargetPath.Character;
							currentPathTarget = bestTargetPath.Character;
							Status = AIStatuses.Attack;
							return;
						}
						// Trimming walks down from the end and stops at the first index below
						// CurrentMovementSteps whose square is highlighted EnemyMovement. For
						// example, with 4 steps and 9 squares it drops indices 8 to 4 and keeps 0
						// to 3 if square 3 qualifies. No attack target is set, so the next call
						// completes instead of attacking.
						if (movePath.Count > enemy.CurrentMovementSteps) {
							// Keep only the number of squares equal to enemy movement points, starting from the higher index
							for (int sqIdx = movePath.Count - 1; sqIdx >= 0; sqIdx--) {
								if (sqIdx < enemy.CurrentMovementSteps && level.Squares[movePath[sqIdx][0]][movePath[sqIdx][1]].HighlightStatus == LevelSquare.HighlightStatuses.EnemyMovement)
									break;
								movePath.RemoveAt(sqIdx);
							}
							if (movePath.Count == 0) {
								Status = AIStatuses.Complete;
								return;
							}
							currentPathTarget = bestTargetPath.Character;
							Status = AIStatuses.Move;
							return;
						}
						// The whole path fits in this turn, so the next call turns Move into
						// Attack.
						attackTarget = bestTargetPath.Character;
						currentPathTarget = bestTargetPath.Character;
						Status = AIStatuses.Move;
						return;
					}
					Status = AIStatuses.Complete;
				}				
				return;
			}
			if (Status == AIStatuses.Move && attackTarget != null) {
				Status = AIStatuses.Attack;
				return;
			}
			Status = AIStatuses.Complete;
		}
		
		/// <summary>
		/// Lower SortValue wins because the list is sorted ascending. Scoring runs only with two or
		/// more candidates; a single one is returned as is.
		/// </summary>
		private TargetPath CalculateBestTarget(List<TargetPath> targetPaths)
		{
			bool pathTargetFound = false;
			if (targetPaths.Count > 1) {
				foreach(TargetPath targetPath in targetPaths) {
					targetPath.SortValue = 0;					
					if (currentPathTarget != null && currentPathTarget.IsPlaying && targetPath.Character.CharId == currentPathTarget.CharId) {
						pathTargetFound = true;
						targetPath.SortValue -= 20;
					}
					int turnsToReach = 0;
					if (enemy.CurrentMovementSteps > 0)
						turnsToReach = Math.Max(0, (targetPath.Path.Count - 1) / enemy.CurrentMovementSteps);
					targetPath.SortValue += turnsToReach * 30;					
					targetPath.SortValue += targetPath.Character.CurrentHealthPoints;
					int dicesPowerDif = Math.Abs(DiceHelper.GetDiceNumericPower(enemy.GetCurrentAttackDices(), 0) - DiceHelper.GetDiceNumericPower(targetPath.Character.GetCurrentDefenseDices(), targetPath.Character.GetCurrentDefenseFixed()));
					targetPath.SortValue += dicesPowerDif * 2;
					dicesPowerDif = Math.Abs(DiceHelper.GetDiceNumericPower(enemy.GetCurrentDefenseDices(), enemy.GetCurrentDefenseFixed()) - DiceHelper.GetDiceNumericPower(targetPath.Character.GetCurrentAttackDices(), 0));
					targetPath.SortValue += dicesPowerDif * 2;
				}
				targetPaths.Sort();
				// If the previous target is not among the candidates, a roll of 91 to 100 out of 0
				// to 100 (about one in ten) takes a random candidate instead of the best.
				if (!pathTargetFound) {
					var randValue = XQGameContext.Rnd.Next(101);
					if (randValue > 90) {
						var randIndex = XQGameContext.Rnd.Next(targetPaths.Count);
						return targetPaths[randIndex];
					}
					return targetPaths[0];
				}
				return targetPaths[0];
			}
			return targetPaths[0];
		}
		
		public void Dispose()
		{
			enemy = null;
			attackTarget = null;
			movePath = null;
			currentPathTarget = null;
		}
		
		private class TargetPath : IComparable<TargetPath>
		{
			public LevelCharacter Character;
			public List<int[]> Path;
			public int SortValue;
			
			public TargetPath(LevelCharacter character, List<int[]> path)
			{
				this.Character = character;
				this.Path = path;
				this.SortValue = 0;
			}
			
			public int CompareTo(TargetPath tpOther)
			{
				if (tpOther != null) {
					if (this.SortValue < tpOther.SortValue)
						return -1;
					if (this.SortValue > tpOther.SortValue)
						return 1;
				}
				return 0;
			}
		}
	}
}
