/*
 * Plain stand-in of the Unity engine, which can't run here: only the members that src/, the
 * example and the tests call. Every object created stays live and is what
 * Resources.FindObjectsOfTypeAll returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> Live = new List<Object>();
        private static int _lastId;
        private readonly int _id = ++_lastId;

        public string name;

        public Object()
        {
            Live.Add(this);
        }

        public int GetInstanceID() => _id;

        /// <summary>
        /// Only null converts to false here; Unity also gives false for a destroyed object.
        /// </summary>
        public static implicit operator bool(Object obj) => obj != null;

        /// <summary>
        /// Position and rotation are ignored here, unlike Unity, which places the copy there.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return original.Copy(original.name + "(Clone)");
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Adds the component and calls its Awake, as the engine does.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            _components.Add(component);
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A new object with a copy of each component and its public fields, as the engine makes.
        /// </summary>
        internal GameObject Copy(string copyName)
        {
            var copy = new GameObject(copyName);
            foreach (var component in _components)
            {
                var clone = (Component)System.Activator.CreateInstance(component.GetType());
                foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) field.SetValue(clone, field.GetValue(component));
                clone.gameObject = copy;
                copy._components.Add(clone);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => a > b ? a : b;

        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

        public static int RoundToInt(float f) => (int)System.Math.Round(f);
    }

    public static class Random
    {
        private static readonly System.Random Source = new System.Random();

        /// <summary>
        /// The result never reaches max here, while Unity's float Range can return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)Source.NextDouble() * (max - min);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }

        public static Color white => new Color(1f, 1f, 1f);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")";
    }

    public struct Quaternion
    {
        /// <summary>
        /// All four components are zero here, unlike Unity's identity, whose w is 1.
        /// </summary>
        public static Quaternion identity => new Quaternion();
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        public static bool active;

        /// <summary>
        /// There are no clients here to send the object to.
        /// </summary>
        public static void Spawn(GameObject obj)
        {
        }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId;
    }

    public struct NetworkInstanceId
    {
        public uint Value;
    }
}
