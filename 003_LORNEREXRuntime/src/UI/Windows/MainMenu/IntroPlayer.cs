/*
 * Builds a full-screen overlay that plays a localized intro video above every other canvas. Before
 * the video it can show a three-language picker. The window closes itself when the video ends, on
 * a playback error, on a click anywhere, or on Escape. Show creates a GameObject that survives
 * scene loads, keeps it in a static slot so only one window exists at a time, and calls Build.
 * Build mutes the mixer's music parameter and then opens either the language panel or Play. Close
 * and OnDestroy both restore the music and clear the static slot, and Close also fires the
 * caller's onClosed callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LORNEREX.Runtime.TranslatorService;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Video;

namespace LORNEREX.Runtime.UI.Windows.MainMenu
{
    using Debug = UnityEngine.Debug;

    /// <summary>
    /// Заставка перед главным меню. Окно показывает ролик на весь экран:
    /// <list type="bullet">
    /// <item><description>По запросу окно сначала предлагает выбрать один из трёх
    /// языков, и ролик проигрывается на выбранном.</description></item>
    /// <item><description>Музыка главного меню убирается на время ролика — звуковая
    /// дорожка самого видео остаётся. Ролик отмечается как просмотренный при показе.</description></item>
    /// </list>
    /// </summary>
    public sealed class IntroPlayer : MonoBehaviour
    {
        /// <summary>Ключ <see cref="PlayerPrefs"/>: был ли ролик уже показан.</summary>
        public const string SeenPrefsKey = "Intro.Seen";

        /// <summary>Ключ i2 кнопки главного меню, открывающей ролик.</summary>
        public const string ButtonTerm = "Intro.Button";
        private const string SkipTerm = "Intro.Skip";
        private const string SkipHintTerm = "Intro.SkipHint";
        /// <summary>
        /// {0} is replaced by an entry of LanguageCodes, so with Russian active the clip path is
        /// "Video/Intro/intro_ru".
        /// </summary>
        private const string ClipPathFormat = "Video/Intro/intro_{0}";
        private const string MixerPath = "Sounds/AudioMixer";
        private const string MusicVolumeName = "MusicVolume";
        /// <summary>
        /// Decibel value written to the mixer's exposed music parameter; -80 dB is the floor of a
        /// Unity mixer volume, which silences that group.
        /// </summary>
        private const float MutedVolume = -80f;
        /// <summary>
        /// A screen-space overlay with a higher sorting order draws over overlays with lower ones,
        /// so the intro covers other game windows.
        /// </summary>
        private const int SortingOrder = 30000;
        private const float SkipHintShowSeconds = 5f;
        private const float SkipHintFadeSeconds = 0.8f;

        /// <summary>
        /// Each array is read by LanguageIndex in the order Russian, English, Chinese (0, 1, 2). A
        /// term that has no entry here is returned unchanged by Text.
        /// </summary>
        private static readonly Dictionary<string, string[]> Fallback = new Dictionary<string, string[]>
        {
            {ButtonTerm, new[] {"Заставка", "Intro", "片头"}},
            {SkipTerm, new[] {"Пропустить", "Skip", "跳过"}},
            {SkipHintTerm, new[] {"Нажмите, чтобы пропустить...", "Tap to skip...", "点击跳过..."}}
        };

        /// <summary>
        /// LanguageCodes and LanguageTitles are parallel arrays. Their order must match the indices
        /// returned by LanguageIndex, or the picker and the clip path would disagree.
        /// </summary>
        private static readonly string[] LanguageCodes = {"ru", "en", "zh"};
        private static readonly string[] LanguageTitles = {"Русский", "English", "中文"};
        /// <summary>
        /// The one open window. Show returns it instead of building a second, and Close and
        /// OnDestroy reset it to null.
        /// </summary>
        private static IntroPlayer _current;

        private ITranslator _translator;
        private TMP_FontAsset _font;
        private Action _onClosed;
        private VideoPlayer _video;
        private RenderTexture _texture;
        private AudioMixer _mixer;
        /// <summary>
        /// Original music level in dB, read before muting. It is only meaningful while _musicMuted
        /// is true.
        /// </summary>
        private float _musicVolume;
        /// <summary>
        /// Set only when muting succeeded, so RestoreMusic writes the saved level back once and
        /// never when nothing was muted.
        /// </summary>
        private bool _musicMuted;
        private GameObject _languagePanel;
        private CanvasGroup _skipHint;

        /// <summary>Показывался ли ролик уже раньше.</summary>
        public static bool IsSeen => PlayerPrefs.GetInt(SeenPrefsKey, 0) != 0;

        /// <summary>
        /// Показывать ли ролик без явного запроса: не в тестовых и не в пакетных
        /// запусках. Ручной просмотр (кнопка главного меню) от этой проверки не зависит.
        /// </summary>
        public static bool AutoShowAllowed
        {
            get
            {
                if (Application.isBatchMode) return false;

                // Arguments are compared as whole strings, so "-nointro=1" would not disable the
                // auto-show.
                foreach (var arg in Environment.GetCommandLineArgs())
                {
                    if (arg == "-runTests" || arg == "-simpace" || arg == "-nointro") return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Перевод термина; если перевода нет — запасной текст на активном из
        /// трёх языков.
        /// </summary>
        public static string Text(ITranslator translator, string term)
        {
            var translated = translator.Get(term, null);
            // An empty result, or the term echoed back, counts as a missing translation.
            if (!string.IsNullOrEmpty(translated) && translated != term) return translated;

            if (!Fallback.TryGetValue(term, out var texts)) return term;

            // Example: SkipTerm with Chinese active gives LanguageIndex 2, so "跳过" is returned.
            return texts[LanguageIndex(translator)];
        }

        /// <summary>
        /// Создаёт окно заставки поверх всех окон игры и сразу запускает ролик.
        /// При повторном вызове, пока первое окно открыто, возвращает его.
        /// </summary>
        /// <param name="askLanguage">
        /// Спрашивать ли язык из трёх показанных: <c>true</c> — сначала выбор языка,
        /// <c>false</c> — ролик сразу на текущем языке.
        /// </param>
        public static IntroPlayer Show(
            ITranslator translator,
            TMP_FontAsset font,
            bool askLanguage,
            Action onClosed = null)
        {
            // A second call while a window is open ignores its own askLanguage and onClosed
            // arguments.
            if (_current != null) return _current;

            var go = new GameObject(nameof(IntroPlayer), typeof(RectTransform));
            // Keeps the overlay alive across scene loads until Close destroys it.
            DontDestroyOnLoad(go);

            _current = go.AddComponent<IntroPlayer>();
            _current._translator = translator;
            _current._font = font;
            _current._onClosed = onClosed;
            // Build can finish the whole lifecycle at once: if Play finds no clip, Close has
            // already run inside this call.
            _current.Build(askLanguage);

            // Просмотренным считается уже сам показ: иначе прерванный запуск
            // заставил бы смотреть ролик заново при каждом старте.
            PlayerPrefs.SetInt(SeenPrefsKey, 1);
            // The key is written even when the clip was missing and the window closed straight
            // away.
            PlayerPrefs.Save();

            // After an immediate Close during Build, _current is null, so the caller gets null and
            // onClosed has already been invoked.
            return _current;
        }

        /// <summary>
        /// Иконка кнопки «Заставка» главного меню, белая. Если в ресурсах нет
        /// готовой картинки, рисуется процедурно.
        /// </summary>
        public static Sprite CreatePlayIcon()
        {
            const int size = 128;
            // Нарисованная иконка из ресурсов приоритетнее процедурной.
            var designed = Resources.Load<Texture2D>("Video/Intro/IntroButton");
            // The whole texture becomes the sprite, with a centred pivot and 100 pixels per unit,
            // the same as the drawn fallback.
            if (designed != null)
                return Sprite.Create(designed, new Rect(0f, 0f, designed.width, designed.height),
                    new Vector2(0.5f, 0.5f), 100f);

            var texture = new Texture2D(size, size, TextureFormat.RGBA32, false)
            {
                filterMode = FilterMode.Bilinear
            };

            // Прямоугольная рамка с прозрачным полем внутри и треугольник
            // «воспроизведения» — по нему кнопка читается как видео-иконка.
            var pixels = new Color32[size * size];
            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    // lens is the outer rectangle x 14–113, y 24–103. bevel is everything outside
                    // x 22–105, y 32–95. Together they form a frame 8 pixels thick.
                    var lens = x >= 14 && x < 114 && y >= 24 && y < 104;
                    var bevel = x < 22 || x >= 106 || y < 32 || y >= 96;
                    var body = Mathf.Abs(y - size / 2f);
                    // A triangle pointing right: its base is at x=50 and its apex at x=84, centred
                    // on row 64. The half-height is (84−x)·0.62, so at x=50 rows within 21.08 of
                    // the centre are filled, and at x=84 only row 64.
                    var cone = x >= 50 && x <= 84 && body <= (84f - x) * 0.62f;
                    // && binds tighter than ||, so a pixel is opaque when it lies in the frame or
                    // in the triangle. All other pixels are transparent white.
                    pixels[y * size + x] = lens && bevel || cone
                        ? new Color32(255, 255, 255, 255)
                        : new Color32(255, 255, 255, 0);
                }
            }

            texture.SetPixels32(pixels);
            texture.Apply();
            return Sprite.Create(texture, new Rect(0f, 0f, size, size),
                new Vector2(0.5f, 0.5f), 100f * 1f);
        }

        private static int LanguageIndex(ITranslator translator)
        {
            // Russian is checked first. Any language that is neither Russian nor Chinese maps to
            // English, index 1.
            if (translator.IsActiveLanguageRussian) return 0;
            return translator.IsActiveLanguageChinese ? 2 : 1;
        }

        private void Build(bool askLanguage)
        {
            var canvas = gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = SortingOrder;

            var scaler = gameObject.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // Layout units are based on 1920×1080, and 0.5 blends the width and height scale
            // factors equally.
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            scaler.matchWidthOrHeight = 0.5f;
            gameObject.AddComponent<GraphicRaycaster>();

            // Чёрная подложка просвечивает в полосах, оставшихся от 16:9.
            var background = CreateImage("Background", transform, Color.black);
            Stretch(background.rectTransform);

            // Muting happens before the language panel, so the music is also silent while the
            // player chooses a language.
            MuteMusic();

            if (askLanguage)
                BuildLanguagePanel();
            else
                Play();
        }

        private void BuildLanguagePanel()
        {
            _languagePanel = new GameObject("LanguagePanel", typeof(RectTransform));
            _languagePanel.transform.SetParent(transform, false);
            Stretch((RectTransform) _languagePanel.transform);

            var title = CreateText("Title", _languagePanel.transform,
                "Язык  ·  Language  ·  语言", 56f);
            title.rectTransform.anchoredPosition = new Vector2(0f, 240f);
            title.rectTransform.sizeDelta = new Vector2(1400f, 100f);

            // The three buttons are stacked at y = 80, −60 and −200 below the title at 240.
            for (var i = 0; i < LanguageCodes.Length; i++)
            {
                // A per-iteration copy for the lambda, so each button passes its own index rather
                // than the loop's final value.
                var index = i;
                var button = CreateButton($"IntroLanguage_{LanguageCodes[i]}", _languagePanel.transform,
                    LanguageTitles[i], new Vector2(520f, 110f), 48f);
                button.transform.GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(0f, 80f - i * 140f);
                button.onClick.AddListener(() => OnLanguageSelected(index));
            }
        }

        private void OnLanguageSelected(int index)
        {
            var guard = 0;
            // Cycles the translator until it reports the chosen language. The guard caps this at
            // three steps, so if the cycle never reaches that language, the video plays in
            // whatever language is then active.
            while (LanguageIndex(_translator) != index && guard++ < LanguageCodes.Length)
                _translator.SelectNextLanguage();

            Destroy(_languagePanel);
            _languagePanel = null;
            Play();
        }

        private void Play()
        {
            var code = LanguageCodes[LanguageIndex(_translator)];
            var clip = Resources.Load<VideoClip>(string.Format(ClipPathFormat, code));
            // A missing clip closes the window at once, which restores the music and fires
            // onClosed without ever showing a video.
            if (clip == null)
            {
                Debug.LogWarning($"[Intro] Ролик заставки не найден: {string.Format(ClipPathFormat, code)}");
                Close();
                return;
            }

            // The target for the video at 1920×1080 with no depth buffer. It is released and
            // destroyed in OnDestroy.
            _texture = new RenderTexture(1920, 1080, 0);

            var screen = new GameObject("Screen", typeof(RectTransform)).AddComponent<RawImage>();
            screen.transform.SetParent(transform, false);
            screen.texture = _texture;
            // Clicks pass through the video image to the transparent skip button above it.
            screen.raycastTarget = false;
            Stretch(screen.rectTransform);

            // Ролик 16:9 вписывается целиком, полосы зарисованы подложкой.
            var fitter = screen.gameObject.AddComponent<AspectRatioFitter>();
            fitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            fitter.aspectRatio = 16f / 9f;

            var audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            // The mixer is only present if MuteMusic loaded it. Otherwise, or when no group
            // matches "SFX", the source keeps its default output.
            if (_mixer != null)
            {
                var groups = _mixer.FindMatchingGroups("SFX");
                if (groups.Length > 0) audioSource.outputAudioMixerGroup = groups[0];
            }

            _video = gameObject.AddComponent<VideoPlayer>();
            _video.playOnAwake = false;
            _video.source = VideoSource.VideoClip;
            _video.clip = clip;
            _video.isLooping = false;
            _video.skipOnDrop = true;
            _video.renderMode = VideoRenderMode.RenderTexture;
            _video.targetTexture = _texture;
            _video.audioOutputMode = VideoAudioOutputMode.AudioSource;
            // Audio track 0 of the clip goes to the source created above, so the video's sound
            // keeps playing while the music is muted.
            _video.SetTargetAudioSource(0, audioSource);
            // Since looping is off, reaching the end point means the video has finished, and the
            // window closes.
            _video.loopPointReached += OnVideoFinished;
            _video.errorReceived += OnVideoError;
            _video.Play();

            // Клик по всему ролику закрывает его, как «Пропустить».
            var skipArea = new GameObject("IntroFullscreenSkip", typeof(RectTransform))
                .AddComponent<Image>();
            skipArea.transform.SetParent(transform, false);
            // A fully transparent Image still receives raycasts, which turns the whole screen into
            // the skip button.
            skipArea.color = new Color(0f, 0f, 0f, 0f);
            Stretch(skipArea.rectTransform);

            var skip = skipArea.gameObject.AddComponent<Button>();
            skip.targetGraphic = skipArea;
            skip.onClick.AddListener(Close);

            // Подсказка в правом нижнем углу: экран ролика целиком занят видео.
            var skipHintText = CreateText("IntroSkipHint", transform, Text(_translator, SkipHintTerm), 30f);
            var skipHintTransform = (RectTransform) skipHintText.transform;
            skipHintTransform.pivot = new Vector2(1f, 0f);
            // Anchor and pivot both sit at the bottom-right corner, so the offset places the hint
            // 40 reference units in from the right and bottom edges.
            skipHintTransform.anchorMin = skipHintTransform.anchorMax = new Vector2(1f, 0f);
            skipHintTransform.anchoredPosition = new Vector2(-40f, 40f);
            skipHintTransform.sizeDelta = new Vector2(430f, 70f);
            // The CanvasGroup lets the coroutine fade the hint as a whole.
            _skipHint = skipHintText.gameObject.AddComponent<CanvasGroup>();
            StartCoroutine(FadeSkipHint());
        }

        /// <summary>
        /// Full opacity for SkipHintShowSeconds, then a linear fade. For example, 0.4 s into the
        /// 0.8 s fade the alpha is 0.5. Unity stops the coroutine if the window is destroyed first.
        /// </summary>
        private IEnumerator FadeSkipHint()
        {
            if (_skipHint == null) yield break;

            _skipHint.alpha = 1f;
            yield return new WaitForSeconds(SkipHintShowSeconds);

            // После показа подсказка уходит в прозрачность целиком, чтобы
            // не занимать всё время ролика; сама кнопка закрытия остаётся на месте.
            var elapsed = 0f;
            while (elapsed < SkipHintFadeSeconds)
            {
                elapsed += Time.deltaTime;
                _skipHint.alpha = Mathf.Clamp01(1f - elapsed / SkipHintFadeSeconds);
                yield return null;
            }

            _skipHint.alpha = 0f;
            // The hint is switched off for input, while the full-screen skip button underneath
            // keeps working.
            _skipHint.interactable = false;
            _skipHint.blocksRaycasts = false;
        }

        private void Update()
        {
            // Escape only works once the video exists, so it does nothing while the language panel
            // is shown.
            if (_video != null && Input.GetKeyDown(KeyCode.Escape))
                Close();
        }

        private void OnVideoFinished(VideoPlayer source)
        {
            Close();
        }

        private void OnVideoError(VideoPlayer source, string message)
        {
            Debug.LogWarning($"[Intro] Ошибка воспроизведения заставки: {message}");
            Close();
        }

        private void Close()
        {
            // Makes Close idempotent, for example when a click and the end of the video arrive in
            // the same frame, and ignores instances that are no longer current.
            if (_current != this) return;

            _current = null;
            if (_video != null)
            {
                // Unsubscribed before Stop, so no further video events reach a window that is
                // already closing.
                _video.loopPointReached -= OnVideoFinished;
                _video.errorReceived -= OnVideoError;
                _video.Stop();
            }

            RestoreMusic();

            // The callback is taken and cleared before it is invoked, so it cannot fire twice.
            var onClosed = _onClosed;
            _onClosed = null;

            Destroy(gameObject);
            // Destroy is deferred to the end of the frame, so the callback runs while this object
            // still exists. Because _current is already null, the callback can open a new window
            // through Show.
            onClosed?.Invoke();
        }

        private void OnDestroy()
        {
            // Окно могло быть уничтожено без «Пропустить»: музыку возвращаем и здесь,
            // иначе меню осталось бы без неё.
            RestoreMusic();

            if (_texture != null)
            {
                _texture.Release();
                Destroy(_texture);
            }

            // Covers destruction that did not go through Close, which would otherwise leave Show
            // returning a dead instance.
            if (_current == this) _current = null;
        }

        private void MuteMusic()
        {
            _mixer = Resources.Load<AudioMixer>(MixerPath);
            // GetFloat succeeds only if the mixer exposes MusicVolume. If it doesn't, nothing is
            // muted and RestoreMusic does nothing.
            if (_mixer != null && _mixer.GetFloat(MusicVolumeName, out _musicVolume))
            {
                _mixer.SetFloat(MusicVolumeName, MutedVolume);
                _musicMuted = true;
            }
        }

        private void RestoreMusic()
        {
            if (!_musicMuted) return;

            _mixer.SetFloat(MusicVolumeName, _musicVolume);
            _musicMuted = false;
        }

        private Button CreateButton(string objectName, Transform parent, string label,
            Vector2 size, float fontSize)
        {
            var background = CreateImage(objectName, parent, new Color(0.10f, 0.09f, 0.16f, 1f));
            background.rectTransform.sizeDelta = size;

            // A gold outline offset 2 units right and 2 down, drawn around the dark button
            // background.
            var outline = background.gameObject.AddComponent<Outline>();
            outline.effectColor = new Color(1f, 0.78f, 0.25f, 0.9f);
            outline.effectDistance = new Vector2(2f, -2f);

            var button = background.gameObject.AddComponent<Button>();
            button.targetGraphic = background;
            var colors = button.colors;
            colors.highlightedColor = new Color(1f, 0.9f, 0.6f);
            colors.pressedColor = new Color(1f, 0.78f, 0.25f);
            button.colors = colors;

            // The label fills the button. Its raycasts are off, so clicks land on the background
            // Image, which is the button's target graphic.
            var text = CreateText("Label", background.transform, label, fontSize);
            Stretch(text.rectTransform);

            return button;
        }

        private TMP_Text CreateText(string objectName, Transform parent, string value, float fontSize)
        {
            var text = new GameObject(objectName, typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            text.transform.SetParent(parent, false);
            if (_font != null) text.font = _font;
            text.text = value;
            text.fontSize = fontSize;
            text.alignment = TextAlignmentOptions.Center;
            text.color = Color.white;
            text.raycastTarget = false;
            return text;
        }

        private static Image CreateImage(string objectName, Transform parent, Color color)
        {
            var image = new GameObject(objectName, typeof(RectTransform)).AddComponent<Image>();
            image.transform.SetParent(parent, false);
            image.color = color;
            return image;
        }

        private static void Stretch(RectTransform rect)
        {
            // Anchors at the parent's corners with zero offsets make the rect fill its parent
            // exactly.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }
    }
}
