/*
 * Component with empty Start and Update, adding no behaviour of its own.
 */
using UnityEngine;

namespace LORNEREX.Runtime
{
   public class UnitHealEffectMarker : MonoBehaviour
   {
      void Start()
      {
      }


      void Update()
      {
      }
   }
}
