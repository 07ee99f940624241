// A plain stand-in for the Unity engine, which no registry serves: only the members that src/ calls, plus the
// few that the start (Program.cs) needs to build the scene and run frames. Nothing is drawn, and the physics
// engine is not rebuilt.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color
    {
        public float r, g, b;

        // The values are kept as given, as Unity's are.
        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 eulerAngles;

        public void Rotate(Vector3 eulers)
        {
            eulerAngles = new Vector3(eulerAngles.x + eulers.x, eulerAngles.y + eulers.y, eulerAngles.z + eulers.z);
        }
    }

    public class GameObject
    {
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform = new Transform();
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)components.Find(component => component is T);
        }
    }

    public class Component
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component
    {
    }

    public class Material
    {
        public string name;
        public Color color = new Color(1, 1, 1);

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        private bool ownMaterial;

        // As in Unity: setting assigns the shared material; the first read gives this renderer its own copy,
        // so a colour set through it tints this object alone.
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = false;
            }
        }
    }

    public class Rigidbody : Component
    {
        // No physics engine: the force moves the body by force × deltaTime², as a unit mass from rest, with no
        // velocity kept and no collisions.
        public void AddForce(Vector3 force)
        {
            float step = Time.deltaTime * Time.deltaTime;
            Vector3 position = transform.position;
            transform.position = new Vector3(position.x + force.x * step, position.y + force.y * step, position.z + force.z * step);
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Material> loaded = new Dictionary<string, Material>();

        // The art is not here: each material is a blank (white) placeholder of that name, one asset per name.
        public static T Load<T>(string path) where T : Material, new()
        {
            if (!loaded.ContainsKey(path))
            {
                loaded[path] = new T { name = path };
            }
            return (T)loaded[path];
        }
    }

    public static class Time
    {
        // Set by the host each frame.
        public static float deltaTime;
    }

    public static class Application
    {
        public static bool quitRequested;

        // Ends the host's frame loop.
        public static void Quit()
        {
            quitRequested = true;
        }
    }

    /// <summary>
    /// The gamepad: the host sets the buttons held and the axis values once a frame from one typed line.
    /// </summary>
    public static class Input
    {
        private static HashSet<string> held = new HashSet<string>();
        private static HashSet<string> previous = new HashSet<string>();
        private static Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// Reads one frame: the names of the buttons held and axes as NAME=value, such as "Circle" or
        /// "DPAD_X=1 DPAD_Y=-1"; an empty line holds nothing.
        /// </summary>
        public static void SetFrame(string line)
        {
            previous = held;
            held = new HashSet<string>();
            axes = new Dictionary<string, float>();
            foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] axis = word.Split('=');
                if (axis.Length == 2)
                {
                    axes[axis[0]] = float.Parse(axis[1], CultureInfo.InvariantCulture);
                }
                else
                {
                    held.Add(word);
                }
            }
        }

        public static void ResetInputAxes()
        {
            held.Clear();
            previous.Clear();
            axes.Clear();
        }

        public static bool GetButtonDown(string buttonName)
        {
            return held.Contains(buttonName) && !previous.Contains(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return previous.Contains(buttonName) && !held.Contains(buttonName);
        }

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0;
        }
    }
}
