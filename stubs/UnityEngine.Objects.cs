// Stand-in for the Unity engine's objects: the scene's objects and hierarchy, components, renderers,
// cameras (orthographic projection only) and textures. Every object lives until the program ends.
using System;
using System.Collections.Generic;
using System.Linq;
using Il2CppInterop.Runtime.Injection;
using Il2CppInterop.Runtime.InteropTypes;

namespace UnityEngine
{
    public class Object : Il2CppObjectBase
    {
        internal static readonly List<Object> Live = new List<Object>();

        public Object() : base(IntPtr.Zero) { Live.Add(this); }

        public virtual string name { get; set; } = "";
        public HideFlags hideFlags { get; set; }
    }

    public readonly struct Scene
    {
        private readonly bool _loaded;

        internal Scene(bool loaded) { _loaded = loaded; }

        public bool IsValid() => _loaded;
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private bool _active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }
        public int layer { get; set; }
        /// <summary>The stand-in has one scene, loaded for good, that holds every object.</summary>
        public Scene scene => new Scene(true);
        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => _active = value;

        public T AddComponent<T>() where T : Component
        {
            var type = typeof(T);
            // As in IL2CPP, a plug-in's own component type must be registered before it is added.
            if (type.Assembly != typeof(GameObject).Assembly && !ClassInjector.IsRegistered(type))
                throw new InvalidOperationException($"{type} is not registered with ClassInjector");
            var fromPointer = type.GetConstructor(new[] { typeof(IntPtr) });
            var c = (T)(fromPointer != null ? fromPointer.Invoke(new object[] { IntPtr.Zero }) : Activator.CreateInstance(type));
            c.gameObject = this;
            _components.Add(c);
            return c;
        }

        public Component[] GetComponentsInChildren(Il2CppSystem.Type type, bool includeInactive)
        {
            var found = new List<Component>();
            Collect(type.Managed, includeInactive, found);
            return found.ToArray();
        }

        private void Collect(System.Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(_components.Where(type.IsInstanceOfType));
            foreach (var child in transform.Children) child.gameObject.Collect(type, includeInactive, found);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public Component[] GetComponentsInChildren(Il2CppSystem.Type type, bool includeInactive) =>
            gameObject.GetComponentsInChildren(type, includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// The pointer is ignored here. In Il2CppInterop this constructor wraps the native object
        /// found at that pointer.
        /// </summary>
        public MonoBehaviour(IntPtr pointer) { }
    }

    public sealed class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();

        /// <summary>World position; the stand-in keeps no local positions.</summary>
        public Vector3 position { get; set; }

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.Children.Remove(this);
                _parent = value;
                _parent?.Children.Add(this);
            }
        }
    }

    public sealed class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>World bounds, set by whoever builds the scene.</summary>
        public Bounds bounds { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        /// <summary>
        /// A new Camera is orthographic by default here. Unity starts a new camera in perspective
        /// mode.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture?.width ?? Screen.width;
        public int pixelHeight => targetTexture?.height ?? Screen.height;

        /// <summary>Orthographic projection looking along +z from the camera's position; z is the distance in front.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            float halfHeight = orthographicSize, halfWidth = orthographicSize * pixelWidth / pixelHeight;
            // The orthographic formula is applied even when orthographic is false. Unity would use
            // a perspective projection for such a camera.
            return new Vector3(0.5f + (p.x - c.x) / (2f * halfWidth), 0.5f + (p.y - c.y) / (2f * halfHeight), p.z - c.z);
        }
    }

    public class Texture : Object
    {
        public Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
        public FilterMode filterMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private readonly Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// Format and mipChain are ignored, and pixels are always kept as Color values. In Unity
        /// the format decides how they are stored and mipChain adds mipmap levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : base(width, height)
        {
            _pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => _pixels[y * width + x] = color;

        /// <summary>Uploads the pixels to the GPU; there is none here, so they stay as they are.</summary>
        public void Apply() { }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
    }

    public static class Resources
    {
        /// <summary>Every live object of the type, inactive ones too.</summary>
        public static Object[] FindObjectsOfTypeAll(Il2CppSystem.Type type) => Object.Live.Where(type.Managed.IsInstanceOfType).ToArray();
    }
}
