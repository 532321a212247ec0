/*
 * Asset holding the support contact email, with a default that each asset created from the menu
 * can override.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Data.PlayerSupport
{
    [CreateAssetMenu(
        fileName = "PlayerSupportSettings",
        menuName = "Dev/StaticData/Support/Create Player Support Settings",
        order = 0)]
    public class PlayerSupportSettings : ScriptableObject
    {
        public string SupportEmail = "support@helpdesk.example";
    }
}
