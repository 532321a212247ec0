/*
 * Enemy character that links an attack component, an AI and a model, and measures its distance to
 * the nearest base entrance on the level grid. Death and removal stop the AI first, then
 * unregister the enemy from the registry, and destruction of the GameObject is deferred through
 * Invoke. When health runs out, an enemy that has already reached a base entrance skips the normal
 * death handling but still raises OnDeadAction.
 */
using System;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Music.Services;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies
{
    public class Enemy : CharacterBase
    {
        public EnemyName EnemyNameNum { get; set; }
        public Enemy(EnemyName enemyNameNum) => EnemyNameNum = enemyNameNum;
        
        [field: SerializeField] 
        public BaseEnemyAttack Attack { get; private set; }

        [field: SerializeField] 
        public Logic.AI.AIBase AI { get; private set; }

        [field: SerializeField] 
        public GameObject Model { get; private set; }

        public EnemyMovement EnemyMovement => (EnemyMovement)Movement;
        public EnemyHealth EnemyHealth => (EnemyHealth)Health;

        private LevelGrid _levelGrid;
        
        public event Action<Enemy> OnDeadAction;
        
        [Inject]
        private void Construct(LevelGrid levelGrid)
        {
            _levelGrid = levelGrid;
        }

        protected override void Awake()
        {
            base.Awake();
            if (Attack != null)
                Attack.AttackAction += OnAttack;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (Attack != null)
                Attack.AttackAction -= OnAttack;
        }

        private void OnAttack()
        {
        }

        /// <summary>
        /// Stops the AI and unregisters the enemy without destroying it; RemoveFromGame adds the
        /// destruction.
        /// </summary>
        public void KillEnemy()
        {
            AI.KillAI();
            Registry.UnregisterCharacter(this);
        }

        public void RemoveFromBase()
        {
            AI.KillAI(true);
            Registry.UnregisterCharacter(this);
            Remove();
        }

        public void Remove()
        {
            // Invoke with zero delay defers the Destroy to Unity's next invoke pass instead of
            // destroying the object during the current call.
            Invoke(nameof(DestroyObject), 0f);
        }

        public void RemoveFromGame()
        {
            KillEnemy();
            Remove();
        }
        
        public float GetDistanceToBase()
        {
            Vector3 nearestBaseEntrance = _levelGrid.GetNearestBaseEntrance(transform.position);
            return Vector3.Distance(transform.position, nearestBaseEntrance);
        }
        
        public float GetVerticalDistanceToBase()
        {
            Vector3 nearestBaseEntrance = _levelGrid.GetNearestBaseEntrance(transform.position);
            // Only the z axis is compared, so any sideways offset from the entrance is ignored.
            return Mathf.Abs(transform.position.z - nearestBaseEntrance.z);
        }

        public float GetTimeToBase()
        {
            return EnemyMovement.GetTimeToBase(_levelGrid.GetNearestBaseEntrance(transform.position));
        }

        protected override void OnDead()
        {
            AI.KillAI();
            // An enemy that reached the base keeps its collider and object here; only the event
            // below still fires for it.
            if (!EnemyMovement.HasReachedBaseEntrance)
            {
                base.OnDead();
                Destroy(GetComponent<Collider>());
                Remove();    
            }

            OnDeadAction?.Invoke(this);
        }

        private void DestroyObject()
        {
            Destroy(gameObject);
        }

        public int GetSpecies()
        {
            // Maps EnemyNameNum in a cycle of four: 1 gives index 0 and result 4, and 6 gives
            // index 1 and result 2. Values below 1 give a negative index.
            return new[] {4, 2, 1, 3}[((int)EnemyNameNum - 1) % 4];
        }

        public int GetAIType()
        {
            // Each group of four consecutive values shares a type: 1 to 4 give 1, and 5 to 8 give
            // 2.
            return ((int)EnemyNameNum - 1) / 4 + 1;
        }
    }
}
