/*
 * An active ability asset that uses the basic settings of ActiveAbilityStaticData unchanged.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    [CreateAssetMenu(menuName = "Dev/StaticData/Ability/Default Active Ability", fileName = "Ability_Active_NAME")]
    public class DefaultActiveAbilityStaticData : ActiveAbilityStaticData
    {
    }
}
