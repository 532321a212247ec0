/*
 * Tracks which tutorial steps are done, saves that set under one save key, and plays a step as a
 * coroutine that shows its sub-steps one panel at a time. TryShow refuses a step that is already
 * completed or whose previous step is not yet completed. It also refuses while another step is
 * running. An inactive step is recorded as finished without being shown. ShowStep waits for the
 * delay and raises OnStepStarted. For each sub-step it then opens a panel and waits until that
 * panel's OnFinished callback runs, and after the last one it finishes the step and clears the
 * in-progress state. Initialize must run before any other query, because it creates the completed
 * set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.Meta;
using LORNEREX.Runtime.TranslatorService;
using BRAMENEX.CoroutineRunnerService;
using CR.DataService;
using BRAMENEX.IconsService;
using BRAMENEX.LogService;
using BRAMENEX.WindowsService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.TutorialSystem
{
    public sealed class TutorialController : IInitializable, ITutorialController, IGameLeaveListener, ISubscriber, IDebugTutorialController
    {
        private readonly TutorialSettings _settings;
        private readonly IPanelsService _panelsService;
        private readonly IDataService _dataService;
        private readonly ITranslator _translator;
        private readonly IIconsProvider _iconsProvider;
        private readonly IGlobalEventBus _globalEventBus;
        private readonly ICoroutineRunner _coroutineRunner;
        private readonly ITutorialStepsDatabase _database;
        private readonly string _dataKey;
        
        /// <summary>
        /// Null until Initialize either loads it from the data service or creates it empty.
        /// </summary>
        private HashSet<ETutorialStep> _completedSteps;
        /// <summary>
        /// Non-null while a step coroutine is running, and TryShow uses it as a lock so only one
        /// step shows at a time.
        /// </summary>
        private Coroutine _stepInProgress;
        private ETutorialStep? _currentStep;
        private readonly IBearService _bearService;
        public event Action<ETutorialStep> OnStepStarted;
        public event Action<ETutorialStep> OnStepFinished;

        /// <summary>
        /// While this is BearID.None, each sub-step takes its narrator from the model or the
        /// settings instead.
        /// </summary>
        private BearID _bear;
        private BearGender _gender;
        
        public TutorialController(
            TutorialSettings settings,
            IPanelsService panelsService,
            IDataService dataService,
            ITranslator translator,
            IIconsProvider iconsProvider,
            IGlobalEventBus globalEventBus,
            ICoroutineRunner coroutineRunner,
            ITutorialStepsDatabase database)
        {
            _settings = settings;
            _panelsService = panelsService;
            _dataService = dataService;
            _translator = translator;
            _iconsProvider = iconsProvider;
            _globalEventBus = globalEventBus;
            _coroutineRunner = coroutineRunner;
            _database = database;

            _dataKey = SaveKeys.TutorialStepsDataNameKey;
        }

        /// <summary>
        /// Stores the player's chosen bear and gender, which every sub-step shown afterwards uses
        /// for its narrator and icon.
        /// </summary>
        public void GetBear(BearGender gender, BearID bear)
        {
            _bear = bear;
            _gender = gender;
        }

        public void Initialize()
        {
            _globalEventBus.Subscribe(this);

            // A first run has no saved data under the key, so progress starts empty.
            if (!_dataService.TryGet(_dataKey, out _completedSteps))
            {
                _completedSteps = new HashSet<ETutorialStep>();
            }
        }
        
        public bool IsCompleted(ETutorialStep step) => 
            _completedSteps.Contains(step);

        public bool TryShow(ETutorialStep step, float delay = 0, Action beforePanelOpen = null, Action onCompleted = null)
        {
            if (IsCompleted(step))
            {
                return false;
            }

            // A second request is refused with a warning rather than queued, so the caller has to
            // try again later.
            if (_stepInProgress != null)
            {
                LogService.Log<TutorialController>($"Can't show tutorial {step}. Because {_currentStep} in progress!", LogLevel.Warn);
                return false;
            }

            var model = _database.Get(step);
            var requiredStep = model.PreviousStep;
            
            if (requiredStep.HasValue && !IsCompleted(requiredStep.Value))
            {
                return false;
            }
            
            // Marking a disabled step as finished fires OnStepFinished and saves, so later steps
            // that name it as PreviousStep are not blocked forever. The call still returns false.
            if (!model.IsActive)
            {
                FinishStep(step);
                return false;
            }

            ShowStepUnchecked(step, delay, beforePanelOpen, onCompleted);
            return true;
        }

        /// <summary>
        /// Skips every TryShow check, including completion, prerequisites and the in-progress lock.
        /// It closes a tutorial panel that is currently shown before starting the new coroutine.
        /// </summary>
        public void ShowStepUnchecked(ETutorialStep step, float delay = 0, Action beforePanelOpen = null, Action onCompleted = null)
        {
            if (_panelsService.IsCurrent<TutorialPanel>())
            {
                _panelsService.Close();
            }

            _currentStep = step;
            _stepInProgress = _coroutineRunner.StartCoroutine(ShowStep(step, delay, beforePanelOpen, onCompleted));
        }

        /// <summary>
        /// Adding a step that is already in the set changes nothing, but the event still fires and
        /// the set is saved again on every call.
        /// </summary>
        public void FinishStep(ETutorialStep step)
        {
            _completedSteps.Add(step);
            OnStepFinished?.Invoke(step);
            Save();
        }

        public void ResetStep(ETutorialStep step)
        {
            _completedSteps.Remove(step);
            Save();
        }

        public void ResetProgress()
        {
            _completedSteps.Clear();
            Save();
        }

        private IEnumerator ShowStep(ETutorialStep step, float delay, Action beforePanelOpen, Action onCompleted)
        {
            yield return new WaitForSeconds(delay);

            var subSteps = _database.Get(step).SubSteps;
            
            // An empty sub-step list is only logged. The step still starts and then finishes at
            // once without showing any panel.
            if (subSteps.Length == 0)
            {
                LogService.Log<TutorialController>($"Tutorial step `{step}` doesn't contains any sub states. Aborting!", LogLevel.Error);
            }
            
            OnStepStarted?.Invoke(step);
            beforePanelOpen?.Invoke();

            foreach (var subStep in subSteps)
            {
                var isSubStepFinished = false;
                // The panel's OnFinished callback sets this per-iteration flag, and the loop below
                // polls it once per frame before moving to the next sub-step.
                ShowSubStep(step, subStep, onPanelClosed: () => isSubStepFinished = true);

                while (!isSubStepFinished)
                {
                    yield return null;
                }
            }

            FinishStep(step);
            onCompleted?.Invoke();

            _stepInProgress = null;
            _currentStep = null;
        }

        private void ShowSubStep(ETutorialStep step, TutorialMessageModel model, Action onPanelClosed)
        {
            // Narrator priority is the chosen bear first, then the model's NarratorOverride, then
            // DefaultNarrator from the settings.
            var narrator = _bear != BearID.None ? _bear : model.NarratorOverride.GetValueOrDefault(_settings.DefaultNarrator);
            // Despite its name, this flag is true when the model has no name override, and then
            // the name comes from the narrator bear.
            var useCustomNarratorNameKeyOverride = model.NarratorNameLocalizationKeyOverride.IsNullOrEmpty();
            var narratorName = useCustomNarratorNameKeyOverride
                ? _translator.GetBear(narrator)
                : _translator.Get(model.NarratorNameLocalizationKeyOverride);
            var gender = _bear != BearID.None ? _gender : BearGender.Male; // при первом запуске мальчик
            var narratorIcon = _iconsProvider.GetBear(narrator, gender);
            var message = model.KeyOverride.IsNullOrEmpty()
                ? _translator.GetTutorMessage(step)
                : _translator.Get(model.KeyOverride);
            // With a name override present, the audio lookup uses DefaultNarrator rather than the
            // narrator that is displayed.
            var preferredNarrator = useCustomNarratorNameKeyOverride ? narrator : _settings.DefaultNarrator;
            var audio = GetTutorialAudio(step, model, preferredNarrator, _gender);

            var openData = new TutorialPanelOpenData
            {
                NarratorName = narratorName,
                NarratorIcon = narratorIcon,
                Message = message,
                OnFinished = onPanelClosed,
                Audio = audio
            };

            // UseEditorPanel wins when both flags are set. Neither flag gives the plain
            // TutorialPanel.
            if (model.UseEditorPanel)
            {
                _panelsService.Show<TutorialEditorInstructionPanel, TutorialPanelOpenData>(openData);
            }
            else if (model.UseFeedbackPanel)
            {
                _panelsService.Show<GiveFeedbackTutorialPanel, TutorialPanelOpenData>(openData);
            }
            else
            {
                _panelsService.Show<TutorialPanel, TutorialPanelOpenData>(openData);
            }
        }

        /// <summary>
        /// AudioKeyOverride is used as given, with no narrator or gender. Otherwise the key is
        /// built from a base key, for example step S with narrator N and gender G giving
        /// "Tutorial.S.N.G.Audio".
        /// </summary>
        private AudioClip GetTutorialAudio(ETutorialStep step, TutorialMessageModel model, BearID preferredNarrator, BearGender preferredGender)
        {
            if (!model.AudioKeyOverride.IsNullOrEmpty())
            {
                return _translator.GetAudio(model.AudioKeyOverride);
            }

            var baseKey = !model.KeyOverride.IsNullOrEmpty() ? model.KeyOverride : $"Tutorial.{step}";

            return _translator.GetAudio($"{baseKey}.{preferredNarrator}.{preferredGender}.Audio");
        }

        private void Save()
        {
            _dataService.Save(_dataKey, _completedSteps);
        }
        
        /// <summary>
        /// Stops the running step without marking it complete, so it can be shown again later. An
        /// open panel is not closed here.
        /// </summary>
        public void OnGameLeave()
        {
            if (_stepInProgress == null)
            {
                return;
            }
            
            _coroutineRunner.StopCoroutine(_stepInProgress);
            _stepInProgress = null;
            _currentStep = null;
        }
    }
}
