/*
 * Health bar that appears when the character takes damage or its HP changes, but only while HP is
 * below the maximum. It hides _showDuration seconds after the last change. Update also sets a
 * fixed world rotation every frame, so the bar keeps one orientation whatever its parent does.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.Characters
{
    public class CharacterHealthBar : MonoBehaviour
    {
        [SerializeField] private GameObject _healthBarGameObject;
        [SerializeField] private Image _progressMask;
        [SerializeField] private CharacterHealth _health;

        [SerializeField] private float _showDuration;
        /// <summary>
        /// Starts at zero, so Update keeps the bar hidden until the first health event.
        /// </summary>
        private float _disappearTime;

        private void Start()
        {
            _healthBarGameObject.SetActive(false);
            _health.OnDamageTaken += OnUpdateHealth;
            _health.OnCurrentHPChanged += OnUpdateHealth;
        }

        private void Update()
        {
            if (Time.time > _disappearTime)
            {
                _healthBarGameObject.SetActive(false);
            }
            
            // LookRotation toward Vector3.forward gives the identity world rotation, which cancels
            // any rotation from the parent.
            transform.rotation = Quaternion.LookRotation(Vector3.forward);
        }

        private void OnUpdateHealth()
        {
            _healthBarGameObject.SetActive(_health.MaxHP > _health.Current);
            // Image clamps fillAmount to the range 0 to 1.
            _progressMask.fillAmount = _health.HpPercent;

            _disappearTime = Time.time + _showDuration;
        }
    }
}
