/*
 * Shows a short message from the current bear when an ability is used. Open builds localisation
 * keys from the bear's ID and gender and plays the voice line. Only if a translated message exists
 * does it fill in the portrait and text, then fade the canvas group in, hold it, fade it out and
 * hide itself. Hide stops any running fade. Subscribe hooks Hide to the battle's Changed event.
 */
using System.Collections;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Music.Elements;
using LORNEREX.Runtime.UI.Panels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.HUD
{
    public sealed class AbilityUsagePanel : Panel
    {
        [Header("Settings")] 
        [SerializeField] private float _showTime = 0.3f;
        [SerializeField] private float _waitTime = 1f;
        [SerializeField] private float _hideTime = 0.125f;
        
        [SerializeField] private Image _bearImage;
        [SerializeField] private TMP_Text _message;
        [SerializeField] private CanvasGroup _group;

        private Coroutine _animation;

        [Inject] private readonly IBearController _bearController;
        [Inject] private readonly IBattle _battle;
        [Inject] private readonly VoiceService _audioService;
        
        /// <summary>
        /// Built once in Start from _waitTime and reused by every Animate run, so changing
        /// _waitTime after Start does not change the hold.
        /// </summary>
        private WaitForSeconds _wait;

        private void Start()
        {
            _wait = new WaitForSeconds(_waitTime);
        }

        public override void Subscribe()
        {
            // Any Changed event from the battle closes the panel at once, cutting a running fade
            // short.
            _battle.Changed += Hide;
        }

        public override void Unsubscribe()
        {
            _battle.Changed -= Hide;
        }

        public override void Open()
        {
            BearID id = _bearController.CurrentBearId;
            BearGender gender = _bearController.CurrentBear.Gender;

            string key = $"AbilityUsagePanel.Message.{id}";
            string audioKey = $"AbilityUsagePanel.Message.{id}.{gender}.Audio";
            
            string translate = Translator.Get(key);
            
            // The voice line is requested before the translation check, so it plays even when no
            // text panel follows.
            _audioService.Play(Translator.GetAudio(audioKey), true);

            // An empty result or the key echoed back counts as no message for this bear, and the
            // panel stays closed.
            if (string.IsNullOrEmpty(translate) || translate == key)
            {
                return;
            }
            
            _bearImage.sprite = IconsProvider.GetBear(id, gender);
            _message.text = Translator.Get(key);

            // Starting transparent keeps the panel from appearing at full opacity before the first
            // fade frame.
            _group.alpha = 0f;

            base.Open();
            
            // Stopping first lets a repeated Open restart the fade from zero instead of running
            // two animations at once.
            this.SafeStopCoroutine(_animation);
            _animation = StartCoroutine(Animate());
        }

        public override void Hide()
        {
            this.SafeStopCoroutine(_animation);
            
            base.Hide();
        }

        private IEnumerator Animate()
        {
            float duration = 0f;

            // Example: with _showTime 0.3 and frames of 0.1 s, alpha goes 0.33, 0.67, 1. The
            // assignment after the loop pins it to exactly 1.
            while (duration < _showTime)
            {
                duration += Time.deltaTime;
                
                _group.alpha = Mathf.Lerp(0f, 1f, duration / _showTime);

                yield return null;
            }

            _group.alpha = 1f;

            yield return _wait;

            duration = 0f;

            while (duration < _hideTime)
            {
                duration += Time.deltaTime;
                
                _group.alpha = Mathf.Lerp(1f, 0f, duration / _hideTime);

                yield return null;
            }

            _group.alpha = 0f;
            
            Hide();
        }
    }
}
