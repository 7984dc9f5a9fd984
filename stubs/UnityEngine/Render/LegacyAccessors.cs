// Part of the engine stand-in: the old shortcut properties (renderer, camera) on Component and GameObject.

namespace UnityEngine
{
    public partial class Component
    {
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public Camera camera { get { return GetComponent<Camera>(); } }
    }

    public partial class GameObject
    {
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }
}
