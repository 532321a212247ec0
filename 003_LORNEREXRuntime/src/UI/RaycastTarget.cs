/*
 * A Graphic that ignores requests to rebuild its material and vertices.
 */
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI
{
    public class RaycastTarget : Graphic
    {
        public override void SetMaterialDirty() {}

        public override void SetVerticesDirty() {}
    }
}
