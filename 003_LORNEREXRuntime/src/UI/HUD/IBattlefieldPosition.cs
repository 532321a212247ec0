/*
 * Turns a mouse position into a battlefield point or the player unit under it, using the Try
 * pattern with a bool result and out parameters.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.UI.HUD
{
    public interface IBattlefieldPosition
    {
        bool TryGetPositionOnField(Vector3 mousePosition, out Vector3 position);
        bool TryGetUnit(Vector3 mousePosition, out PlayerUnit playerUnit);
    }
}
