/*
 * A shop button for one player unit that shows the unit's icon and price. It raises UnitSelected
 * on pointer down only when the last honey check found the unit affordable. Init must run before
 * UpdateInteraction, which reads UnitConfig.Price.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence;
using LORNEREX.Runtime.UI.Elements;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.HUD
{
    public class BuyUnitButton : UIButtonBase, IPointerDownHandler
    {
        #region --- Events ---

        public event Action<PlayerUnitConfig> UnitSelected;

        #endregion

        #region --- Variables ---

        // --- Serialized Fields ---
        
        [SerializeField] private TextMeshProUGUI _textPrice;
        [SerializeField] private Image _icon;
        [SerializeField] private Image _unavailableOverlay;
        
        // --- Fields ---
        
        private bool _isInteraction = false;
        
        // --- Properties ---

        public Button UnitButton => Button;
        public PlayerUnitConfig UnitConfig { get; private set; }

        #endregion

        #region --- Methods ---

        public void Init(PlayerUnitConfig unitConfig)
        {
            UnitConfig = unitConfig;
            _icon.sprite = UnitConfig.Icon;
            _textPrice.text = UnitConfig.Price.ToString();
        }

        /// <summary>
        /// Must be called again whenever honey changes, because the button keeps this result until
        /// the next call. The overlay is shown exactly when the price can't be paid.
        /// </summary>
        public void UpdateInteraction(Honey honey)
        {
            _isInteraction = honey.CanBuy(UnitConfig.Price);
            
            _unavailableOverlay.enabled = _isInteraction is false;
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            // This flag is false until the first UpdateInteraction call, so presses are ignored
            // until then.
            if (_isInteraction is false) return;

            UnitSelected?.Invoke(UnitConfig);
        }

        #endregion
    }
}
