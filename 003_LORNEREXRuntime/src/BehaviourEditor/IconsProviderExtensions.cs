/*
 * Builds sprite keys from module names and enum ids and fetches the sprites from an
 * IIconsProvider. The module icon lookups use TryGet and fall back to the ModuleNotFound sprite
 * when the key is missing. The other helpers call Get directly with keys made from the enum names.
 */
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using BRAMENEX.IconsService;
using JetBrains.Annotations;
using UnityEngine;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public static class IconsProviderExtensions
    {
        public const string ModuleNotFoundIconKey = "ModuleNotFound";

        public static Sprite GetModuleIcon(this IIconsProvider iconsProvider, string key)
        {
            // A missing key gives the fallback sprite instead of null, so block icons always have
            // something to show.
            return iconsProvider.TryGet(key, out var sprite) ? sprite : iconsProvider.Get(ModuleNotFoundIconKey);
        }

        public static Sprite GetModuleIcon(this IIconsProvider iconsProvider, string module, string name)
        {
            // A "General" or empty module uses the bare name: ("General", "Jump") looks up "Jump",
            // while ("Move", "Jump") looks up "Move.Jump".
            return module == "General" || module.IsNullOrEmpty() 
                ? iconsProvider.GetModuleIcon(name) 
                : iconsProvider.GetModuleIcon(module + "." + name);
        }

        [CanBeNull]
        public static Sprite GetBear(this IIconsProvider iconsProvider, BearID bear, BearGender gender)
        {
            // BearID.None gives null without a lookup; otherwise the key is
            // "Bear.<bear>.<gender>", built from the enum names.
            return bear != BearID.None ? iconsProvider.Get($"Bear.{bear}.{gender}") : null;
        }
        
        public static Sprite GetMiniBear(this IIconsProvider iconsProvider, BearID bear, BearGender gender, bool active = true)
        {
            // Also returns null for None. An inactive icon adds ".Inactive" to the end, giving
            // "Bear.Mini.<bear>.<gender>.Inactive".
            return bear != BearID.None ? iconsProvider.Get($"Bear.Mini.{bear}.{gender}" + (active ? "" : ".Inactive")) : null;
        }

        public static Sprite GetActiveAbilityIcon(this IIconsProvider iconsProvider, ActiveAbilityID id)
        {
            return iconsProvider.Get($"ActiveAbility.{id}");
        }
        
        public static Sprite GetToolIcon(this IIconsProvider iconsProvider, ToolID id)
        {
            return iconsProvider.Get($"Tool.{id}");
        }
		
        public static Sprite GetPassiveAbilityIcon(this IIconsProvider iconsProvider, PassiveAbilityID id)
        {
            return iconsProvider.Get($"PassiveAbility.{id}");
        }

        public static Sprite GetUnitAbilityIcon(this IIconsProvider iconsProvider, PlayerUnitType unit)
        {
            // Uses the same "ActiveAbility." prefix as GetActiveAbilityIcon, so a unit type and an
            // ability id with the same enum name resolve to the same sprite.
            return iconsProvider.Get($"ActiveAbility.{unit}");
        }
    }
}
