// Stand-in for Unity's UI, which can't be had here: only what the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class BaseVertexEffect : EventSystems.UIBehaviour
    {
        public abstract void ModifyVertices(List<UIVertex> verts);
    }

    public class Text : EventSystems.UIBehaviour
    {
        public string text;
    }
}
