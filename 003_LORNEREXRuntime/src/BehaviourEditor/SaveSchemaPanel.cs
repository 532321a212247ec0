/*
 * Shows the existing scheme saves, newest first, and saves the current scheme either as a new file
 * or over a picked one. Clicking a row marks that save for override, while the New button clears
 * the mark; both open a name pop-up whose confirmation saves through the controller, renames the
 * graph to the saved file's name and passes the path to the units. Rows come from a grow-only pool
 * of SaveInfoView objects, and deletes go through a yes/no pop-up that acts on the row kept in a
 * field.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.Panels;
using BRAMENEX.IconsService;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.BehaviourEditor
{
  public sealed class SaveSchemaPanel : Panel
  {
    private readonly List<SaveInfoView> _saveViews = new List<SaveInfoView>();
    [SerializeField] private Transform _viewsParent;
    [SerializeField] private ScrollRect _scroll;
    [SerializeField] private SaveInfoView _saveViewPrototype;
    [SerializeField] private Button _closeButton;
    [SerializeField] private Button _newSaveButton;

    private BehaviourEditorSettings _settings;
    private ISchemeSavesController _savesController;
    private IGraphNameProvider _graphNameProvider;
    private IBehaviourLoadingHelper _behaviourLoadingHelper;
    private IUnitSelectionController _unitSelectionController;
    private IIconsProvider _iconsProvider;
    private SaveInfoView _saveViewForDelete;


    [Zenject.Inject]
    public void Inject(BehaviourEditorSettings settings, ISchemeSavesController savesController,
      IIconsProvider iconsProvider, IGraphNameProvider graphNameProvider,
      IUnitSelectionController unitSelectionController, IBehaviourLoadingHelper behaviourLoadingHelper)
    {
      _settings = settings;
      _savesController = savesController;
      _iconsProvider = iconsProvider;
      _graphNameProvider = graphNameProvider;
      _unitSelectionController = unitSelectionController;
      _behaviourLoadingHelper = behaviourLoadingHelper;
    }

    public override void Subscribe()
    {
      _newSaveButton.onClick.AddListener(OnNewSaveClick);
      _closeButton.onClick.AddListener(OnCloseClick);
    }

    public override void Unsubscribe()
    {
      _newSaveButton.onClick.RemoveAllListeners();
      _closeButton.onClick.RemoveAllListeners();
    }

    public override void Open()
    {
      base.Open();

      // Unlike the load list, this one ignores the unit type and sorts by date only.
      var saves = _savesController.GetAvailableSaves()
        .OrderByDescending(save => save.Date);

      _scroll.verticalNormalizedPosition = 1f;
      var savesCount = 0;
      foreach (var saveInfo in saves)
      {
        // Rows are added only when there are more saves than pooled rows; extras are hidden below.
        if (savesCount >= _saveViews.Count)
        {
          var newView = Instantiate(_saveViewPrototype, _viewsParent);
          _saveViews.Add(newView);
        }

        var view = _saveViews[savesCount];
        var icon = _iconsProvider.Get(saveInfo.UnitType.ToString());
        view.Init(saveInfo, icon, true, OnSaveClick, OnDeleteSaveClick);
        savesCount++;
      }

      // Hides rows left over from an earlier, longer list.
      for (; savesCount < _saveViews.Count; savesCount++)
      {
        _saveViews[savesCount].Hide();
      }
    }

    public override void Hide()
    {
      base.Hide();

      // Drops row listeners while closed; Init binds them again on the next Open.
      foreach (var saveView in _saveViews)
      {
        saveView.Unsubscribe();
      }
    }

    private void OnSaveClick(SaveInfo info)
    {
      SoundService.PlayShotSound(SoundsID.UIButtonClick);
      // The controller's Save deletes the marked file just before writing, so nothing is removed
      // until a name is confirmed.
      _savesController.MarkSaveForOverride(info);
      ShowNameSelection(true);
    }

    private void OnNewSaveClick()
    {
      SoundService.PlayShotSound(SoundsID.UIButtonClick);
      // A save marked by a row whose name pop-up was closed is not overwritten by a new save.
      _savesController.MarkSaveForOverride(null);
      ShowNameSelection(false);
    }

    private void ShowNameSelection(bool isOverride)
    {
      // The title tells the player whether an existing file will be replaced.
      var title = isOverride
        ? Translator.Get("InputPopUp.SaveOverride")
        : Translator.Get("InputPopUp.SaveName");

      // The pop-up starts with the current graph name and limits input to the configured length.
      var openModel = new PanelInputPopUp.OpenModel
      {
        Title = title,
        InputValue = _graphNameProvider.Name,
        OnConfirm = OnNameConfirmed,
        MaxLength = _settings.SaveNameMaxLength,
      };
      PanelsService.Show<PanelInputPopUp,PanelInputPopUp.OpenModel>(openModel);
    }

    private void OnNameConfirmed(string saveName)
    {
      // The typed name goes through GraphNameHelper with the selected unit's type before it
      // becomes a file name.
      saveName = GraphNameHelper.ValidateGraphName(Translator, saveName, _unitSelectionController.SelectedUnit.Type);

      var resultSavePath = _savesController.Save(saveName);
      // The graph takes the saved file's name, which can differ from the typed one when CreateInfo
      // makes the path unique.
      _graphNameProvider.Name = Path.GetFileNameWithoutExtension(resultSavePath);

      // Here UpdateUnitsBehaviour receives the path of the file just written.
      _behaviourLoadingHelper.UpdateUnitsBehaviour(resultSavePath);

      Close();
    }

    private void OnCloseClick()
    {
      SoundService.PlayShotSound(SoundsID.UIButtonClose);
      Close();
    }

    private void OnDeleteSaveClick(SaveInfoView save)
    {
      SoundService.PlayShotSound(SoundsID.UIButtonClick);
      // Kept for OnDeleteConfirmed, since the pop-up callback has no arguments.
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
      // A confirm with no stored row does nothing.
      if (_saveViewForDelete == null)
      {
        return;
      }

      // The controller deletes the file and rescans; this row is only hidden in place, without
      // rebuilding the list.
      _savesController.DeleteSave(_saveViewForDelete.Info);
      _saveViewForDelete.Unsubscribe();
      _saveViewForDelete.Hide();
      _saveViewForDelete = null;
    }
  }
}
