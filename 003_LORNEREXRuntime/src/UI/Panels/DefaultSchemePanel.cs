/*
 * Panel for choosing which behaviour scheme is the default for one unit type. On open it shows a
 * fixed original entry plus one view per available save of that type, newest first. Pooled views
 * are reused, leftover views are hidden, and the entry whose path matches the passed-in path is
 * marked. Clicking a view moves the mark to it. The choice is reported only when the panel hides,
 * through the OpenModel callback, as either the database default path or the chosen save's path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.StateMachine;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.UI.Elements;
using BRAMENEX.IconsService;
using BRAMENEX.WindowsService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.Panels
{
    public sealed class DefaultSchemePanel : Panel<DefaultSchemePanel.OpenModel>
    {
        /// <summary>
        /// Data passed to Open: the unit type to list, the path currently used as default, and a
        /// callback that receives the chosen path on hide.
        /// </summary>
        public sealed class OpenModel
        {
            public PlayerUnitType UnitType;
            public string SelectedSavePath;
            
            public Action<string> OnDefaultUpdate;
        }
        
        [SerializeField] 
        private Image _unitIcon;
        [SerializeField]
        private TMP_Text _unitName;
        [Space]
        [SerializeField] 
        private Transform _viewsParent;
        [SerializeField]
        private ScrollRect _scroll;
        [SerializeField] 
        private DefaultSaveView _saveViewPrototype;
        /// <summary>
        /// Fixed entry for the built-in scheme; choosing it reports _behavioursDatabase.DefaultPath
        /// instead of a save path.
        /// </summary>
        [SerializeField]
        private DefaultSaveView _originalSave;
        [Space]
        [SerializeField]
        private Button _closeButton;
        [SerializeField]
        private Button _blockerButton;

        /// <summary>
        /// Single delegate handed to every view's Init; Subscribe and Unsubscribe attach and detach
        /// OnSaveClick on it.
        /// </summary>
        private Action<DefaultSaveView> SaveClick;
        private PlayerUnitType _unitType;
        /// <summary>
        /// Entry currently marked as default. It is null when nothing matched the path on open and
        /// nothing has been clicked.
        /// </summary>
        private DefaultSaveView _selectedSave;
        private string _selectedSavePath;

        /// <summary>
        /// Pool of instantiated views. It grows to the largest save count seen and is reused on
        /// later opens.
        /// </summary>
        private readonly List<DefaultSaveView> _saveViews = new List<DefaultSaveView>();
        
        private ISchemeSavesController _savesController;
        private IIconsProvider _iconsProvider;
        private ITranslator _translator;
        private IDefaultBehavioursDatabase _behavioursDatabase;

        [Inject]
        public void Inject(ISchemeSavesController savesController, IIconsProvider iconsProvider, ITranslator translator, IDefaultBehavioursDatabase behaviourDatabase)
        {
            _savesController = savesController;
            _iconsProvider = iconsProvider;
            _translator = translator;
            _behavioursDatabase = behaviourDatabase;
        }

        public override void Subscribe()
        {
            _closeButton.onClick.AddListener(OnCloseClick);
            _blockerButton.onClick.AddListener(OnCloseClick);

            SaveClick += OnSaveClick;
        }

        public override void Unsubscribe()
        {
            _closeButton.onClick.RemoveAllListeners();
            _blockerButton.onClick.RemoveAllListeners();
            
            SaveClick -= OnSaveClick;
        }

        public override void Open()
        {
            base.Open();
            
            // Reset so a choice from the previous opening is not carried over.
            _selectedSave = null;
            
            _unitType = OpenData.UnitType;
            _selectedSavePath = OpenData.SelectedSavePath;
            _unitIcon.sprite = _iconsProvider.Get(_unitType.ToString());
            _unitName.text = _translator.GetUnitName(_unitType);
            _originalSave.Init(SaveClick);

            // The original entry is preselected when the current path is the database default; a
            // save with the same path later in the loop replaces it.
            if (_behavioursDatabase.DefaultPath == _selectedSavePath)
            {
                _selectedSave = _originalSave;
            }
            
            var saveInfos = _savesController.GetAvailableSaves().Where(info => info.UnitType == _unitType)
                .OrderByDescending(save => save.Date);

            // Scrolls back to the top, where the newest save sits.
            _scroll.verticalNormalizedPosition = 1;
            
            int i = 0;
            foreach (var saveInfo in saveInfos)
            {
                DefaultSaveView view;
                // Grows the pool only when there are more saves than views; for example, 3 views
                // and 5 saves instantiate 2 more.
                if (i >= _saveViews.Count)
                {
                    var newView = Instantiate(_saveViewPrototype, _viewsParent);
                    _saveViews.Add(newView);
                }

                view = _saveViews[i];
                
                view.Init(saveInfo, false, SaveClick);

                if (saveInfo.Path == _selectedSavePath)
                {
                    _selectedSave = view;
                }
                
                i++;
            }

            // Here i equals the number of saves, so views past it are hidden; for example, 5 views
            // and 2 saves hide views 2 to 4.
            for (; i < _saveViews.Count; i++)
            {
                _saveViews[i].Hide();
            }

            if (_selectedSave != null)
            {
                _selectedSave.MakeDefault(true);
            }
        }

        public override void Hide()
        {
            base.Hide();

            // Reporting happens on hide, so any way of closing the panel sends the selected path.
            SaveChanges();
            
            foreach (var view in _saveViews)
            {
                view.Unsubscribe();
            }
        }

        private void OnSaveClick(DefaultSaveView save)
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            
            // Clicking the entry that is already marked only plays the sound.
            if (save == _selectedSave)
                return;
            
            if (_selectedSave != null)
            {
                _selectedSave.MakeDefault(false);
            }

            _selectedSave = save;
            
            if (_selectedSave != null)
            {
                _selectedSave.MakeDefault(true);
            }
        }

        private void SaveChanges()
        {
            // Nothing is reported if no entry was ever marked.
            if (_selectedSave == null)
                return;

            var newPath = _selectedSave == _originalSave ? _behavioursDatabase.DefaultPath : _selectedSave.Info.Path;
            
            OpenData?.OnDefaultUpdate?.Invoke(newPath);
        }

        private void OnCloseClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClose);
            Close();
        }
    }
}
