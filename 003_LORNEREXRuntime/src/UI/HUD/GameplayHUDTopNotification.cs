/*
 * Animates a one-line banner at the top of the HUD through a timed state machine that runs in
 * Update. SetActive sets the text and moves the state to Begin. From there the banner fades in its
 * background, shrinks the background from its start scale to 1, then fades and shrinks the text
 * in. It stays on screen for a while, then slides up while fading out and ends Inactive. Each
 * step's deadline is kept in _nextStateTime on Time.unscaledTime, so Time.timeScale has no effect
 * on it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.HUD
{
    public class GameplayHUDTopNotification : MonoBehaviour
    {
        [SerializeField] private float _backgroundFadeInTime = 0.2f;
        [SerializeField] private float _backgroundScaleInTime = 0.2f;
        [SerializeField] private float _textScaleInTime = 0.15f;
        [SerializeField] private float _showingTime = 3f;
        [SerializeField] private float _slideUpTime = 0.5f;

        /// <summary>
        /// Hidden and shown vertical positions of the background. With the defaults, the banner
        /// appears at -400 and slides to -1000 when it leaves.
        /// </summary>
        [SerializeField] private float _topYPos = -1000f;
        [SerializeField] private float _bottomYPos = -400f;

        [SerializeField] private float _startBackgroundScale = 3f;
        [SerializeField] private float _startTextScale = 3f;


        [SerializeField] private RectTransform _backgroundRectTransform;
        [SerializeField] private RectTransform _textRectTransform;

        [SerializeField] private Image _background;
        [SerializeField] private TMPro.TMP_Text _text;

        
        private TopNotificationState _state;
        /// <summary>
        /// Unscaled-time deadline for the current state. Each transition adds the next duration to
        /// it, not to the current time.
        /// </summary>
        private float _nextStateTime = 0f;


        /// <summary>
        /// Strictly greater, so a state moves on only after its deadline has passed.
        /// </summary>
        private bool IsChangeStateTime => Time.unscaledTime > _nextStateTime;


        private void Start()
        {
            SetInactive();
        }

        /// <summary>
        /// Calling this during an animation restarts it from Begin with the new text.
        /// </summary>
        public void SetActive(string text)
        {
            _text.text = text;
            _state = TopNotificationState.Begin;
        }

        /// <summary>
        /// Hides the banner at once without touching _state, so a running animation carries on from
        /// its current step.
        /// </summary>
        public void SetInactive()
        {
            _backgroundRectTransform.localPosition = new Vector3(_backgroundRectTransform.localPosition.x, _topYPos);
            _background.color = new Color(1f, 1f, 1f, 0f);
            _text.alpha = 0f;
        }


        private void Update()
        {
            switch (_state)
            {
                case TopNotificationState.Begin:
                    // Resets everything to the start pose and sets the first deadline, then moves
                    // to the fade-in on the next frame.
                    _nextStateTime = Time.unscaledTime + _backgroundFadeInTime;

                    _background.color = new Color(1f, 1f, 1f, 0f);
                    _text.alpha = 0f;
                    _backgroundRectTransform.localPosition = new Vector3(_backgroundRectTransform.localPosition.x, _bottomYPos);
                    _backgroundRectTransform.localScale = new Vector3(_startBackgroundScale, _startBackgroundScale);
                    _textRectTransform.localScale = new Vector3(_startTextScale, _startTextScale, 1f);
                    
                    _state = TopNotificationState.BackgroundFadeIn;
                    break;

                case TopNotificationState.BackgroundFadeIn:
                    // The interpolation factor is remaining time over duration, running from 1 to
                    // 0, and Mathf.Lerp clamps it. With a 0.2 fade and 0.05 elapsed, the factor is
                    // 0.75 and alpha is 0.25.
                    _background.color = new Color(1f, 1f, 1f, Mathf.Lerp(1f, 0f, (_nextStateTime - Time.unscaledTime) / _backgroundFadeInTime));

                    if (IsChangeStateTime)
                    {
                        // Snaps to full opacity, because the last frame's interpolation may stop
                        // short of 1.
                        _background.color = new Color(1f, 1f, 1f, 1f);
                        
                        _state = TopNotificationState.BackgroundScaleIn;
                        // Extends the previous deadline rather than the current time, so a late
                        // frame does not lengthen the total animation.
                        _nextStateTime += _backgroundScaleInTime;
                    }
                    
                    break;

                case TopNotificationState.BackgroundScaleIn:
                    // Scale runs from _startBackgroundScale down to 1. With the default 3, halfway
                    // through gives 2.
                    var scale = Mathf.Lerp(1f, _startBackgroundScale, (_nextStateTime - Time.unscaledTime) / _backgroundScaleInTime);
                    _backgroundRectTransform.localScale = new Vector3(scale, scale, 1f);

                    if (IsChangeStateTime)
                    {
                        _backgroundRectTransform.localScale = new Vector3(1f, 1f, 1f);

                        _state = TopNotificationState.TextAppear;
                        _nextStateTime += _textScaleInTime;
                    }
                    
                    break;

                case TopNotificationState.TextAppear:
                    // Text alpha rises from 0 to 1 while its scale falls from _startTextScale to
                    // 1, both over _textScaleInTime.
                    _text.alpha = Mathf.Lerp(1f, 0f, (_nextStateTime - Time.unscaledTime) / _textScaleInTime);
                    var textScale = Mathf.Lerp(1f, _startTextScale, (_nextStateTime - Time.unscaledTime) / _textScaleInTime);
                    _textRectTransform.localScale = new Vector3(textScale, textScale, 1f);

                    if (IsChangeStateTime)
                    {
                        _text.alpha = 1f;
                        _textRectTransform.localScale = new Vector3(1f, 1f, 1f);

                        _state = TopNotificationState.Showing;
                        _nextStateTime += _showingTime;
                    }

                    break;

                case TopNotificationState.Showing:
                    // Holds the finished banner still for _showingTime seconds before leaving.
                    if (IsChangeStateTime)
                    {
                        _state = TopNotificationState.SlideUp;
                        _nextStateTime += _slideUpTime;
                    }

                    break;

                case TopNotificationState.SlideUp:
                    // Moves from _bottomYPos up to _topYPos. With the defaults, halfway (factor
                    // 0.5) places it at -700.
                    _backgroundRectTransform.localPosition = new Vector3(_backgroundRectTransform.localPosition.x,
                        Mathf.Lerp(_topYPos, _bottomYPos, (_nextStateTime - Time.unscaledTime) / _slideUpTime));

                    // The factor falls from 1 to 0, so background and text fade out together as
                    // the banner rises.
                    var deltaAlpha = Mathf.Lerp(0f, 1f, (_nextStateTime - Time.unscaledTime) / _slideUpTime);
                    _background.color = new Color(1f, 1f, 1f, deltaAlpha);
                    _text.alpha = deltaAlpha;

                    if (IsChangeStateTime)
                    {
                        // Snaps to the hidden pose, matching SetInactive, and clears the deadline.
                        _backgroundRectTransform.localPosition = new Vector3(_backgroundRectTransform.localPosition.x, _topYPos);
                        _background.color = new Color(1f, 1f, 1f, 0f);
                        _text.alpha = 0f;

                        _state = TopNotificationState.Inactive;
                        _nextStateTime = 0f;
                    }

                    break;
                
                // Any unrecognised state is treated like Inactive and does nothing.
                default:
                case TopNotificationState.Inactive:
                    break;
            }
        }
    }
}
