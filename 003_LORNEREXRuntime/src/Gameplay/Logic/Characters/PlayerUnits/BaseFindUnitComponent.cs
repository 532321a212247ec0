/*
 * Periodically picks one unit within the visible area's detection radius from a list that a
 * subclass supplies, and hands the pick, or null, to the subclass through OnFindFinish. StartFind
 * and StartFindByDistance choose the selection rule, run one search at once and enable the timer.
 * Update then repeats the chosen search every _findTime seconds until Stop is called. Init must
 * set _findTime and the subclass must set SourceArray before a search runs, and null entries, the
 * robot's owner and dead units are never picked.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.StateMachine.Unit;
using UnityEngine;
using UnityEngine.Serialization;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    public abstract class BaseFindUnitComponent<TUnit> : MonoBehaviour where TUnit : CharacterBase
    {
        [SerializeField] protected Robot Robot;
        [SerializeField] private VisibleArea visibleArea;
        private System.Comparison<TUnit> _comparison;

        private float _findTime;
        private bool _isActive;
        private System.Action<bool> _findFunc;
        private bool _findMax;
        private float _timer;
        /// <summary>
        /// Read from the visible area on every check, so a changed DetectRadius applies to the next
        /// search.
        /// </summary>
        private float Range => visibleArea.DetectRadius;
        protected IReadOnlyList<TUnit> SourceArray { get; set; }

        protected abstract void OnFindFinish(TUnit result);

        public void Init(float findTime)
        {
            _findTime = findTime;
        }

        private void Update()
        {
            if (!_isActive)
            {
                return;
            }

            _timer += Time.deltaTime;
            // Time past _findTime is dropped by resetting to 0; for example, with _findTime 0.5
            // and frames of 0.2 s, searches run every 0.6 s.
            if (_timer >= _findTime)
            {
                _timer = 0;
                _findFunc?.Invoke(_findMax);
            }
        }

        public void StartFind(System.Comparison<TUnit> comparison, bool findMax)
        {
            _comparison = comparison;
            _findMax = findMax;
            _findFunc = Find;
            _timer = 0;
            // Runs one search immediately, so the first result arrives without waiting a full
            // interval.
            _findFunc?.Invoke(_findMax);
            _isActive = true;
        }

        public void StartFindByDistance(bool findMax)
        {
            _findMax = findMax;
            _findFunc = FindByDistance;
            _timer = 0;
            _findFunc?.Invoke(_findMax);
            _isActive = true;
        }

        public void Stop()
        {
            _isActive = false;
        }

        private void Find(bool findMax)
        {
            TUnit result = default;
            var arrayCount = SourceArray.Count;
            for (var i = 0; i < arrayCount; i++)
            {
                TUnit player = SourceArray[i];
                //Skip null, owner, dead robots
                if (player == null || player == Robot.Owner || player.Death.IsDead)
                {
                    continue;
                }

                float distance = Vector3.Distance(player.transform.position, Robot.CurrentPosition);
                // The comparison is called before the range test, with the current pick first, and
                // that pick is null until a unit is picked, so the comparison must accept null.
                // Only an exact -1 with findMax or an exact 1 without it replaces the pick.
                int comparison = _comparison(result, player);

                if (distance <= Range && (result == null || (findMax && comparison == -1) ||
                                          (!findMax && comparison == 1)))
                {
                    result = player;
                }
            }

            OnFindFinish(result);
        }

        private void FindByDistance(bool findMax)
        {
            // The first in-range unit is taken because player is still null; for example, with
            // findMax false, units at 3 and 5 and Range 10, the unit at 3 is kept.
            float distance = findMax ? 0 : float.MaxValue;
            TUnit player = default;
            var arrayCount = SourceArray.Count;
            for (var i = 0; i < arrayCount; i++)
            {
                TUnit p = SourceArray[i];
                //Skip null, owner, dead robots
                if (p == null || p == Robot.Owner || p.Death.IsDead)
                {
                    continue;
                }

                float d = Vector3.Distance(Robot.CurrentPosition, p.transform.position);

                //Max means bigger distance
                if (d <= Range && (player == null || (findMax && d > distance) || (!findMax && d < distance)))
                {
                    player = p;
                    distance = d;
                }
            }

            OnFindFinish(player);
        }
    }
}
