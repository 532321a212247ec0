/*
 * Persistent loading overlay. Show makes it fully opaque at once and keeps the icon animating,
 * while Hide fades it out over successive waits and then disables the canvas.
 */
using System.Collections;
using UnityEngine;

namespace LORNEREX.Runtime.UI.Screens
{
    public class LoadingScreen : MonoBehaviour, ILoadingScreen
    {
        [Header("Links")]
        [SerializeField] private Canvas _canvas;

        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private Animator _iconAnimator;

        private readonly WaitForSeconds _waitDelay = new WaitForSeconds(0.00001f);
        [SerializeField] private float _fadeOutSpeed = 0.05f;

        private void Awake() 
            => DontDestroyOnLoad(this);

        public void Show()
        {
            // Stops a fade still running from an earlier Hide, so that fade cannot hide the screen
            // that was just shown.
            StopAllCoroutines();
            _canvas.enabled = true;
            _canvasGroup.alpha = 1f;
            _iconAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        }

        public void Hide() 
            => StartCoroutine(FadeOut());

        private IEnumerator FadeOut()
        {
            // With the default step of 0.05 and a starting alpha of 1, the fade takes about twenty
            // waits.
            while (_canvasGroup.alpha > 0)
            {
                _canvasGroup.alpha -= _fadeOutSpeed;
                yield return _waitDelay;
            }
            
            _iconAnimator.cullingMode = AnimatorCullingMode.CullCompletely;
            _canvas.enabled = false;
        }
    }
}
