/*
 * Serializable battle settings holding one BattleEndDelay value, defaulting to 1.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime
{
   [Serializable]
   public class BattleSettings
   {
      public float BattleEndDelay = 1.0f;
   }
}
