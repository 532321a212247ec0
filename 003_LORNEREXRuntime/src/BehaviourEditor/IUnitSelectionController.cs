/*
 * Contract for the player unit selection. It can set or clear the selected unit and read that unit
 * and its type. UnitSelected also carries a Vector3, and UnitUnselected passes the unit that was
 * deselected.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface IUnitSelectionController
    {
        event Action<Vector3, Gameplay.Logic.Characters.PlayerUnits.PlayerUnit> UnitSelected;
        event Action<Gameplay.Logic.Characters.PlayerUnits.PlayerUnit> UnitUnselected;
        void SetSelectedUnit(Gameplay.Logic.Characters.PlayerUnits.PlayerUnit newUnit);
        void UnselectUnit();
        Gameplay.Logic.Characters.PlayerUnits.PlayerUnitType CurrentUnitType { get; }
        Gameplay.Logic.Characters.PlayerUnits.PlayerUnit SelectedUnit { get; }
        bool IsUnitSelected { get; }
    }
}
