/*
 * Combines a slider with plus and minus buttons that move it by _buttonChangeStep. Every slider
 * change is raised again as OnValueChanged, so dragging, the buttons and SetValue all reach
 * subscribers through one event. Listeners are added in Awake and removed in OnDestroy.
 */
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.Windows.MainMenu
{
    public class SliderWithButton : MonoBehaviour
    {
        [SerializeField] private Slider _slider;
        [SerializeField] private Button _plusButton;
        [SerializeField] private Button _minusButton;
        [SerializeField] private float _buttonChangeStep;
        private ISoundService _soundService;

        public event Action<float> OnValueChanged;

        [Inject]
        public void Construct(ISoundService soundService)
        {
            _soundService = soundService;
        }

        private void Awake()
        {
            _slider.onValueChanged.AddListener(OnValueChange);
            _plusButton.onClick.AddListener(IncrementValue);
            _minusButton.onClick.AddListener(DecrementValue);
        }

        private void OnDestroy()
        {
            _slider.onValueChanged.RemoveListener(OnValueChange);
            _plusButton.onClick.RemoveListener(IncrementValue);
            _minusButton.onClick.RemoveListener(DecrementValue);
        }

        public void SetValue(float sliderValue)
        {
            // Unity's Slider clamps the value to its range and raises onValueChanged only when the
            // value actually changes.
            _slider.value = sliderValue;
        }

        private void IncrementValue()
        {
            _soundService.PlayShotSound(SoundsID.UIButtonClick);
            
            // The click plays even at the limit. Below the limit the step may overshoot, and the
            // slider clamps the result, so 0.95 plus 0.1 with a max of 1 gives 1.
            if (_slider.value >= _slider.maxValue)
                return;

            _slider.value += _buttonChangeStep;
        }

        private void DecrementValue()
        {
            _soundService.PlayShotSound(SoundsID.UIButtonClick);
            
            if (_slider.value <= _slider.minValue)
                return;

            _slider.value -= _buttonChangeStep;
        }

        private void OnValueChange(float value)
        {
            OnValueChanged?.Invoke(value);
        }
    }
}
