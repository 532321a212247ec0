/*
 * Test component that calls TryAttack on the assigned distance attack every frame, aimed at the
 * target unit's transform, so that the attack's own conditions decide when it fires.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies.Attack;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.Debug.GameplayTest
{
    public class TestDistanceAttack : MonoBehaviour
    {
        [SerializeField] private EnemyDistanceAttack _attack;
        [SerializeField] private PlayerUnit _target;
    
        private void Update()
        {
            _attack.TryAttack(_target.transform);
        }
    }
}
