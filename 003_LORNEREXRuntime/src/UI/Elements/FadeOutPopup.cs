using System.Collections;
using UnityEngine;

namespace LORNEREX.Runtime.UI.Elements
{
    /// <summary>
    /// A short notice that appears at full opacity, stays for a while and fades out by itself.
    /// Showing it again restarts the fade.
    /// </summary>
    public sealed class FadeOutPopup : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _group;
        [SerializeField] private float _showTime = 1f;
        [SerializeField] private float _fadeTime = 0.5f;

        private Coroutine _fade;

        private void Awake()
        {
            _group.alpha = 0f;
            _group.blocksRaycasts = false;
        }

        public void Show()
        {
            gameObject.SetActive(true);

            if (_fade != null)
            {
                StopCoroutine(_fade);
            }

            _fade = StartCoroutine(ShowAndFade());
        }

        /// <summary>
        /// Realtime waits keep the fade running while the game is paused.
        /// </summary>
        private IEnumerator ShowAndFade()
        {
            _group.alpha = 1f;

            yield return new WaitForSecondsRealtime(_showTime);

            float elapsed = 0f;
            while (elapsed < _fadeTime)
            {
                elapsed += Time.unscaledDeltaTime;
                _group.alpha = 1f - Mathf.Clamp01(elapsed / _fadeTime);
                yield return null;
            }

            _group.alpha = 0f;
            _fade = null;
        }
    }
}
