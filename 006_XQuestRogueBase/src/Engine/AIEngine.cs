/*
 * Decides one enemy's actions for its turn as a small state machine driven by Status. The caller
 * resets it with BeginTurn, then calls CalculateNextAction repeatedly, reading the chosen spell,
 * move path and attack target through the getters after each call. The first call, from None,
 * tries a self-cast spell, then a ranged attack, then a move toward a hero, possibly followed by a
 * melee attack. Later calls only advance Move to Attack or end the turn with Complete. When
 * several heroes qualify, CalculateBestTarget scores them and favours the hero remembered in
 * currentPathTarget, which survives between turns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;

namespace Zenvodor.XQuestRogueBase.Engine
{
    public class AIEngine
    {
        /// <summary>
        /// None means nothing is decided yet this turn; Complete means the enemy has nothing more
        /// to do.
        /// </summary>
        public enum AIStatuses
        {
            None,
            Move,
            Attack,
            Spell,
            Complete
        }

        /// <summary>
        /// Pairs a candidate hero with the path to reach it; ascending sort puts the lowest
        /// SortValue, the preferred target, first.
        /// </summary>
        private class TargetPath : IComparable<TargetPath>
        {
            public LevelCharacter Character;
            public List<int[]> Path;
            public int SortValue;

            public TargetPath(LevelCharacter character, List<int[]> path)
            {
                Character = character;
                Path = path;
                SortValue = 0;
            }

            /// <summary>
            /// A null argument, or equal scores, gives 0, so List.Sort may order equally scored
            /// targets either way.
            /// </summary>
            public int CompareTo(TargetPath another)
            {
                if (another != null)
                {
                    if (this.SortValue < another.SortValue)
                        return -1;
                    if (this.SortValue > another.SortValue)
                        return 1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Multiplies the enemy's per-turn steps to widen the path search, so a hero several turns
        /// away still counts as a target; for example, 3 steps gives a 12-square search.
        /// </summary>
        private const int MAX_TURNS_TO_REACH_TARGET = 4;

        private const float THINK_TIME_SEC = 0.4f;
        private const int WAIT_BETWEEN_MOVES_TIME_MS = 150;
        private const int WAIT_FOR_COMPLETE_TIME_MS = 1500;

        public AIStatuses Status;
        private Enemy enemy;
        /// <summary>
        /// Not cleared by BeginTurn, so the hero chased last turn keeps its priority bonus in
        /// CalculateBestTarget.
        /// </summary>
        private LevelCharacter currentPathTarget;

        private List<int[]> movePath;
        private LevelCharacter attackTarget;
        private Domain.Cards.GameCardSpell castingSpell;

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

        public Domain.Cards.GameCardSpell GetCastingSpell()
        {
            return castingSpell;
        }

        /// <summary>
        /// Clears the per-turn decisions but keeps currentPathTarget so the preference carries into
        /// the next turn.
        /// </summary>
        public void BeginTurn()
        {
            Status = AIStatuses.None;
            attackTarget = null;
            movePath = null;
        }

        // calculates next action based on current status
        public void CalculateNextAction(Level level)
        {
            // First call of the turn: checks are tried in order (spell, ranged attack, movement),
            // and each later block runs only while Status is still None.
            if (this.Status == AIStatuses.None)
            {
                // calculate available spells
                var spells = enemy.GetCastableSpells();
                if (spells.Count > 0)
                {
                    // Only the first castable spell is looked at; if it cannot be self-cast or
                    // costs more magic than the enemy has, the code falls through to attacks.
                    var spell = spells[0];

                    // only cast spells on self!
                    if (spell.IsSelfCastableOnly && enemy.CurrentMagicPoints >= spell.MagicCost)
                    {
                        // ok
                        var isValid = true;
                        // A turn-skipping spell is cast only when some character stands within its
                        // distance; a dice-boosting spell only when a character is found at
                        // distance 5.
                        if (spell.Effect.CharsSkippingTurnAtDistance > 0)
                        {
                            // check if a hero is within range
                            var chars = level.GetCharsAtDistance(enemy, spell.Effect.CharsSkippingTurnAtDistance, false);
                            isValid = chars != null && chars.Count > 0;
                        }
                        else if (spell.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt != null &&
                                 spell.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt.Count > 0)
                        {
                            // seek characters at 5 distance
                            var chars = level.GetCharsAtDistance(enemy, 5, true);
                            isValid = chars != null && chars.Count > 0;
                        }

                        if (isValid)
                        {
                            castingSpell = spell;

                            attackTarget = null;
                            currentPathTarget = null;
                            Status = AIStatuses.Spell;
                        }
                    }
                }

                // calculate attacks
                if (this.Status == AIStatuses.None && enemy.IsAttackRangedAllowed())
                {
                    // Ranged targets come from the level's highlight pass: a playing hero whose
                    // square is marked EnemyRangedAttack is a candidate, with an empty path since
                    // no movement is needed.
                    level.HighlightPlayerRangedAttacks(enemy);

                    var targetPaths = new List<TargetPath>();
                    foreach (var hero in level.Heroes)
                    {
                        if (hero.IsPlaying && level.Squares[hero.Row][hero.Col].HighlightStatus == LevelSquare.HighlightStatuses.EnemyRangedAttack)
                        {
                            targetPaths.Add(new TargetPath(hero, new List<int[]>()));
                        }
                    }

                    // attack!
                    if (targetPaths.Count > 0)
                    {
                        var targetPath = CalculateBestTarget(targetPaths);

                        attackTarget = targetPath.Character;
                        currentPathTarget = targetPath.Character;

                        Status = AIStatuses.Attack;
                    }
                }

                // calculate movements
                if (this.Status == AIEngine.AIStatuses.None)
                {
                    // highlight movements
                    var totalSteps = enemy.CurrentMovementSteps * MAX_TURNS_TO_REACH_TARGET;
                    // After this call, each reachable square carries an EnemyMovement status and
                    // the path that reaches it, which the loop below reads from the heroes'
                    // squares.
                    level.HighlightCharacterMovements(enemy, totalSteps);

                    var targetPaths = new List<TargetPath>();
                    foreach (var hero in level.Heroes)
                    {
                        if (hero.IsPlaying && level.Squares[hero.Row][hero.Col].HighlightStatus == LevelSquare.HighlightStatuses.EnemyMovement &&
                            level.Squares[hero.Row][hero.Col].HighlightPath != null && level.Squares[hero.Row][hero.Col].HighlightPath.Count > 0)
                        {
                            // The square's own path list is handed over and shortened in place
                            // below.
                            targetPaths.Add(new TargetPath(hero, level.Squares[hero.Row][hero.Col].HighlightPath));
                        }
                    }

                    if (targetPaths.Count > 0)
                    {
                        var targetPath = CalculateBestTarget(targetPaths);
                        movePath = targetPath.Path;

                        // skip the last step (the hero's own square)
                        movePath.RemoveAt(movePath.Count - 1);
                        // The path ended on the hero's square, so once that step is dropped, an
                        // empty path means the hero is already next to the enemy.
                        if (movePath.Count == 0)
                        {
                            // hero is already adjacent, just attack
                            attackTarget = targetPath.Character;
                            currentPathTarget = targetPath.Character;

                            Status = AIStatuses.Attack;
                        }
                        else
                        {
                            // The target is farther than one turn of movement, so the loop drops
                            // steps from the end until it reaches an index the enemy can reach
                            // this turn that is highlighted as movable. For example, with 3 steps
                            // and a 7-step path, indices 6 to 3 are removed and the path keeps
                            // steps 0 to 2 if step 2 is highlighted.
                            if (movePath.Count > enemy.CurrentMovementSteps)
                            {
                                // skip steps until you can move
                                for (var i = movePath.Count - 1; i >= 0; i--)
                                {
                                    if (i < enemy.CurrentMovementSteps &&
                                        level.Squares[movePath[i][0]][movePath[i][1]].HighlightStatus == LevelSquare.HighlightStatuses.EnemyMovement)
                                    {
                                        break;
                                    }
                                    movePath.RemoveAt(i);
                                }

                                if (movePath.Count == 0)
                                {
                                    // this shouldn't happen 
                                    Status = AIStatuses.Complete;
                                    return;
                                }

                                // move!
                                currentPathTarget = targetPath.Character;
                                // No attackTarget is set here, so the next call turns this Move
                                // into Complete.
                                Status = AIStatuses.Move;
                            }
                            else
                            {
                                // attack after movement
                                attackTarget = targetPath.Character;
                                // The whole path fits in one turn; setting attackTarget makes the
                                // next call switch Move to Attack.
                                currentPathTarget = targetPath.Character;

                                // move!
                                Status = AIStatuses.Move;
                            }
                        }
                    }
                    else
                    {
                        // No playing hero is reachable within the widened search, so the enemy
                        // ends its turn.
                        Status = AIStatuses.Complete;
                    }
                }
            }
            else
            {
                // after movement and movement complete -> attack
                if (Status == AIStatuses.Move && attackTarget != null)
                {
                    // Reached on calls after the first: only a Move with a pending target
                    // continues to Attack; Attack, Spell, or a Move with no target ends the turn.
                    Status = AIStatuses.Attack;
                }
                else
                {
                    Status = AIStatuses.Complete;
                }
            }
        }

        /// <summary>
        /// Scores each candidate, where a lower score is better, and returns the best one, or
        /// occasionally a random one.
        /// </summary>
        private TargetPath CalculateBestTarget(List<TargetPath> targetPaths)
        {
            var heroFoundAsCurrentTarget = false;
            // A single candidate is returned without scoring.
            if (targetPaths.Count > 1)
            {
                // calculate sorting value
                foreach (var targetPath in targetPaths)
                {
                    // higher priority to the character already targeted
                    targetPath.SortValue = 0;
                    if (currentPathTarget != null && currentPathTarget.IsPlaying && targetPath.Character.CharId == currentPathTarget.CharId)
                    {
                        heroFoundAsCurrentTarget = true;
                        // The bonus applies only if that hero is still playing.
                        targetPath.SortValue -= 20;
                    }

                    // count moves to reach character ( + 1 turn!)
                    var moves = 0;
                    if (enemy.CurrentMovementSteps > 0)
                    {
                        // Turns needed, by integer division: a 7-square path with 3 steps gives
                        // 6/3 = 2, adding 60. Ranged candidates have empty paths, so -1/3
                        // truncates to 0.
                        moves = Math.Max(0, (targetPath.Path.Count - 1) / enemy.CurrentMovementSteps);
                    }
                    targetPath.SortValue += moves * 30;

                    // higher priority to lower HP characters
                    targetPath.SortValue += targetPath.Character.CurrentHealthPoints;

                    // higher priority to characters with low defence
                    var val = Math.Abs(DiceHelper.GetDiceNumericPower(enemy.GetCurrentAttackDices(), 0) -
                              DiceHelper.GetDiceNumericPower(targetPath.Character.GetCurrentDefenseDices(), targetPath.Character.GetCurrentDefenseFixed()));
                    // Uses the absolute gap between the enemy's attack power and the hero's
                    // defence power, so a gap in either direction raises the score.
                    targetPath.SortValue += val*2;

                    // higher priority to characters with low attack
                    val = Math.Abs(DiceHelper.GetDiceNumericPower(enemy.GetCurrentDefenseDices(), enemy.GetCurrentDefenseFixed()) -
                              DiceHelper.GetDiceNumericPower(targetPath.Character.GetCurrentAttackDices(), 0));
                    // Does the same with the enemy's defence power against the hero's attack
                    // power.
                    targetPath.SortValue += val*2;
                }

                targetPaths.Sort();

                // choose randomly
                if (!heroFoundAsCurrentTarget && XQGameContext.Rnd.Next(101) > 90)
                {
                    var pos = XQGameContext.Rnd.Next(targetPaths.Count);
                    return targetPaths[pos];
                }

                return targetPaths[0];
            }

            return targetPaths[0];
        }

        /// <summary>
        /// Drops the references to the enemy, its targets and its path so they are no longer held
        /// by this engine.
        /// </summary>
        public void Dispose()
        {
            enemy = null;
            attackTarget = null;
            movePath = null;
            currentPathTarget = null;
        }
    }
}
