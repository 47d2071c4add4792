// Stand-in for the Unity engine's GameObject: only the members that src/, the example and the tests
// call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity calls a new MonoBehaviour's Awake at once; this stub does not, and hands it to
    /// FrameLoop only when the GameObject is in the scene.
    /// </summary>
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// Puts a new GameObject in the scene.
        /// </summary>
        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            if (inScene)
            {
                FrameLoop.Add(this);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (inScene && component is MonoBehaviour behaviour)
            {
                FrameLoop.behaviours.Add(behaviour);
            }
            return component;
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }
    }
}
