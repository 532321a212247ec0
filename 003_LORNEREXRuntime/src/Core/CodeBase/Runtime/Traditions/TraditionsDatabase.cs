/*
 * A ScriptableObject asset holding the tradition list built into the game, which
 * TraditionsProvider falls back to when online data is unavailable.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions.Models;
using UnityEngine;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions
{
    [CreateAssetMenu(menuName = "Dev/Databases/TraditionsDatabase", fileName = "TraditionsDatabase")]
    public sealed class TraditionsDatabase : ScriptableObject
    {
        public List<BearTraditionModel> Traditions;
    }
}
