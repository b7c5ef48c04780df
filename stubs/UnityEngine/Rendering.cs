// Stand-in of the Unity engine: rendering (cameras, renderers, materials, textures, meshes). Nothing
// is drawn; each object keeps the values it is given, as the game's scripts read them back.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float? aspectOverride;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float fieldOfView { get; set; } = 60f;

        public RenderTexture targetTexture { get; set; }

        /// <summary>Width over height of the target (texture or screen) unless set.</summary>
        public float aspect
        {
            get { return aspectOverride ?? (float)pixelWidth / pixelHeight; }
            set { aspectOverride = value; }
        }

        private int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        private int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        // Half the view's height at a distance in front of the camera.
        private float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        /// <summary>World space to viewport (0..1, z = distance from the camera).</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            return new Vector3(local.x / (halfHeight * aspect) * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
        }

        // Called by the host after LateUpdate: each enabled camera renders, then hands its image
        // through the OnRenderImage(source, destination) of its enabled scripts in order; the last
        // one writes to the camera's target (null is the screen).
        internal static void RenderAll()
        {
            foreach (Camera camera in FindObjectsOfType<Camera>())
            {
                if (!camera.isActiveAndEnabled)
                {
                    continue;
                }
                List<KeyValuePair<MonoBehaviour, MethodInfo>> effects = new List<KeyValuePair<MonoBehaviour, MethodInfo>>();
                foreach (MonoBehaviour script in camera.GetComponents<MonoBehaviour>())
                {
                    MethodInfo method = FindRenderImage(script.GetType());
                    if (method != null && script.started && script.isActiveAndEnabled)
                    {
                        effects.Add(new KeyValuePair<MonoBehaviour, MethodInfo>(script, method));
                    }
                }
                RenderTexture source = new RenderTexture(camera.pixelWidth, camera.pixelHeight, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
                for (int i = 0; i < effects.Count; i++)
                {
                    RenderTexture destination = i == effects.Count - 1 ? camera.targetTexture : RenderTexture.GetTemporary(source.width, source.height, 0);
                    MessageLookup.Invoke(effects[i].Value, effects[i].Key, new object[] { source, destination });
                    source = destination;
                }
            }
        }

        private static MethodInfo FindRenderImage(System.Type type)
        {
            for (System.Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
                if (method != null && !method.IsAbstract)
                {
                    return method;
                }
            }
            return null;
        }
    }

    public class Renderer : Component
    {
        private Material instanceMaterial;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial { get; set; }

        /// <summary>The renderer's own copy of its shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !ReferenceEquals(instanceMaterial, sharedMaterial))
                {
                    instanceMaterial = new Material(sharedMaterial);
                    instanceMaterial.name = sharedMaterial.name + " (Instance)";
                    sharedMaterial = instanceMaterial;
                }
                return sharedMaterial;
            }
        }

        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        public bool receiveShadows { get; set; } = true;

        public bool useLightProbes { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];

        public Vector2[] uv { get; set; } = new Vector2[0];

        public int[] triangles { get; set; } = new int[0];

        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
        }
    }

    /// <summary>An image asset; the host creates it with a name.</summary>
    public sealed class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public enum RenderTextureReadWrite
    {
        Default = 0
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Makes the texture ready at once; there is no GPU memory to allocate.</summary>
        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            RenderTexture texture = new RenderTexture(width, height, depthBuffer, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
            texture.Create();
            return texture;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            temp.Release();
        }
    }

    /// <summary>A shader asset; the host creates it with a name. Every shader is supported.</summary>
    public sealed class Shader : Object
    {
        public Shader(string name)
        {
            this.name = name;
        }

        public bool isSupported
        {
            get { return true; }
        }
    }

    /// <summary>A shader with its properties, kept by name.</summary>
    public class Material : Object
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy of the source's shader and properties.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture value;
            return textures.TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>Copies through a material onto a texture; nothing is drawn here.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    /// <summary>Editor drawing aids; only the colour is kept.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects
        {
            get { return true; }
        }
    }

    /// <summary>A flat image drawn over the screen; keeps its colour.</summary>
    public class GUITexture : Behaviour
    {
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }

    public class GUIContent
    {
        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; }
    }

    /// <summary>A text style; sizes are measured as half a font size wide per character.</summary>
    public class GUIStyle
    {
        public int fontSize { get; set; }

        public Vector2 CalcSize(GUIContent content)
        {
            int length = content.text == null ? 0 : content.text.Length;
            return new Vector2(length * fontSize * 0.5f, fontSize);
        }

        public Vector2 CalcScreenSize(Vector2 contentSize)
        {
            return contentSize;
        }
    }

    /// <summary>A text file asset; the host creates it from a string.</summary>
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }

    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }
}
