/*
 * Spawns a separate bear model at a fixed point and lets an AI fight enemies with it for a limited
 * time before it returns. InjectData reads the ram and target-search settings for the bear's
 * level. On its first call, Activate builds the view, attacks, movement, searcher and AI. Every
 * call then starts the AI and locks the ability until the AI raises BehaviorEnd. InjectData has to
 * run before the first Activate, because CreateView copies the stored settings into the objects it
 * builds.
 */
using System.Linq;
using LORNEREX.Runtime.Data.Bears;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Effects;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Statistics;
using BRAMENEX.CoroutineRunnerService;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public sealed class MyWayOutAbility : ActiveAbilityBase
    {
        private readonly ICharacterFactory _characterFactory;
        private readonly BattleState _battleState;
        private readonly ICoroutineRunner _coroutineRunner;
        private readonly IWaveStatistics _waveStatistics;
        private readonly ISoundService _soundService;
        /// <summary>
        /// This point is the same as the AI's _hidePos, so the bear first appears where it goes
        /// back to at the end of each run.
        /// </summary>
        private readonly Vector3 _spawnBearPos = new Vector3(27.26f, 0f, -13.4f);

        private float _ramDamage;
        private float _ramAttackRange;
        private float _ramRateOfAttack;
        private float _timeCoefficientToJoinEnemyGroup;
        private float _additionalTargetSearchRange;
        private BearView _bearView;
        private MyWayOutAbilityAI _abilityAI;

        public override ActiveAbilityID ID => ActiveAbilityID.MyWayOut;

        public MyWayOutAbility(ICharacterFactory characterFactory, BattleState battleState,
            ICoroutineRunner coroutineRunner, IWaveStatistics waveStatistics, ISoundService soundService)
        {
            _coroutineRunner = coroutineRunner;
            _waveStatistics = waveStatistics;
            _battleState = battleState;
            _characterFactory = characterFactory;
            _soundService = soundService;
        }

        public override void InjectData(ActiveAbilityStaticData data, int bearLevel)
        {
            base.InjectData(data, bearLevel);

            // When there are no settings for this level, the five ram and search fields keep their
            // earlier values, which are 0 on the first call.
            if (AbilitySettings == null)
                return;

            AbilitySettingsPerLevel levelSettings = AbilitySettings;

            // Each value comes from the first entry whose Name matches exactly, using an ordinal
            // string comparison.
            _ramDamage = levelSettings.SettingsList.Find(pair => pair.Name == "RamDamage").Value;
            _ramAttackRange = levelSettings.SettingsList.Find(pair => pair.Name == "RamAttackRange").Value;
            _ramRateOfAttack = levelSettings.SettingsList.Find(pair => pair.Name == "RamRateOfAttack").Value;
            _timeCoefficientToJoinEnemyGroup = levelSettings.SettingsList.Find(pair =>
                pair.Name == "TimeCoefficientToJoinEnemyGroup").Value;
            _additionalTargetSearchRange = levelSettings.SettingsList.Find(pair =>
                pair.Name == "AdditionalTargetSearchRange").Value;
        }

        public override void Activate(Bear bear)
        {
            // The view and AI are built only once and reused on later activations, so the model is
            // chosen from the bear passed on the first call.
            if (_bearView == null)
                CreateView(bear);

            // StartBehavior does nothing if a run is already active. IsLocked stays true until
            // OnAIBehaviorEnd clears it.
            _abilityAI.StartBehavior();
            IsLocked = true;
        }

        public override void CleanUp()
        {
            base.CleanUp();
            // The null-conditional covers CleanUp before any activation, when no AI exists yet.
            // StopBehavior only halts the coroutine.
            _abilityAI?.StopBehavior();
        }

        private void CreateView(Bear bear)
        {
            // Takes the first model whose gender matches the bear's. The prefab is null if no
            // model matches.
            var prefab = bear.Data.Models.FirstOrDefault(x => x.Gender == bear.Gender)?.Bear.gameObject;
            GameObject obj = AssetProvider.Instantiate(prefab, _spawnBearPos);
            _bearView = obj.GetComponent<BearView>();

            Animator animator = _bearView.GetComponentInChildren<Animator>(true);
            BearEffects bearEffects = _bearView.GetComponentInChildren<BearEffects>(true);
            BearAnimatorAttackHandler attackHandler = _bearView.GetComponentInChildren<BearAnimatorAttackHandler>(true);
            AnimateAlongAgent animateAlongAgent = _bearView.GetComponentInChildren<AnimateAlongAgent>(true);
            var bearAbilityAnimator = new BearAbilityAnimator(animator);
            var attack = new AbilityAttack(bearAbilityAnimator, bearEffects, attackHandler, _waveStatistics);
            // The normal attack uses the base-class Damage, AttackRange and RateOfAttack. The ram
            // uses the level values read in InjectData.
            attack.Init(Damage, AttackRange, RateOfAttack);
            var ramAttack = new AbilityRam(_waveStatistics);
            ramAttack.Init(_ramDamage, _ramAttackRange, _ramRateOfAttack);

            var movement = new AbilityMovement(animateAlongAgent.Agent, _bearView.transform);
            _bearView.Construct(movement, bearAbilityAnimator);

            // The searcher shares the bear's own movement object, so its travel-time estimates
            // match how this bear moves.
            var enemySearcher = new MyWayOutAbilityAIEnemySearcher(_timeCoefficientToJoinEnemyGroup,
                _additionalTargetSearchRange, _characterFactory, movement);

            // Duration and IdleWaitTime are copied once, here. A later InjectData call does not
            // change the values the existing AI holds.
            _abilityAI = new MyWayOutAbilityAI(_bearView.transform, movement, attack, ramAttack, _coroutineRunner,
                bearAbilityAnimator, _battleState, attackHandler, bearEffects, _soundService, enemySearcher)
            {
                AttackDuration = Duration,
                IdleWaitTime = IdleWaitTime
            };

            // Subscribed once, since CreateView runs only once per ability instance.
            _abilityAI.BehaviorEnd += OnAIBehaviorEnd;
        }

        private void OnAIBehaviorEnd() => IsLocked = false;
    }
}
