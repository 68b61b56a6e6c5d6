/*
 * UI Graphic that draws nothing: it ignores dirty marking and fills an empty mesh. It is still a
 * Graphic, so it can act as a raycast target.
 */
using UnityEngine;

namespace EvnoLor.UI
{
    public class NoDrawingGraphic : UnityEngine.UI.Graphic
    {
        // ignore everything to save performance
        public override void SetMaterialDirty() { }
        public override void SetVerticesDirty() { }
        protected override void OnPopulateMesh(UnityEngine.UI.VertexHelper vh) { vh.Clear(); }
    }
}
