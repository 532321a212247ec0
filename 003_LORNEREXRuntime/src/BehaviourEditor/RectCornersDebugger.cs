/*
 * Declares an empty MonoBehaviour that adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public class RectCornersDebugger : MonoBehaviour { }
}
