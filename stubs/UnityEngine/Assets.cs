// A stand-in for the Unity engine's assets and render components: Resources, text, textures,
// materials, shaders, audio, cameras and renderers. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // Assets the host registered (prefabs, placeholder art), else files under Resources/ beside
    // the program; a missing asset gives null.
    public static class Resources
    {
        static readonly Dictionary<string, Func<Object>> makers = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static void Register(string path, Func<Object> maker)
        {
            makers[path] = maker;
            loaded.Remove(path);
        }

        public static Object Load(string path)
        {
            Object asset;
            if (loaded.TryGetValue(path, out asset) && asset != null)
            {
                return asset;
            }
            Func<Object> maker;
            if (makers.TryGetValue(path, out maker))
            {
                Engine.assetMode++;
                try
                {
                    asset = maker();
                }
                finally
                {
                    Engine.assetMode--;
                }
            }
            else
            {
                asset = LoadFile(path);
            }
            if (asset != null)
            {
                if (asset.name == null)
                {
                    asset.name = Path.GetFileName(path);
                }
                loaded[path] = asset;
            }
            return asset;
        }

        static Object LoadFile(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string extension in new[] { ".json", ".txt", ".bytes" })
            {
                string file = Path.Combine(folder, path + extension);
                if (File.Exists(file))
                {
                    TextAsset text = new TextAsset(File.ReadAllText(file));
                    text.name = Path.GetFileName(path);
                    return text;
                }
            }
            return null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        // Finishes over a few frames with rising progress.
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            ResourceRequest request = new ResourceRequest(path, typeof(T));
            Engine.requests.Add(request);
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            Forget(assetToUnload);
        }

        /// <summary>
        /// In Unity this returns every object in memory, including runtime-made materials, textures
        /// and shaders. Here only cached Resources.Load results and scene objects with their
        /// components are searched, so anything made with new or by Shader.Find is missed.
        /// </summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (Object asset in loaded.Values)
            {
                if (type.IsInstanceOfType(asset) && asset != null)
                {
                    found.Add(asset);
                }
            }
            foreach (GameObject go in Engine.sceneObjects)
            {
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }

        internal static void Forget(Object asset)
        {
            foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(loaded))
            {
                if (ReferenceEquals(pair.Value, asset))
                {
                    loaded.Remove(pair.Key);
                }
            }
        }

        internal static void Clear()
        {
            loaded.Clear();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected set; }
        public float progress { get; protected set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        const int Frames = 3;

        readonly string path;
        readonly Type type;
        int frames;
        Object loadedAsset;

        internal ResourceRequest(string path, Type type)
        {
            this.path = path;
            this.type = type;
        }

        public Object asset { get { return loadedAsset; } }

        internal void Tick()
        {
            frames++;
            if (frames < Frames)
            {
                progress = 0.9f * frames / Frames;
                return;
            }
            loadedAsset = Resources.Load(path, type);
            progress = 1f;
            isDone = true;
        }
    }

    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset(string text)
        {
            content = text;
        }

        public string text { get { return content; } }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    // Textures have a size and no pixels.
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// In Unity ReadPixels copies pixels from the active render target into the texture and
        /// Apply uploads them; both do nothing in this stub.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Unity's Shader.Find returns null for a shader it cannot find, but this stub makes and
        /// caches a new shader for any name, so it never gives null.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Mesh : Object
    {
    }

    // Keeps the values set on it.
    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            values = new Dictionary<string, object>(source.values);
        }

        public Color color
        {
            get { return values.ContainsKey("_Color") ? (Color)values["_Color"] : Color.white; }
            set { values["_Color"] = value; }
        }

        public Vector2 mainTextureOffset
        {
            get { return values.ContainsKey("_MainTex_ST") ? (Vector2)values["_MainTex_ST"] : Vector2.zero; }
            set { values["_MainTex_ST"] = value; }
        }

        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { return values.ContainsKey(name) ? Convert.ToSingle(values[name]) : 0f; }
        public void SetInt(string name, int value) { values[name] = value; }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public Vector4 GetVector(string name) { return values.ContainsKey(name) ? (Vector4)values[name] : Vector4.zero; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public Texture GetTexture(string name) { return values.ContainsKey(name) ? (Texture)values[name] : null; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    // Keeps what is set on it; nothing is heard.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        Nothing = 4
    }

    // An orthographic camera that renders nothing.
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float orthographicSize = 5f;
        public float depth;

        public static Camera main
        {
            get
            {
                // Unity's Camera.main gives the first enabled camera tagged MainCamera. Here it
                // takes the camera on the first tagged object even if that camera is disabled, and
                // gives null if that object has no camera, even when another tagged object has
                // one.
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (GameObject go in Engine.sceneObjects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.isActiveAndEnabled)
                    {
                        cameras.Add(camera);
                    }
                }
                return cameras.ToArray();
            }
        }

        public void Render()
        {
        }

        float halfHeight { get { return orthographicSize; } }
        float halfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 camera = transform.position;
            return new Vector3((position.x - camera.x) / (2f * halfWidth) + 0.5f, (position.y - camera.y) / (2f * halfHeight) + 0.5f, position.z - camera.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 camera = transform.position;
            float x = (position.x / Screen.width - 0.5f) * 2f * halfWidth + camera.x;
            float y = (position.y / Screen.height - 0.5f) * 2f * halfHeight + camera.y;
            return new Vector3(x, y, position.z + camera.z);
        }
    }

    public class Renderer : Component
    {
        Material instance;

        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material sharedMaterial;

        // The object's own copy of its material, made on first use.
        public Material material
        {
            get
            {
                // In Unity the first read of material clones the shared material and then uses the
                // clone as the renderer's sharedMaterial too, and setting material also sets
                // sharedMaterial. Here sharedMaterial stays as it was in both cases.
                if (instance == null)
                {
                    instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                }
                return instance;
            }
            set { instance = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Collider : Component
    {
    }

    /// <summary>
    /// Unity's TextAnchor has nine members, with MiddleCenter as 4 and LowerLeft as 6, so integer
    /// values cast to or from this enum differ from Unity's.
    /// </summary>
    public enum TextAnchor
    {
        UpperLeft,
        MiddleCenter,
        LowerLeft
    }
}
