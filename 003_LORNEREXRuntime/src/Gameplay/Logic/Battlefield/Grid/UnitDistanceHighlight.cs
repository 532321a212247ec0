/*
 * Shows a selected player unit's detection and attack ranges as two square highlights centred
 * under the unit, growing and fading in, then shrinking and fading out. At most one animation
 * coroutine is held in _fadeCoroutine; requests arriving while it runs are stored in _nextUnit
 * with _hasNextUnit set, and each animation checks them when it ends. Switching units hides the
 * current highlight before showing the next one, with AnimateHide calling ShowHighlight again.
 */
using System.Collections;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.Gameplay.Logic.Battlefield.Grid
{
    public class UnitDistanceHighlight:MonoBehaviour
    {
        [SerializeField] private float _showTime = 0.25f;
        [SerializeField] private float _hideTime = 0.125f;
        [SerializeField] private GameObject _highlightGameObject;
        [SerializeField] private RectTransform _visibilityHighlight;
        [SerializeField] private RectTransform _actionHighlight;
        [SerializeField] private Image _visibilityImage;
        [SerializeField] private Image _actionImage;
        [SerializeField] private TMP_Text _visibilityText;
        [SerializeField] private TMP_Text _actionText;
        
        /// <summary>
        /// Real-time pause between animation steps, so the effect ignores timeScale; the size and
        /// alpha steps are counted in fixedDeltaTime units, not in this wait.
        /// </summary>
        private const float fadeStep = 0.005f;
        private readonly WaitForSecondsRealtime _fadeWait = new WaitForSecondsRealtime(fadeStep);
        /// <summary>
        /// Null while no animation runs; the public methods use this to decide between acting now
        /// and queueing.
        /// </summary>
        private Coroutine _fadeCoroutine;
        private PlayerUnit _currentUnit;
        private PlayerUnit _nextUnit;
        /// <summary>
        /// Marks that a request came in during the running animation, including a hide request
        /// where _nextUnit is null.
        /// </summary>
        private bool _hasNextUnit;

        /// <summary>
        /// The same unit just has the highlight moved under it. When idle, an empty highlight shows
        /// the unit, while a different unit or null starts a hide that ends by showing _nextUnit.
        /// While animating, the request is only queued.
        /// </summary>
        public void ShowHighlight(PlayerUnit playerUnit)
        {
            if (playerUnit == _currentUnit && playerUnit != null)
            {
                Vector3 position = playerUnit.transform.position;
                _highlightGameObject.transform.position = new Vector3(position.x,
                    _highlightGameObject.transform.position.y, position.z);
            }
            if (_fadeCoroutine == null)
            {
                if (_currentUnit == null && playerUnit != null)
                {
                    _currentUnit = playerUnit;
                    _nextUnit = null;
                    _highlightGameObject.SetActive(true);
                    Vector3 position = playerUnit.transform.position;
                    _highlightGameObject.transform.position = new Vector3(position.x,
                        _highlightGameObject.transform.position.y, position.z);
                    // Sizes are diameters: twice the detection radius and twice the attack range.
                    _fadeCoroutine = StartCoroutine(AnimateShow(2f * playerUnit.VisibleArea.DetectRadius,
                        2f * playerUnit.PlayerUnitAttack.Range));
                }
                else if (_currentUnit != playerUnit)
                {
                    _nextUnit = playerUnit;
                    _fadeCoroutine = StartCoroutine(AnimateHide(_visibilityHighlight.sizeDelta.x,
                        _actionHighlight.sizeDelta.x));
                }
            }
            else
            {
                _hasNextUnit = true;
                _nextUnit = playerUnit;
            }
        }

        /// <summary>
        /// Stops at once without animation and drops any queued unit.
        /// </summary>
        public void HideHighlightForced()
        {
            _currentUnit = null;
            _nextUnit = null;
            this.SafeStopCoroutine(_fadeCoroutine);
            _fadeCoroutine = null;
            _highlightGameObject.SetActive(false);
        }

        /// <summary>
        /// When idle and visible it fades out; during an animation it queues a hide and keeps the
        /// highlight under the current unit.
        /// </summary>
        public void HideHighlight()
        {
            if (_highlightGameObject.activeSelf && _fadeCoroutine == null)
            {
                _nextUnit = null;
                _fadeCoroutine = StartCoroutine(AnimateHide(_visibilityHighlight.sizeDelta.x,
                    _actionHighlight.sizeDelta.x));
            }
            else if (_fadeCoroutine != null && _currentUnit != null)
            {
                _hasNextUnit = true;
                _nextUnit = null;
                Vector3 position = _currentUnit.transform.position;
                _highlightGameObject.transform.position = new Vector3(position.x,
                    _highlightGameObject.transform.position.y, position.z);
            }
        }

        /// <summary>
        /// Grows both squares from zero and alpha toward 1. With fixedDeltaTime 0.02 and _showTime
        /// 0.25 the loop makes 13 passes, each adding 0.08 of the maximum; the pass count, not wall
        /// time, sets the length.
        /// </summary>
        private IEnumerator AnimateShow(float visibilitySizeMax, float actionSizeMax)
        {
            _nextUnit = null;
            _hasNextUnit = false;
            float visibilityStep = visibilitySizeMax * Time.fixedDeltaTime / _showTime;
            float actionStep = actionSizeMax * Time.fixedDeltaTime / _showTime;
            float visibilitySize = 0;
            float actionSize = 0;
            float alpha = 0;
            float alphaStep = Time.fixedDeltaTime / _showTime;
            for (float currentTime = 0; currentTime < _showTime; currentTime += Time.fixedDeltaTime)
            {
                UpdateSize(visibilitySize, actionSize, alpha);
                visibilitySize += visibilityStep;
                actionSize += actionStep;
                alpha += alphaStep;
                yield return _fadeWait;
            }
            // A queued request for another unit, or a queued hide, chains straight into hiding
            // from full size.
            _fadeCoroutine = _hasNextUnit && _nextUnit != _currentUnit
                ? StartCoroutine(AnimateHide(visibilitySizeMax, actionSizeMax, _nextUnit))
                : null;
        }

        /// <summary>
        /// Shrinks from the given sizes and fades from the current text alpha; nextUnit is the unit
        /// AnimateShow wants shown after the hide.
        /// </summary>
        private IEnumerator AnimateHide(float visibilitySizeMax, float actionSizeMax,
            PlayerUnit nextUnit = null)
        {
            _hasNextUnit = false;
            float visibilityStep = -1f * visibilitySizeMax * Time.fixedDeltaTime / _hideTime;
            float actionStep = -1f * actionSizeMax * Time.fixedDeltaTime / _hideTime;
            float visibilitySize = visibilitySizeMax;
            float actionSize = actionSizeMax;
            float alpha = _visibilityText.alpha;
            float alphaStep = -alpha * Time.fixedDeltaTime / _showTime;
            for (float currentTime = 0; currentTime < _hideTime; currentTime += Time.fixedDeltaTime)
            {
                UpdateSize(visibilitySize, actionSize, alpha);
                visibilitySize += visibilityStep;
                actionSize += actionStep;
                alpha += alphaStep;
                yield return _fadeWait;
            }
            // Clearing _currentUnit and _fadeCoroutine first lets ShowHighlight take its idle,
            // nothing-shown path for the next unit.
            _currentUnit = null;
            _highlightGameObject.SetActive(false);
            _fadeCoroutine = null;
            // A request queued during the hide wins over the unit handed in by AnimateShow.
            if (!_hasNextUnit && nextUnit != null)
            {
                _nextUnit = nextUnit;
            }
            if (_nextUnit != null)
            {
                ShowHighlight(_nextUnit);
            }
        }

        /// <summary>
        /// Keeps each highlight square by setting both axes to one size; images and texts share one
        /// white colour with the given alpha.
        /// </summary>
        private void UpdateSize(float visibilitySize, float actionSize, float alpha)
        {
            Color color = new Color(1, 1, 1, alpha);
            _visibilityHighlight.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, visibilitySize);
            _visibilityHighlight.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, visibilitySize);
            _visibilityImage.color = color;
            _visibilityText.alpha = alpha;
            _actionHighlight.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, actionSize);
            _actionHighlight.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, actionSize);
            _actionImage.color = color;
            _actionText.alpha = alpha;
        }
    }
}
