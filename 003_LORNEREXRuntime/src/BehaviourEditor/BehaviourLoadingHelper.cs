using System;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.StateMachine.Data;
using UnityEngine;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class BehaviourLoadingHelper : IBehaviourLoadingHelper
    {
        private readonly IUnitSelectionController _unitSelectionController;
        private readonly IActionVariantsProvider _actionVariantsProvider;
        private readonly ISchemeChangedProvider _schemeChangedProvider;
        private readonly IEditorToHsmConverter _editorToHsmConverter;
        private readonly IGraphNameProvider _graphNameProvider;
        private readonly IGraphBuilder _graphBuilder;
        private readonly PlayerUnitSpawner _unitSpawner;
        private string _savedPath = string.Empty;

        public BehaviourLoadingHelper(
            IUnitSelectionController unitSelectionController,
            IActionVariantsProvider actionVariantsProvider,
            ISchemeChangedProvider schemeChangedProvider,
            IEditorToHsmConverter editorToHsmConverter,
            IGraphNameProvider graphNameProvider,
            IGraphBuilder graphBuilder,
            PlayerUnitSpawner unitSpawner)
        {
            _unitSelectionController = unitSelectionController;
            _actionVariantsProvider = actionVariantsProvider;
            _schemeChangedProvider = schemeChangedProvider;
            _editorToHsmConverter = editorToHsmConverter;
            _graphNameProvider = graphNameProvider;
            _graphBuilder = graphBuilder;
            _unitSpawner = unitSpawner;
        }

        public void TryLoadBehaviour()
        {
            if (!_unitSelectionController.IsUnitSelected)
            {
                return;
            }

            PlayerUnit unit = _unitSelectionController.SelectedUnit;
            HsmData data = unit.Robot.Hsm;
            _graphNameProvider.Name = data.Name;
            _graphNameProvider.NameOnLoad = data.Name;
            _actionVariantsProvider.PrepareInfoFor(unit);
            _graphBuilder.Build(data);
            _schemeChangedProvider.ClearChangedFlag();
        }

        public void UpdateUnitsBehaviour(string path = "")
        {
            if (!_unitSelectionController.IsUnitSelected)
            {
                return;
            }

            if (_schemeChangedProvider.IsSchemeChanged || path != String.Empty)
            {
                _savedPath = path;
            }

            HsmData hsm = _editorToHsmConverter.Convert();


            var lastUnitSelected = _unitSelectionController.SelectedUnit;

            var newPlayerUnit = _unitSpawner.RespawnPlayerUnitWithoutBehavior(lastUnitSelected);
            newPlayerUnit.Robot.SetHsm(hsm, false, _savedPath);

            _unitSelectionController.SetSelectedUnit(newPlayerUnit);

#if UNITY_EDITOR
            UnityEditor.Selection.activeObject = newPlayerUnit;
#endif
        }
    }
}
