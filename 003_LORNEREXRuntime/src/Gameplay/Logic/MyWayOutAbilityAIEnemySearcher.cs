/*
 * Chooses targets for the AI from the registry's killable enemies, building a fresh list on every
 * call. FindNearestEnemyToBearAndBase groups enemies by their estimated time to reach the base. It
 * picks the group with the lowest mean time and returns the member the bear can reach soonest.
 * FindAdditionalTarget returns the closest enemy within a set radius that is nearer than the main
 * target. FindNearestEnemyToBear returns the plain nearest enemy. No state is kept between calls
 * apart from the constructor settings.
 */
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class MyWayOutAbilityAIEnemySearcher
    {
        private readonly float _timeCoefficientToJoinGroup;
        private readonly float _additionalTargetSearchRange;
        private readonly ICharacterFactory _characterFactory;
        private readonly AbilityMovement _movement;

        public MyWayOutAbilityAIEnemySearcher(float timeCoefficientToJoinGroup, float additionalTargetSearchRange,
            ICharacterFactory characterFactory, AbilityMovement movement)
        {
            _movement = movement;
            _characterFactory = characterFactory;
            _timeCoefficientToJoinGroup = timeCoefficientToJoinGroup;
            _additionalTargetSearchRange = additionalTargetSearchRange;
        }

        public Enemy FindAdditionalTarget(Enemy mainTarget, Transform bear)
        {
            Enemy[] enemies = _characterFactory.Registry.AllEnemies
                .Where(x => !x.EnemyHealth.UnKillable)
                .ToArray();

            Enemy additional = null;
            float nearestDistance = float.PositiveInfinity;

            // With no main target, the limit is infinity, so only the search radius applies.
            float distanceBearToMainTarget = mainTarget != null
                ? Vector3.Distance(bear.position, mainTarget.transform.position)
                : float.PositiveInfinity;

            for (int i = 0; i < enemies.Length; i++)
            {
                Enemy enemy = enemies[i];

                if (enemy == mainTarget)
                    continue;

                float distanceBearToEnemy = Vector3.Distance(bear.position, enemy.transform.position);

                // An enemy must be within the radius, the closest so far, and strictly closer than
                // the main target. With radius 5 and the main target at 4, an enemy at 3 qualifies
                // but one at 4.5 does not.
                if (distanceBearToEnemy <= _additionalTargetSearchRange &&
                    distanceBearToEnemy < nearestDistance && distanceBearToEnemy < distanceBearToMainTarget)
                {
                    nearestDistance = distanceBearToEnemy;
                    additional = enemies[i];
                }
            }

            return additional;
        }

        public Enemy FindNearestEnemyToBearAndBase(float abilityLeftTime)
        {
            Enemy[] enemyList = _characterFactory.Registry.AllEnemies
                .Where(x => !x.EnemyHealth.UnKillable)
                .ToArray();

            // Returns null when there are no killable enemies.
            if (enemyList.Length == 0)
                return null;

            Enemy findedEnemy = null;
            var enemyGroupsByTimeEnemyToBase = new HashSet<EnemiesGroup>();
            bool reachableEnemyExists = false;

            for (int i = 0; i < enemyList.Length; i++)
            {
                float timeEnemyToBase = enemyList[i].GetTimeToBase();
                float timeBearToEnemy = _movement.GetTimeToPoint(enemyList[i].transform.position);

                // The time to the base comes from the enemy's own estimate, and the bear's time
                // comes from the shared movement object.
                var info = new SearchInfoToEnemy
                {
                    Enemy = enemyList[i],
                    TimeEnemyToBase = timeEnemyToBase,
                    TimeBearToEnemy = timeBearToEnemy,
                    IsReachable = timeBearToEnemy < timeEnemyToBase && timeBearToEnemy <= abilityLeftTime
                };

                // The enemy joins the first group whose current mean lies within plus or minus the
                // coefficient of its own time. With coefficient 2 and a group mean of 10, an enemy
                // at 11.5 joins and the mean becomes 10.75, while one at 12.5 starts a new group.
                // HashSet enumeration order is unspecified, so when several groups qualify, which
                // one is "first" is not defined.
                EnemiesGroup existsGroup = FirstNearestGroup(enemyGroupsByTimeEnemyToBase, info);

                if (existsGroup != null)
                    existsGroup.Add(info);
                else
                    CreateEnemiesGroup(info, enemyGroupsByTimeEnemyToBase);

                if (!reachableEnemyExists && info.IsReachable)
                    reachableEnemyExists = true;
            }

            float nearestGroupMedian = float.MaxValue;
            EnemiesGroup nearestGroup = null;

            // The strict comparison keeps the earlier enumerated group on a tie. Every enemy lands
            // in some group, so nearestGroup is set whenever the list is non-empty.
            foreach (EnemiesGroup group in enemyGroupsByTimeEnemyToBase)
            {
                if (group.MedianTimeEnemyToBase < nearestGroupMedian)
                {
                    nearestGroup = group;
                    nearestGroupMedian = group.MedianTimeEnemyToBase;
                }
            }

            if (nearestGroup != null)
            {
                float nearestNearEnemyToBearTime = float.MaxValue;

                // Picks the member with the smallest travel time for the bear.
                foreach (SearchInfoToEnemy searchInfo in nearestGroup.Enemies)
                {
                    if (searchInfo.TimeBearToEnemy < nearestNearEnemyToBearTime)
                    {
                        nearestNearEnemyToBearTime = searchInfo.TimeBearToEnemy;
                        findedEnemy = searchInfo.Enemy;
                    }
                }
            }

            return findedEnemy;
        }

        public Enemy FindNearestEnemyToBear(Transform bear)
        {
            // Straight-line distance from the bear. Returns null when no killable enemy exists.
            Enemy[] enemies = _characterFactory.Registry.AllEnemies.Where(x => !x.EnemyHealth.UnKillable).ToArray();

            Enemy nearestEnemy = null;
            float nearestDistance = float.PositiveInfinity;

            foreach (Enemy enemy in enemies)
            {
                float distance = Vector3.Distance(bear.position, enemy.transform.position);

                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearestEnemy = enemy;
                }
            }

            return nearestEnemy;
        }

        private void CreateEnemiesGroup(SearchInfoToEnemy info, HashSet<EnemiesGroup> enemyGroups)
        {
            var group = new EnemiesGroup();
            group.Add(info);
            enemyGroups.Add(group);
        }

        /// <summary>
        /// Returns the first group whose mean is within the coefficient of info's time, or null if
        /// none is.
        /// </summary>
        private EnemiesGroup FirstNearestGroup(HashSet<EnemiesGroup> enemyGroupsByTimeEnemyToBase,
            SearchInfoToEnemy info)
        {
            foreach (EnemiesGroup enemyGroup in enemyGroupsByTimeEnemyToBase)
            {
                if (enemyGroup.MedianTimeEnemyToBase + _timeCoefficientToJoinGroup >= info.TimeEnemyToBase &&
                    enemyGroup.MedianTimeEnemyToBase - _timeCoefficientToJoinGroup <= info.TimeEnemyToBase)
                    return enemyGroup;
            }

            return null;
        }

        /// <summary>
        /// A value type holding the per-call estimates for one enemy. In a HashSet it uses default
        /// field-by-field equality.
        /// </summary>
        private struct SearchInfoToEnemy
        {
            public Enemy Enemy;
            public float TimeEnemyToBase;
            public float TimeBearToEnemy;
            public bool IsReachable;
        }

        private class EnemiesGroup
        {
            public readonly HashSet<SearchInfoToEnemy> Enemies;
            public float MedianTimeEnemyToBase;

            /// <summary>
            /// The initial capacity is 2. The set grows as more enemies join.
            /// </summary>
            public EnemiesGroup() => Enemies = new HashSet<SearchInfoToEnemy>(2);

            /// <summary>
            /// Recomputes the arithmetic mean over all members after each insert. For times 8 and
            /// 12 it becomes 10.
            /// </summary>
            public void Add(SearchInfoToEnemy info)
            {
                Enemies.Add(info);
                MedianTimeEnemyToBase = 0f;

                foreach (SearchInfoToEnemy item in Enemies)
                {
                    MedianTimeEnemyToBase += item.TimeEnemyToBase;
                }

                MedianTimeEnemyToBase /= Enemies.Count;
            }
        }
    }
}
