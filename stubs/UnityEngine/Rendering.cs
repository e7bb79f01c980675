// Stand-in for Unity's engine (UnityEngine): textures, materials, shaders, renderers and cameras.
// Nothing is rendered; materials keep their properties and cameras project points.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32, Depth }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// Coordinates are not clamped or wrapped as in Unity: an x past the row's end lands in
        /// another row, and an index off the array throws.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>The engine's build holds every shader the game names.</summary>
        public static Shader Find(string name)
        {
            Shader s;
            // An unknown name makes a new shader, whereas Unity returns null.
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Texture mainTexture
        {
            get { Texture t; return textures.TryGetValue("_MainTex", out t) ? t : null; }
            set { textures["_MainTex"] = value; }
        }

        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float f; return floats.TryGetValue(propertyName, out f) ? f : 0; }
    }

    public class Renderer : Component
    {
        private Material[] materialArray = new Material[0];

        public bool enabled { get; set; } = true;

        /// <summary>Reading gives a new array of the renderer's materials; assigning replaces them.</summary>
        public Material[] materials
        {
            get { return (Material[])materialArray.Clone(); }
            set { materialArray = (Material[])value.Clone(); }
        }
    }

    public class GUILayer : Behaviour
    {
    }

    public class Camera : Behaviour
    {
        private float? aspectRatio;

        public float fov { get; set; } = 60f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }

        /// <summary>Width over height; the screen's until it is set.</summary>
        public float aspect
        {
            get { return aspectRatio ?? (float)Screen.width / Screen.height; }
            set { aspectRatio = value; }
        }

        internal static IEnumerable<Camera> AllEnabled()
        {
            return GameObject.All.ToArray().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<Camera>()).Where(c => c.enabled);
        }

        /// <summary>
        /// The first enabled camera on an active object, whatever its tag; Unity's main is the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return AllEnabled().FirstOrDefault(); } }
        public static Camera mainCamera { get { return main; } }

        /// <summary>
        /// Perspective projection: the camera looks down its local z axis; the result is in pixels
        /// from the bottom left of the screen, with z the distance along the view.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = (float)Math.Tan(fov * Mathf.Deg2Rad / 2) * p.z;
            float w = h * aspect;
            return new Vector3(
                (p.x / w * 0.5f + 0.5f) * Screen.width,
                (p.y / h * 0.5f + 0.5f) * Screen.height,
                p.z);
        }
    }
}
