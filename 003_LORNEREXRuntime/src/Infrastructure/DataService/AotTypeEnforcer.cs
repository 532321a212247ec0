/*
 * Unity component whose Awake names, through Newtonsoft's AotHelper, the generic collections the
 * game's JSON data may hold, so ahead-of-time builds such as IL2CPP generate the code needed to
 * create them. EnsureList covers list-style collections of one element type, and EnsureType covers
 * one exact constructed type. Its registrations include all five made by AotProjectTypesEnforcer.
 */
using LORNEREX.Runtime.Analytics;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.TutorialSystem;
using Newtonsoft.Json.Utilities;
using UnityEngine;

namespace LORNEREX.Runtime.Infrastructure.DataService
{
    public class AotTypeEnforcer: MonoBehaviour
    {
        public void Awake()
        {
            // int
            AotHelper.EnsureList<uint>();

            // Value types need their own generic code under ahead-of-time compilation, so each
            // primitive gets its own registration.
            AotHelper.EnsureList<int>();
            AotHelper.EnsureList<long>();
            AotHelper.EnsureList<float>();
            AotHelper.EnsureList<double>();
            AotHelper.EnsureList<bool>();

            AotHelper.EnsureList<Vector2>();
            AotHelper.EnsureList<Vector2Int>();
            AotHelper.EnsureList<Vector3>();
            AotHelper.EnsureList<Vector3Int>();

            AotHelper.EnsureList<BearID>();

            AotHelper.EnsureList<PlayerStats>();
            AotHelper.EnsureList<UnitStats>();
            // Value tuples are structs too, so (int, int) needs its own list and set
            // registrations, matching the tuple set used as a dictionary value below.
            AotHelper.EnsureList<(int, int)>();

            AotHelper.EnsureType<System.Collections.Generic.HashSet<uint>>();
            AotHelper.EnsureType<System.Collections.Generic.HashSet<int>>();
            AotHelper.EnsureType<System.Collections.Generic.HashSet<long>>();
            AotHelper.EnsureType<System.Collections.Generic.HashSet<float>>();
            AotHelper.EnsureType<System.Collections.Generic.HashSet<double>>();
            AotHelper.EnsureType<System.Collections.Generic.HashSet<bool>>();

            AotHelper.EnsureType<System.Collections.Generic.HashSet<Vector2>>();
            AotHelper.EnsureType<System.Collections.Generic.HashSet<Vector2Int>>();
            AotHelper.EnsureType<System.Collections.Generic.HashSet<Vector3>>();
            AotHelper.EnsureType<System.Collections.Generic.HashSet<Vector3Int>>();

            AotHelper.EnsureType<System.Collections.Generic.HashSet<BearID>>();
            AotHelper.EnsureType<System.Collections.Generic.HashSet<UnitStats>>();
            AotHelper.EnsureType<System.Collections.Generic.HashSet<PlayerStats>>();
            AotHelper.EnsureType<System.Collections.Generic.HashSet<(int, int)>>();
            
            AotHelper.EnsureList<ETutorialStep>();
            AotHelper.EnsureList<AnalyticEventType>();
            
            AotHelper.EnsureType<System.Collections.Generic.HashSet<ETutorialStep>>();
            
            // The nested dictionary is registered as one exact type, key and value together.
            AotHelper.EnsureType<System.Collections.Generic.Dictionary<BearID, System.Collections.Generic.HashSet<(int, int)>>>();
            AotHelper.EnsureType<System.Collections.Generic.Dictionary<PlayerStats, float>>();
        }
    }
}
