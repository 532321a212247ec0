/*
 * Unity component whose Awake passes list, set and dictionary types over BearID and ETutorialStep
 * to Newtonsoft's AotHelper, so ahead-of-time builds keep the generic code that JSON needs for
 * them.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.TutorialSystem;
using Newtonsoft.Json.Utilities;
using UnityEngine;

namespace LORNEREX.Runtime.Infrastructure.DataService
{
    public sealed class AotProjectTypesEnforcer: MonoBehaviour
    {
        public void Awake()  
        {
            AotHelper.EnsureList<BearID>();
            AotHelper.EnsureType<System.Collections.Generic.HashSet<BearID>>();
            
            AotHelper.EnsureList<ETutorialStep>();
            AotHelper.EnsureType<System.Collections.Generic.HashSet<ETutorialStep>>();
            
            AotHelper.EnsureType<System.Collections.Generic.Dictionary<BearID, System.Collections.Generic.HashSet<(int, int)>>>();
        }
    }
}
