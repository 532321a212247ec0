/*
 * Toggles the unit's colliders for previewing. Show disables every listed collider and Hide
 * enables them again.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    public class UnitPreview : MonoBehaviour
    {
        [SerializeField] private Collider[] _colliders;

        public void Show() => SetActiveColliders(false);

        public void Hide() => SetActiveColliders(true);

        private void SetActiveColliders(bool active)
        {
            foreach (var collider in _colliders)
                collider.enabled = active;
        }
    }
}
