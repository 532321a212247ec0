/*
 * Drives a HUD toggle between two grid views. Switch clicks go to the shared GridHUDSwitch, and
 * its OnSwitch callback is fanned out to two inspector events, one with the flag and one with its
 * inverse, so paired objects show opposite states. The object also hides itself while the battle
 * is in defence.
 */
using LORNEREX.Runtime.Gameplay.Services;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace LORNEREX.Runtime.UI.HUD
{
    public class UnitMagazineSwitch : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent<bool> _onSwitch;
        [SerializeField]
        private UnityEvent<bool> _onInverseSwitch;

        private GridHUDSwitch _gridHUDSwitch;
        private BattleState _battleState;

        [Inject]
        public void Construct(BattleState battleState, GridHUDSwitch gridHUDSwitch)
        {
            _battleState = battleState;
            _battleState.StateChanged += OnBattleStateChanged;

            _gridHUDSwitch = gridHUDSwitch;
            _gridHUDSwitch.OnSwitch += HandleSwitch;
        }

        private void OnBattleStateChanged()
        {
            // Runs on every battle state change: the object is inactive during defence and active
            // otherwise.
            gameObject.SetActive(_battleState.IsDefence == false);
        }

        private void Start()
        {
            _gridHUDSwitch.SetState(true);
        }

        public void Switch()
        {
            _gridHUDSwitch.Switch();
        }

        private void HandleSwitch(bool isPlayerHUD)
        {
            _onSwitch.Invoke(isPlayerHUD);
            _onInverseSwitch.Invoke(isPlayerHUD == false);
        }
    }
}
