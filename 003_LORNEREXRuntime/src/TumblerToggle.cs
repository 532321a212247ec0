/*
 * A Toggle that mirrors its on/off state into a child Slider, at 1 when on and 0 when off, to
 * drive a switch-style visual.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace LORNEREX.Runtime
{
    public class TumblerToggle : Toggle
    {
        [SerializeField] private Slider _sliderVisuals;
        
        protected override void Awake() {
            base.Awake();
            if (_sliderVisuals == null)
            {
                _sliderVisuals = GetComponentInChildren<Slider>();
            }
            
            onValueChanged.AddListener(AdjustSliderVisuals);
            AdjustSliderVisuals(isOn);
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            base.SetIsOnWithoutNotify(value);
            // The without-notify setter skips onValueChanged, so the slider has to be updated by
            // hand here.
            AdjustSliderVisuals(isOn);
        }

        private void AdjustSliderVisuals(bool state) 
            => _sliderVisuals.value = isOn ? 1f : 0f;
    }
}
