// Stand-in for the Unity engine's player loop: the host calls Step once a frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class FrameLoop
    {
        /// <summary>
        /// Unity's default fixed time step: one physics step a frame.
        /// </summary>
        public const float fixedDeltaTime = 0.02f;

        private static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        /// <summary>
        /// The GameObjects of the scene, in the order they were put in it.
        /// </summary>
        public static IReadOnlyList<GameObject> Objects => scene;

        internal static void Add(GameObject gameObject)
        {
            gameObject.inScene = true;
            scene.Add(gameObject);
        }

        /// <summary>
        /// Starts again from an empty scene.
        /// </summary>
        public static void Clear()
        {
            scene.Clear();
            behaviours.Clear();
        }

        /// <summary>
        /// One frame: Start of each new active behaviour (those a Start instantiates included), one
        /// physics step, then Update of each started behaviour whose GameObject is active.
        /// </summary>
        public static void Step()
        {
            Input.NextFrame();
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour behaviour = behaviours[i];
                if (!behaviour.started && behaviour.gameObject.activeSelf)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }

            foreach (GameObject gameObject in scene)
            {
                Rigidbody body = gameObject.GetComponent<Rigidbody>();
                if (body != null && gameObject.activeSelf)
                {
                    gameObject.transform.position += body.velocity * fixedDeltaTime;
                }
            }

            int count = behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour behaviour = behaviours[i];
                if (behaviour.started && behaviour.gameObject.activeSelf)
                {
                    Call(behaviour, "Update");
                }
            }
        }

        private static void Call(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            method?.Invoke(behaviour, null);
        }
    }
}
