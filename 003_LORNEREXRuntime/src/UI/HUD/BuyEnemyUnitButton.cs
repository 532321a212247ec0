/*
 * A button that shows an enemy icon and raises UnitSelected with the config stored by Set as soon
 * as the pointer goes down on it.
 */
using System;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.UI.Elements;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.HUD
{
    public class BuyEnemyUnitButton : UIButtonBase, IPointerDownHandler
    {
        [SerializeField] private Image _icon;
        
        public event Action<EnemyConfigPair> UnitSelected;
        public Button UnitButton => Button;
        public EnemyConfigPair UnitConfig { get; private set; }

        public void Set(Sprite icon, EnemyConfigPair unitConfigPair)
        {
            UnitConfig = unitConfigPair;
            _icon.sprite = icon;
        }

        /// <summary>
        /// Fires on press, not on click, and sends whatever Set last stored.
        /// </summary>
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            UnitSelected?.Invoke(UnitConfig);
        }
    }
}
