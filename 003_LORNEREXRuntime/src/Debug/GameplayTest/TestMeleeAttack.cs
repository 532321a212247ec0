/*
 * Test component that calls TryAttack on the assigned melee attack every frame.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using UnityEngine;

namespace LORNEREX.Runtime.Debug.GameplayTest
{
    public class TestMeleeAttack : MonoBehaviour
    {
        [SerializeField] private EnemyMeleeAttack _attack;
        private void Update()
        {
            _attack.TryAttack();
        }
    }
}
