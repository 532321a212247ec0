/*
 * Base panel that shows a narrator icon, a name and a message, typing the message out one
 * character at a time. It pauses longer after sentence punctuation. Open inserts line breaks,
 * places the message block depending on whether there is an icon, starts voice audio and starts
 * the typing coroutine. The first press of the action button during typing shows the full text,
 * and a press after that hides the panel. Hide stops the audio and invokes OnFinished, which
 * TutorialController waits on before moving to the next sub-step. Subclasses override
 * OnShowAnimationFinished to reveal extra controls.
 */
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.UI.Panels;
using LORNEREX.Runtime.Music.Elements;
using Zenject;

namespace LORNEREX.Runtime.TutorialSystem
{
    public class TutorialPanel : Panel<TutorialPanelOpenData>
    {
        [Header("Settings")] 
        [SerializeField] private float _messageBlockXCoordinateWhenNoIcon = 50;
        
        [SerializeField] private RectTransform _messageBlock;
        
        [SerializeField] private TMP_Text _narratorName;
        [SerializeField] private Image _narratorImage;
        [SerializeField] private TMP_Text _messageText;
        [SerializeField] private Button _actionButton;

        /// <summary>
        /// Accumulated estimated word width above this value forces a line break. It is measured in
        /// the same units as TMP preferred width.
        /// </summary>
        [SerializeField] private int _preferredLineWidth;

        [Inject] protected TutorialSettings Settings;
        [Inject] protected VoiceService AudioService;

        /// <summary>
        /// Created once in Start and reused for every character. They use realtime, so the typing
        /// speed ignores Time.timeScale.
        /// </summary>
        private WaitForSecondsRealtime _commonCharacterWait;
        private WaitForSecondsRealtime _punctuationWait;
        private WaitForSecondsRealtime _questionWait;
        private Coroutine _animationCoroutine;

        private float _defaultMessageBlockXCoordinate;

        public override void Open()
        {
            // The message in OpenData itself is rewritten, so both the typing and the final full
            // text include the inserted breaks.
            OpenData.Message = AddLineBreakIfNeeded(OpenData.Message);
            
            _narratorImage.sprite = OpenData.NarratorIcon;

            var hasImage = OpenData.NarratorIcon != null;
            _narratorImage.gameObject.SetActive(hasImage);

            _messageBlock.anchoredPosition = new Vector2(hasImage ? _defaultMessageBlockXCoordinate : _messageBlockXCoordinateWhenNoIcon, _messageBlock.anchoredPosition.y);
            
            
            _narratorName.text = OpenData.NarratorName;
            _messageText.text = string.Empty;

            if (OpenData.Audio)
            {
                AudioService.Play(OpenData.Audio, true);
            }
            
            base.Open();

            // Reopening while a previous animation still runs stops it, so two coroutines never
            // append to the same text.
            this.SafeStopCoroutine(_animationCoroutine);
            _animationCoroutine = StartCoroutine(Animate());
        }

        public override void Hide()
        {
            AudioService.Stop();
            base.Hide();
            // The null-conditional guards a Hide that happens before any OpenData was supplied.
            OpenData?.OnFinished?.Invoke();
        }

        private void Start()
        {
            var animationSettings = Settings.AnimationSettings;
            
            _commonCharacterWait = new WaitForSecondsRealtime(animationSettings.CharacterWaitTime);
            _punctuationWait = new WaitForSecondsRealtime(animationSettings.PunctuationWaitTime);
            _questionWait = new WaitForSecondsRealtime(animationSettings.QuestionWaitTime);
            
            _defaultMessageBlockXCoordinate = _messageBlock.anchoredPosition.x;
        }

        public override void Subscribe()
        {
            _actionButton.onClick.AddListener(OnActionClick);
        }

        public override void Unsubscribe()
        {
            _actionButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Each character is appended and then followed by its pause. For example, "Hi." waits two
        /// character times and then one punctuation time.
        /// </summary>
        private IEnumerator Animate()
        {
            foreach (var character in OpenData.Message)
            {
                _messageText.text += character;

                switch (character)
                {
                    case '.':
                    case '!':
                        yield return _punctuationWait;
                        break;
                    case '?':
                        yield return _questionWait;
                        break;
                    default:
                        yield return _commonCharacterWait;
                        break;
                }
            }
            
            OnShowAnimationFinished();
        }

        protected virtual void OnShowAnimationFinished()
        {
            // Reassigning the whole message makes a skip in the middle of typing show the full
            // text at once.
            _messageText.text = OpenData.Message;
            _actionButton.interactable = true;
            _animationCoroutine = null;
            
            // Forces the text's layout to update now, so its size matches the full message in this
            // frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)_messageText.transform);
        }

        /// <summary>
        /// A running animation means the press is a skip, and a finished one means the press closes
        /// the panel.
        /// </summary>
        protected void OnActionClick()
        {
            if (_animationCoroutine != null)
            {
                StopCoroutine(_animationCoroutine);
                OnShowAnimationFinished();
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// Estimates line width from the average character width rather than measuring each word.
        /// At each word start, meaning index 0 or any character after a non-letter and non-digit,
        /// it adds the characters since the last start times that average. A break goes in before
        /// the word once the total exceeds _preferredLineWidth. For example, with an average of 10
        /// and a limit of 100, "aaaa bbbb cccc" adds 60 at index 5, then 60 more at index 10, which
        /// makes 120, so "\n" goes before "cccc". An empty message skips the loop and comes back
        /// empty.
        /// </summary>
        private string AddLineBreakIfNeeded(string message)
        {
            var averageCharacterWidth = _messageText.GetPreferredValues(message).x / message.Length;

            var lastBreakPoint = 0;
            var currentWordWidth = 0f;

            var resultMessageBuilder = new StringBuilder();
            for (var index = 0; index < message.Length; index++)
            {
                if (index == 0 || (index > 0 && !char.IsLetterOrDigit(message[index - 1])))
                {
                    currentWordWidth += (index - lastBreakPoint) * averageCharacterWidth;

                    if (currentWordWidth > _preferredLineWidth)
                    {
                        resultMessageBuilder.Append('\n');
                        currentWordWidth = 0;
                    }

                    lastBreakPoint = index - 1;
                }

                resultMessageBuilder.Append(message[index]);
            }

            return resultMessageBuilder.ToString();
        }
    }
}
