/*
 * A tooltip panel that shows the current wave's total enemy count, the wave number and one row for
 * each distinct enemy type. Show fills the texts and rows first and then makes the canvas visible.
 * Hide runs on the spawner's WaveCompleted and OnWavesCompleted events and on a click of the
 * blocker button. Rows live in a pool that only grows: Show hides every pooled row, reactivates as
 * many as there are enemy types and instantiates extra rows when the pool is too short. No row is
 * ever destroyed.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.TranslatorService;
using BRAMENEX.IconsService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class EnemiesInWaveInfoTip : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup _canvasGroup;

        [SerializeField]
        private TMP_Text _textEnemiesCount;

        [SerializeField]
        private TMP_Text _textWaveNumber;

        [SerializeField]
        private Transform _spawnParent;

        [SerializeField]
        private EnemyWaveElementInfo _infoPrefab;
        
        [SerializeField]
        private Button _blockerButton;

        /// <summary>
        /// Pool of row instances reused across Show calls. The 3 is only the list's starting
        /// capacity, and CreateElementInfo adds to it whenever a wave has more enemy types than the
        /// pool has rows.
        /// </summary>
        private readonly List<EnemyWaveElementInfo> _enemyInfoElements = new(3);
        private SavesService _savesService;
        private ITranslator _translator;
        private EnemySpawner _enemySpawner;
        private IIconsProvider _iconsProvider;
        private ISoundService _soundService;

        [Inject]
        public void Construct(
            SavesService savesService,
            ITranslator translator,
            EnemySpawner enemySpawner,
            IIconsProvider iconsProvider,
            ISoundService soundService)
        {
            _iconsProvider = iconsProvider;
            _enemySpawner = enemySpawner;
            _translator = translator;
            _savesService = savesService;
            _soundService = soundService;
        }

        /// <summary>
        /// Binds Hide to both spawner events and to the blocker button, so the tip closes when a
        /// wave ends, when all waves end or when the player clicks the blocker. OnDestroy removes
        /// the same three handlers, and _enemySpawner must already be set here.
        /// </summary>
        private void Awake()
        {
            _enemySpawner.WaveCompleted += Hide;
            _enemySpawner.OnWavesCompleted += Hide;
            _blockerButton.onClick.AddListener(Hide);
        }

        private void OnDestroy()
        {
            _enemySpawner.WaveCompleted -= Hide;
            _enemySpawner.OnWavesCompleted -= Hide;
            _blockerButton.onClick.RemoveListener(Hide);
        }

        /// <summary>
        /// Content is filled before the canvas group is turned on, so the tip becomes visible with
        /// the current wave's data already in place.
        /// </summary>
        public void Show()
        {
            _soundService.PlayShotSound(SoundsID.UIButtonHover);
            ShowWaveInfo();
            ChangeCanvasGroupState(true);
            _blockerButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Reverses Show: turns off the blocker, hides the canvas and deactivates every pooled row.
        /// The texts keep their last values.
        /// </summary>
        private void Hide()
        {
            _blockerButton.gameObject.SetActive(false);
            ChangeCanvasGroupState(false);
            HideElements();
        }

        private void ShowWaveInfo()
        {
            int enemyCountInWave = _enemySpawner.GetEnemiesCountInCurrentWave();

            // Only a count of exactly 1 uses the singular key. For example, 0 gives "0 " plus the
            // "Common.Enemies" text, and 1 gives "1 " plus the "Common.Enemy" text.
            _textEnemiesCount.text = enemyCountInWave == 1
                ? $"{enemyCountInWave} {_translator.Get("Common.Enemy")}"
                : $"{enemyCountInWave} {_translator.Get("Common.Enemies")}";

            // LastWaveNumber is shown plus one, so a stored 0 displays as wave 1. A negative value
            // leaves the wave text as it was from before.
            if (_savesService.GameInfo.LastWaveNumber >= 0)
            {
                _textWaveNumber.text = $"{_savesService.GameInfo.LastWaveNumber + 1} {_translator.Get("Common.Wave")}";
            }

            // Clears every row first, so rows left from an earlier wave with more enemy types do
            // not stay visible.
            HideElements();
            ShowEnemiesInWave();
        }

        private void HideElements()
        {
            for (int i = 0; i < _enemyInfoElements.Count; i++)
            {
                _enemyInfoElements[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Pairs each distinct enemy type with the row at the same index. With 3 pooled rows and 5
        /// types, rows 0–2 are refilled and reactivated, and two new rows are instantiated for
        /// indices 3 and 4. Those new rows are not explicitly activated, so they keep the prefab's
        /// active state.
        /// </summary>
        private void ShowEnemiesInWave()
        {
            int index = 0;

            foreach (var (name, count) in _enemySpawner.DistinctEnemiesCountInWave)
            {
                // The return value is ignored. Whatever TryGet writes to icon is passed on to the
                // row even when the lookup fails.
                _iconsProvider.TryGet(name.ToString(), out var icon);

                if (index <= _enemyInfoElements.Count - 1)
                {
                    _enemyInfoElements[index].Display(_translator.GetEnemyName(name), count.ToString(), icon);
                    _enemyInfoElements[index].gameObject.SetActive(true);
                }
                else
                {
                    var info = CreateElementInfo();
                    info.Display(_translator.GetEnemyName(name), count.ToString(), icon);
                }

                index++;
            }
        }

        /// <summary>
        /// Spawns a row under _spawnParent and keeps it in the pool, so later Show calls reuse it
        /// instead of instantiating again.
        /// </summary>
        private EnemyWaveElementInfo CreateElementInfo()
        {
            var elementInfo = Instantiate(_infoPrefab, _spawnParent);
            _enemyInfoElements.Add(elementInfo);
            return elementInfo;
        }

        /// <summary>
        /// Alpha, interactable and blocksRaycasts are switched together, so a hidden tip neither
        /// draws nor takes clicks.
        /// </summary>
        private void ChangeCanvasGroupState(bool isEnable)
        {
            _canvasGroup.alpha = isEnable ? 1 : 0;
            _canvasGroup.interactable = isEnable;
            _canvasGroup.blocksRaycasts = isEnable;
        }
    }
}
