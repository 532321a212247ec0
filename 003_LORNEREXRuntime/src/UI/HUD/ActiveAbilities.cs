/*
 * Builds one UseBearAbilityButton per active ability of the current bear and keeps those buttons
 * active only while the battle is in defence. The injected Construct stores the dependencies and
 * subscribes to tutorial and battle-state events, and OnDestroy releases them. Start clones the
 * serialized button template under this transform and gives each clone its ability and icon. It
 * then applies the current battle state once. During the AbilityReady tutorial step the object
 * gets its own sorting Canvas.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.TutorialSystem;
using BRAMENEX.AssetManagementService;
using BRAMENEX.IconsService;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace LORNEREX.Runtime.UI.HUD
{
    public class ActiveAbilities : MonoBehaviour
    {
        #region --- Variables ---
        
        /// <summary>
        /// Used only as a template for Instantiate; each ability gets its own clone.
        /// </summary>
        [SerializeField] private UseBearAbilityButton _button;

        private readonly List<UseBearAbilityButton> _abilityButtons = new ();
        
        private IBearController _bearController;
        private IAssetProvider _assetProvider;
        private ITutorialController _tutorialController;
        private IIconsProvider _iconsProvider;
        private BattleState _battleState;
        
        #endregion
        
        #region --- Methods ---

        [Inject]
        private void Construct(
            IBearController bearController,
            IAssetProvider assetProvider,
            ITutorialController tutorialController,
            BattleState battleState,
            IIconsProvider iconsProvider)
        {
            _bearController = bearController;
            _assetProvider = assetProvider;
            _tutorialController = tutorialController;
            _iconsProvider = iconsProvider;
            _battleState = battleState;

            // Both the start and the finish of a step go to ToggleCanvas, so AbilityReady adds the
            // Canvas when it starts and removes it when it finishes.
            _tutorialController.OnStepStarted += ToggleCanvas;
            _tutorialController.OnStepFinished += ToggleCanvas;
            
            _battleState.StateChanged += OnBattleStateChanged;
        }
        
        private void Start()
        {
            IReadOnlyDictionary<ActiveAbilityID, ActiveAbilityBase> abilities = _bearController.CurrentBear.ActiveAbilities;

            foreach ((ActiveAbilityID id, ActiveAbilityBase ability) in abilities)
            {
                UseBearAbilityButton button =
                    _assetProvider.Instantiate(_button.gameObject, transform, Vector3.one).GetComponent<UseBearAbilityButton>();
                
                button.SetAbility(ability, _iconsProvider.GetActiveAbilityIcon(id));
                
                _abilityButtons.Add(button);
            }
            
            // Applied directly so the freshly built buttons match the current state without
            // waiting for the next StateChanged event.
            OnBattleStateChanged();
        }
        
        private void OnDestroy()
        {
            _tutorialController.OnStepStarted -= ToggleCanvas;
            _tutorialController.OnStepFinished -= ToggleCanvas;
            
            _battleState.StateChanged -= OnBattleStateChanged;
        }

        /// <summary>
        /// Toggles on presence rather than on which event fired. If a Canvas exists it is removed.
        /// Otherwise one is added with override sorting at order 10, so these buttons draw above
        /// canvases with a lower sorting order.
        /// </summary>
        private void ToggleCanvas(ETutorialStep step)
        {
            if (step != ETutorialStep.AbilityReady) return;
            
            if (gameObject.TryGetComponent(out Canvas canvas))
            {
                // Destroy removes the component at the end of the frame, not immediately.
                Destroy(canvas);
                return;
            }
        
            Canvas newCanvas = gameObject.AddComponent<Canvas>();
            newCanvas.overrideSorting = true;
            newCanvas.sortingOrder = 10;
        }
        
        private void OnBattleStateChanged()
        {
            foreach (UseBearAbilityButton button in _abilityButtons)
            {
                button.SetActive(_battleState.IsDefence);
            }
        }

        #endregion
    }
}
