// Stand-in for the Unity engine's GameObject, Component and MonoBehaviour: a plain stand-in, not Unity.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
        }

        // As Unity does, the new component's Awake runs at once.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T found && component)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// A method that no component has is skipped silently here, whereas Unity's SendMessage by
        /// default logs an error when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToArray())
            {
                if (component)
                {
                    Call(component, methodName);
                }
            }
        }

        /// <summary>
        /// Only the flag changes here, whereas Unity also runs OnEnable or OnDisable and
        /// deactivates the children.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        private static void Call(Component component, string methodName)
        {
            MethodInfo method = component.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(component, null);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        // Runs the coroutine to its end before it returns, one frame of Time.deltaTime at a time, in real time.
        public void StartCoroutine(IEnumerator routine)
        {
            // Unity instead returns at the first yield and resumes the routine on later frames.
            while (routine.MoveNext())
            {
                switch (routine.Current)
                {
                    case WaitForSeconds wait:
                        Thread.Sleep((int)(wait.seconds * 1000));
                        break;
                    case WWW www:
                        while (!www.isDone)
                        {
                            Thread.Sleep((int)(Time.deltaTime * 1000));
                        }
                        break;
                    default:
                        Thread.Sleep((int)(Time.deltaTime * 1000));
                        break;
                }
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        // One frame at 50 frames a second.
        public static float deltaTime
        {
            get { return 0.02f; }
        }
    }
}
