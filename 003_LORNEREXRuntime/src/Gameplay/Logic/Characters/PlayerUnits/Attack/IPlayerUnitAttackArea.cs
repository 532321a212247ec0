/*
 * Attack contracts: a base with a range, a range check and an attack call, and an area variant
 * that adds a grenade radius and a target point.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack
{
    public interface IBasePlayerUnitAttack
    {
        void AttackEnemy();
        bool IsTargetInRange();
        float Range { get; }
    }

    public interface IPlayerUnitAttackArea : IBasePlayerUnitAttack
    {
        float GrenadeRadius { get; }
        void SetTarget(Vector3 target);
    }
}
