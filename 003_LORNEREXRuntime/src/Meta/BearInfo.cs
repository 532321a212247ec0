/*
 * Serializable save data for bears. BearInfo holds one bear's experience, level, gender, abilities
 * and tools, and BearsData maps bear IDs to them along with the bear chosen for the profile.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic;

namespace LORNEREX.Runtime.Meta
{
    [Serializable]
    public class BearInfo
    {
        public int Experience;
        public int Level = 1;
        public BearGender Gender = BearGender.Male;
        public List<ActiveAbilityID> ActiveAbilities = new List<ActiveAbilityID>();
        public List<PassiveAbilityID> PassiveAbilities = new List<PassiveAbilityID>();
        public List<ToolID> Tools = new List<ToolID>();
    }

    [Serializable]
    public sealed class BearsData
    {
        private static readonly BearID[] validBears = new[]
        {
            BearID.Beekeeper,
            BearID.Constructor,
            BearID.Programmer
        };

        public BearID ProfileBear;

        public Dictionary<BearID, BearInfo> Infos;
        
        public BearsData()
        {
            // Range with int arguments excludes the upper bound, so the index is 0, 1 or 2 and a
            // new save starts with one of the three listed bears chosen at random.
            ProfileBear = validBears[UnityEngine.Random.Range(0, validBears.Length)];
            // Starts empty; BearService.Initialize adds an entry for each bear found in static
            // data.
            Infos = new Dictionary<BearID, BearInfo>()
            {
            };
        }
    }
}
