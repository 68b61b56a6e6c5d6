// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): Graphic builds its vertices when made
// dirty (nothing is drawn), Text, Image, Button.onClick, UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [System.Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Listeners.Add(call);
        public void Invoke() { foreach (var call in m_Listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<Vector3> m_Positions = new List<Vector3>();
        public int currentVertCount => m_Positions.Count;
        public void AddVert(Vector3 position) => m_Positions.Add(position);
        public void Clear() => m_Positions.Clear();
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        /// <summary>Vertices of the last rebuild (what the canvas would draw).</summary>
        public int vertexCount { get; private set; }

        public virtual void SetMaterialDirty() { }
        /// <summary>
        /// Rebuilds the vertices at once. Unity only marks the graphic dirty and rebuilds it later,
        /// during the canvas update.
        /// </summary>
        public virtual void SetVerticesDirty() => Rebuild();

        public void Rebuild()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            vertexCount = vh.currentVertCount;
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = (transform as RectTransform)?.rect ?? default;
            vh.AddVert(new Vector2(r.x, r.y)); vh.AddVert(new Vector2(r.x, r.y + r.height));
            vh.AddVert(new Vector2(r.x + r.width, r.y + r.height)); vh.AddVert(new Vector2(r.x + r.width, r.y));
        }

        protected virtual void OnEnable()
        {
            SetVerticesDirty();
            SetMaterialDirty();
        }
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic { }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
