/*
 * Base for enemy AI components: Zenject injects the battle and player base, Unity's Update calls
 * Tick every frame, and the default Tick runs each action in Actions, while subclasses may replace
 * Tick entirely. Targeting helpers pick a player unit either from everything visible within Reach
 * or from a sphere cast straight ahead. A successful pick sets Target and IsAttack and subscribes
 * OnTargetDead, so the target's death clears both and sends the unit back toward the base. KillAI
 * ends behaviour and can charge the base damage and a reward reduction.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using ModestTree;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.AI
{
    using Debug = UnityEngine.Debug;

    public abstract class AIBase : MonoBehaviour
    {
        /// <summary>
        /// Seconds between target searches; subclasses use it as the wait before each behaviour
        /// tree pass.
        /// </summary>
        protected const float PlayerUnitCheckInterval = 0.25f;

        public EnemyType Type;
        [SerializeField] protected float AheadCheckDistance = 2f;
        [SerializeField] protected float AheadCheckRadius = 1f;
        [SerializeField] protected float Reach = 5f;
        [SerializeField] private UnitRotation _unitRotation;
        [SerializeField] private float _distanceError = 0.1f;

        public uint RewardReduction;
        public float DamageToBase;

        private const string PlayerUnitLayerName = "PlayerUnit";
        private const string ObstacleLayerName = "Obstacle";

        /// <summary>
        /// Shared buffer for the ahead sphere casts, so at most five hits are ever seen; entries
        /// past the returned count are left over from earlier casts.
        /// </summary>
        private readonly RaycastHit[] hits = new RaycastHit[5];
        private int _playerUnitLayerMask;
        private int _obstacleLayerMask;

        private IBattle _battle;
        private PlayerBase _playerBase;

        /// <summary>
        /// Starts as a single no-op so Tick has something to run before a subclass replaces the
        /// actions.
        /// </summary>
        protected IUpdatableAction[] Actions = { new NoneAction() };
        /// <summary>
        /// True while a Target has been chosen; OnTargetDead is where it is cleared along with
        /// Target.
        /// </summary>
        protected bool IsAttack;

        public abstract CharacterBase User { get; }
        public abstract EnemyMovement EnemyMovement { get; }
        public abstract EnemyHealth EnemyHealth { get; }
        public abstract Vector3 Position { get; }

        protected PlayerUnit Target { get; set; }

        /// <summary>
        /// Called by Zenject on injection; KillAI uses both references when dealing damage to the
        /// base.
        /// </summary>
        [Inject]
        private void Construct(IBattle battle, PlayerBase playerBase)
        {
            _battle = battle;
            _playerBase = playerBase;
        }

        public virtual void Init(EnemyType type, uint rewardReduction, float damageToBase)
        {
            Type = type;
            RewardReduction = rewardReduction;
            DamageToBase = damageToBase;
        }

        /// <summary>
        /// Default per-frame behaviour; subclasses that drive a behaviour tree override this
        /// instead of filling Actions.
        /// </summary>
        public virtual void Tick()
        {
            foreach (IUpdatableAction action in Actions)
            {
                action.Execute();
            }
        }

        /// <summary>
        /// With dealDamageToBase the enemy counts as having reached the base: the reward is reduced
        /// and DamageToBase is truncated to int, so 7.9 deals 7.
        /// </summary>
        public virtual void KillAI(bool dealDamageToBase = false)
        {
            if (dealDamageToBase)
            {
                _battle.AddRewardReduction(RewardReduction);
                _playerBase.DealDamageToBase((int)DamageToBase);
            }
            // Replacing the actions with a no-op, and stopping Update for the AIs whose Tick runs
            // a behaviour tree instead, stops all behaviour after death.
            Actions = new IUpdatableAction[]
            {
                new NoneAction()
            };
            enabled = false;
        }

        public IEnumerable<IUpdatableAction> GetActions() => Actions;

        protected virtual void Awake()
        {
            // Layer indices become single-bit masks for the physics queries, so both layers must
            // exist under these names.
            _playerUnitLayerMask = 1 << LayerMask.NameToLayer(PlayerUnitLayerName);
            _obstacleLayerMask = 1 << LayerMask.NameToLayer(ObstacleLayerName);
        }

        private void Update()
        {
            Tick();
        }

        /// <summary>
        /// Collects units inside a sphere of radius Reach on the player unit layer, then keeps
        /// those with no obstacle-layer collider on the straight line to their transform position.
        /// GetComponent may give null for a collider without a PlayerUnit, which is why callers
        /// null-check the chosen target.
        /// </summary>
        private List<PlayerUnit> GetVisiblePlayerUnits()
        {
            var visibleUnits = new List<PlayerUnit>();
            Vector3 position = transform.position;
            Collider[] colliders = Physics.OverlapSphere(position, Reach, _playerUnitLayerMask);
            if (!colliders.IsEmpty())
            {
                foreach (Collider collider in colliders)
                {
                    Vector3 checkVector = collider.transform.position - position;
                    if (!Physics.Raycast(position, checkVector, checkVector.magnitude, _obstacleLayerMask))
                    {
                        visibleUnits.Add(collider.gameObject.GetComponent<PlayerUnit>());
                    }
                }
            }
            return visibleUnits;
        }

        /// <summary>
        /// Picks at random among visible units whose distance is within tolerance of the nearest
        /// one: distances 3, 3.5 and 5 with tolerance 1 give a coin toss between the first two.
        /// With nothing visible, Target and IsAttack are left as they were.
        /// </summary>
        protected void FindTarget(float tolerance = 1)
        {
            List<PlayerUnit> visibleUnits = GetVisiblePlayerUnits();
            float minDistance = float.MaxValue;
            foreach (PlayerUnit unit in visibleUnits)
            {
                float distance = Vector3.Distance(transform.position, unit.transform.position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                }
            }
            var targets = new List<PlayerUnit>();
            foreach (PlayerUnit unit in visibleUnits)
            {
                if (Vector3.Distance(transform.position, unit.transform.position) - minDistance <= tolerance)
                {
                    targets.Add(unit);
                }
            }
            if (targets.Count > 0)
            {
                PlayerUnit target = targets[Random.Range(0, targets.Count)];
                if (target != null)
                {
                    Target = target;
                    Target.OnDeadAction += OnTargetDead;
                    IsAttack = true;
                }
            }
        }

        /// <summary>
        /// Like FindTarget but with no distance preference: every visible unit is equally likely.
        /// </summary>
        protected void FindTargetRandom()
        {
            List<PlayerUnit> visibleUnits = GetVisiblePlayerUnits();
            if (!visibleUnits.IsEmpty())
            {
                PlayerUnit target = visibleUnits[Random.Range(0, visibleUnits.Count)];
                if (target != null)
                {
                    Target = target;
                    Target.OnDeadAction += OnTargetDead;
                    IsAttack = true;
                }
            }
        }

        /// <summary>
        /// Casts a sphere of AheadCheckRadius along the facing direction for AheadCheckDistance and
        /// takes the first player unit the cast reports, without comparing distances.
        /// </summary>
        protected void PlayerUnitAheadCheckInOrder()
        {
            int size = Physics.SphereCastNonAlloc(transform.position, AheadCheckRadius, transform.forward, hits,
               AheadCheckDistance, _playerUnitLayerMask);
            for (int i = 0; i < size; i++)
            {
                if (hits[i].collider != null && hits[i].collider.TryGetComponent(out PlayerUnit playerUnit))
                {
                    Target = playerUnit;
                    Target.OnDeadAction += OnTargetDead;
                    IsAttack = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Single-pass form of the nearest-within-tolerance choice over ahead hits: a closer unit
        /// clears the list, so the result depends on hit order; distances 3 then 2.5 keep only the
        /// 2.5 unit, while 2.5 then 3 keep both.
        /// </summary>
        protected void PlayerUnitAheadCheck(float tolerance = 1)
        {
            int size = Physics.SphereCastNonAlloc(transform.position, AheadCheckRadius, transform.forward, hits,
                AheadCheckDistance, _playerUnitLayerMask);
            float minDistance = float.MaxValue;
            var targets = new List<PlayerUnit>();
            for (int i = 0; i < size; i++)
            {
                if (hits[i].collider != null && hits[i].collider.TryGetComponent(out PlayerUnit playerUnit))
                {
                    float distance = Vector3.Distance(transform.position, playerUnit.transform.position);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        targets.Clear();
                        targets.Add(playerUnit);
                    }
                    else if (distance - minDistance <= tolerance)
                    {
                        targets.Add(playerUnit);
                    }
                }
            }
            if (targets.Count > 0)
            {
                PlayerUnit target = targets[Random.Range(0, targets.Count)];
                if (target != null)
                {
                    Target = target;
                    Target.OnDeadAction += OnTargetDead;
                    IsAttack = true;
                }
            }
        }

        /// <summary>
        /// Subscribed whenever a target is chosen; unsubscribes, drops the target and, if the unit
        /// can move, turns the nav mesh agent back on and resumes the march to the base.
        /// </summary>
        protected void OnTargetDead()
        {
            if (Target != null)
            {
                Target.OnDeadAction -= OnTargetDead;
            }
            Target = null;
            IsAttack = false;
            if (EnemyMovement != null)
            {
                EnemyMovement.ChangeNavMeshAgentState(true);
                EnemyMovement.SetMovementType(EnemyMovementType.ToBase, default);
                StopLookAt();
            }
        }

        /// <summary>
        /// Logs a warning instead of throwing when no UnitRotation is assigned, so the AI keeps
        /// running without turning; StopLookAt does the same.
        /// </summary>
        protected void StartLookAt(Transform target)
        {
            if (_unitRotation == null)
            {
                Debug.LogWarning("Unit Rotation Is Null");
                return;
            }
            _unitRotation.StartLookAt(target);
        }

        protected void StopLookAt()
        {
            if (_unitRotation == null)
            {
                Debug.LogWarning("Unit Rotation Is Null");
                return;
            }
            _unitRotation.StopLookAt();
        }

        /// <summary>
        /// Uses the tunable _distanceError, so with the default 0.1 a unit exactly 0.1 away still
        /// counts as in position.
        /// </summary>
        protected bool IsInCombatPosition(Vector3 combatPosition) =>
            Vector3.Distance(transform.position, combatPosition) <= _distanceError;
    }
}
