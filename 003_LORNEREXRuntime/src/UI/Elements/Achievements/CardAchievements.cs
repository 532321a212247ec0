/*
 * UI card that passes its serialized achievements config to listeners whenever its button is
 * clicked. The click listener is added in Start.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.MenuGames.Achievements;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.Elements.Achievements
{
    public class CardAchievements : MonoBehaviour
    {
        [SerializeField] private AchievementsConfig _bearConfig;

        [SerializeField] private Button _button;
        [SerializeField] private Image _spriteIcon;
[SerializeField] private Image _spriteClosed;
[SerializeField] private Image _spriteInduced;
        
        /// <summary>
        /// Every click passes the same config instance that was assigned in the inspector.
        /// </summary>
        public event Action<AchievementsConfig> OnClick;

        private void Start() => Init();

        private void Init() => _button.onClick.AddListener(SendBearConfig);

        private void SendBearConfig() => OnClick?.Invoke(_bearConfig);
    }
}
