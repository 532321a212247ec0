/*
 * Shows the scheme saves as a list of reusable rows and loads or deletes the one the player picks.
 * Open asks the saves controller for its saves, puts those for the current unit type first and the
 * newest first within each group, and fills pooled SaveInfoView rows, hiding any left over. A load
 * click selects the save in the controller, asks for confirmation only when the scheme has unsaved
 * changes, then loads it, passes the result to the units and closes. A delete click remembers the
 * row, and the confirmed delete removes the file and hides that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.Panels;
using BRAMENEX.IconsService;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.BehaviourEditor
{
  public sealed class LoadSchemaPanel : Panel<LoadSchemaPanel.OpenModel>
  {
    /// <summary>
    /// Row pool that only grows; rows past the current save count stay hidden and are reused by a
    /// later Open.
    /// </summary>
    private readonly List<SaveInfoView> _saveViews = new List<SaveInfoView>();
    
    
    [SerializeField] private RectTransform _viewsParent;
    [SerializeField] private ScrollRect _scroll;
    [SerializeField] private SaveInfoView _saveViewPrototype;
    [SerializeField] private Button _closeButton;
    [SerializeField] private GameObject _noEntriesBlock;

    private ISchemeSavesController _savesController;
    private IUnitSelectionController _unitSelectionController;
    private ISchemeChangedProvider _schemeChangedProvider;
    private IIconsProvider _iconsProvider;
    private IBehaviourLoadingHelper _behaviourLoadingHelper;
    private SaveInfoView _saveViewForDelete;


    [Zenject.Inject]
    public void Inject(ISchemeSavesController savesController, IIconsProvider iconsProvider, IBehaviourLoadingHelper behaviourLoadingHelper, ISchemeChangedProvider schemeChangedProvider, IUnitSelectionController unitSelectionController)
    {
      _savesController = savesController;
      _iconsProvider = iconsProvider;
      _behaviourLoadingHelper = behaviourLoadingHelper;
      _schemeChangedProvider = schemeChangedProvider;
      _unitSelectionController = unitSelectionController;
    }


    public override void Subscribe()
    {
      _closeButton.onClick.AddListener(OnCloseClick);
    }

    public override void Unsubscribe()
    {
      _closeButton.onClick.RemoveAllListeners();
    }

    public override void Open()
    {
      base.Open();

      // Sorting descending on a bool puts matching unit types first; e.g. with current type A,
      // saves A (Monday), B (Friday), A (Wednesday) come out as A Wednesday, A Monday, B Friday.
      var saves = _savesController.GetAvailableSaves()
        .OrderByDescending(info => info.UnitType == _unitSelectionController.CurrentUnitType)
        .ThenByDescending(save => save.Date);

      // Scrolls the list back to its top each time the panel opens.
      _scroll.verticalNormalizedPosition = 1f;
      var savesCount = 0;
      foreach (var saveInfo in saves)
      {
        // A new row is instantiated only when the pool has fewer rows than there are saves.
        if (savesCount >= _saveViews.Count)
        {
          var newView = Instantiate(_saveViewPrototype, _viewsParent);
          _saveViews.Add(newView);
        }

        var view = _saveViews[savesCount];
        var icon = _iconsProvider.Get(saveInfo.UnitType.ToString());
        view.Init(saveInfo, icon, true, OnLoadSaveClick, OnDeleteSaveClick);
        savesCount++;
      }
      
      _noEntriesBlock.SetActive(savesCount == 0);

      // Hides rows left from a longer earlier list; e.g. 5 pooled rows and 3 saves hide rows 3 and
      // 4.
      for (; savesCount < _saveViews.Count; savesCount++)
      {
        _saveViews[savesCount].Hide();
      }

      // Rebuilds the layout now so row positions are correct in this frame rather than after the
      // next layout pass.
      LayoutRebuilder.ForceRebuildLayoutImmediate(_viewsParent);
    }

    public override void Hide()
    {
      base.Hide();

      // Removes each row's button listeners while the panel is hidden; Init adds them again on the
      // next Open.
      foreach (var saveView in _saveViews)
      {
        saveView.Unsubscribe();
      }
    }

    private void OnLoadSaveClick(SaveInfo info)
    {
      SoundService.PlayShotSound(SoundsID.UIButtonClick);
      // The save is selected before any confirmation so that OnLoadConfirmed can load it later
      // without parameters.
      _savesController.SelectSaveForLoad(info);
      if (_schemeChangedProvider.IsSchemeChanged)
      {
        var openModel = new PanelYesNoPopUp.OpenModel
        {
          Title = Translator.Get("YesNoPopUpPanel.AreYouSure"),
          OnYesClick = OnLoadConfirmed,
        };
        PanelsService.Show<PanelYesNoPopUp,PanelYesNoPopUp.OpenModel>(openModel);
      }
      else
      {
        OnLoadConfirmed();
      }
    }

    private void OnLoadConfirmed()
    {
      // The string from LoadSelectedSave goes to UpdateUnitsBehaviour as is; SchemeSavesController
      // returns the save's path there, or an empty string when no save was selected.
      var behaviourDataJsonString = _savesController.LoadSelectedSave();
      _behaviourLoadingHelper.UpdateUnitsBehaviour(behaviourDataJsonString);
      _schemeChangedProvider.ClearChangedFlag();

      Close();
      // AfterLoad runs after Close, and only when the panel was opened with a model that sets it.
      OpenData?.AfterLoad?.Invoke();
    }

    private void OnCloseClick()
    {
      SoundService.PlayShotSound(SoundsID.UIButtonClose);
      Close();
    }

    private void OnDeleteSaveClick(SaveInfoView save)
    {
      SoundService.PlayShotSound(SoundsID.UIButtonClick);
      // The row is kept in a field because the yes/no pop-up callback takes no arguments.
      _saveViewForDelete = save;
      var translatedTitle = Translator.Get("YesNoPopUpPanel.DeleteSave");
      var openModel = new PanelYesNoPopUp.OpenModel
      {
        Title = translatedTitle,
        OnYesClick = OnDeleteConfirmed,
      };
      PanelsService.Show<PanelYesNoPopUp, PanelYesNoPopUp.OpenModel>(openModel);
    }

    private void OnDeleteConfirmed()
    {
      // Nothing is deleted when no row was stored.
      if (_saveViewForDelete == null)
      {
        return;
      }

      _savesController.DeleteSave(_saveViewForDelete.Info);
      _saveViewForDelete.Unsubscribe();
      _saveViewForDelete.Hide();
      _saveViewForDelete = null;
      
      // Hidden rows are inactive, so the empty-list block appears once no row is still active.
      _noEntriesBlock.SetActive(_saveViews.Count(go => go.isActiveAndEnabled) == 0);
    }


    public sealed class OpenModel
    {
      public Action AfterLoad;
    }
  }
}
