/*
 * Scene component for the copter. Zenject injection builds its movement, animator and AI. The AI
 * is ticked every physics step. The copter hides when the battle leaves defence and restarts its
 * behaviour when defence resumes.
 */
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class CopterMono : AbilityMonoBase
    {
        [SerializeField] private AnimateAlongAgent _animateAlongAgent;
        [SerializeField] private Animator _animator;

        public CopterAbilityAI AI { get; private set; }
        public override AbilityMovement Movement { get; protected set; }
        public override AbilityAnimator Animator { get; protected set; }

        private BattleState _battleState;

        [Inject]
        private void Construct(ICharacterFactory characterFactory, BattleState battleState, EnemySpawner enemySpawner)
        {
            _battleState = battleState;
            // Movement drives the agent held by the serialized AnimateAlongAgent and turns this
            // object's transform.
            Movement = new AbilityMovement(_animateAlongAgent.Agent, transform);
            Animator = new AbilityAnimator(_animator);
            AI = new CopterAbilityAI(this, characterFactory);
            // Removed in OnDestroy, which reads _battleState, so Construct must have run before
            // the object is destroyed.
            battleState.StateChanged += OnBattleStateChanged;
        }

        private void OnDestroy()
        {
            _battleState.StateChanged -= OnBattleStateChanged;
        }
        
        private void FixedUpdate()
        {
            // Runs at physics rate, not once per rendered frame.
            AI.Tick();
        }

        private void OnBattleStateChanged()
        {
            if (_battleState.IsDefence == false)
            {
                AI.Hide();
            }
            else
            {
                AI.StartBehavior();
            }
        }
    }
}
