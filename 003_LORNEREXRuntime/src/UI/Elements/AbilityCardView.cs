using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.UI.Tooltips;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.Elements
{
    /// <summary>
    /// Lobby card of a bear's ability or tool: icon, name, short description, the level reached and
    /// a tooltip with the ability's parameters that is kept inside the window's main rect.
    /// </summary>
    public sealed class AbilityCardView : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private TMP_Text _name;
        [SerializeField] private TMP_Text _description;
        [SerializeField] private TMP_Text _level;
        [SerializeField] private GameObject _activeMark;
        [SerializeField] private GameObject _passiveMark;
        [SerializeField] private TooltipAbility _tooltip;

        private RectTransform _mainRect;

        private void Awake()
        {
            _tooltip.OnOpened += KeepTooltipInsideMainRect;
        }

        private void OnDestroy()
        {
            _tooltip.OnOpened -= KeepTooltipInsideMainRect;
        }

        /// <summary>
        /// Null parameters (tools) keep the tooltip's rows as they are. isActive tells an active
        /// ability (or tool) from a passive one; maxLevel is the level the ability has reached.
        /// </summary>
        public void Init(Sprite icon, string name, string description, List<AbilityParameter> parameters,
            RectTransform mainRect, bool isActive, int maxLevel)
        {
            _mainRect = mainRect;

            _icon.sprite = icon;
            _name.text = name;
            _description.text = description;
            _level.text = maxLevel.ToString();
            _activeMark.SetActive(isActive);
            _passiveMark.SetActive(!isActive);
            _tooltip.Init(name, description, parameters);

            gameObject.SetActive(true);
        }

        public void Hide() => gameObject.SetActive(false);

        /// <summary>
        /// Shifts the opened tooltip back by however far it sticks out of the main rect.
        /// </summary>
        private void KeepTooltipInsideMainRect()
        {
            if (_mainRect == null || _tooltip.transform is not RectTransform tooltipRect)
                return;

            Vector3[] bounds = new Vector3[4];
            Vector3[] corners = new Vector3[4];
            _mainRect.GetWorldCorners(bounds);
            tooltipRect.GetWorldCorners(corners);

            Vector3 shift = Vector3.zero;
            shift.x = Overflow(corners[0].x, corners[2].x, bounds[0].x, bounds[2].x);
            shift.y = Overflow(corners[0].y, corners[2].y, bounds[0].y, bounds[2].y);
            tooltipRect.position += shift;
        }

        private static float Overflow(float min, float max, float boundsMin, float boundsMax)
        {
            if (min < boundsMin) return boundsMin - min;
            if (max > boundsMax) return boundsMax - max;
            return 0f;
        }
    }
}
