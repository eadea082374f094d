// Stands in for Unity's engine: textures, sprites, materials, renderers, fonts, text assets,
// particles, the camera and a physics API with no physics world.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size from a PNG or JPEG, read by StbImageSharp; false (size kept) for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageInfo? info = ImageInfo.FromStream(new MemoryStream(data));
            if (info == null)
            {
                return false;
            }
            width = info.Value.Width;
            height = info.Value.Height;
            return true;
        }
    }

    public sealed class WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    /// <summary>A device camera with a size; no frames arrive, so Play and Stop have nothing to start or stop.</summary>
    public class WebCamTexture : Texture
    {
        /// <summary>The device's cameras; the host may replace them.</summary>
        public static WebCamDevice[] devices = new WebCamDevice[]
        {
            new WebCamDevice { name = "Back Camera", isFrontFacing = false },
            new WebCamDevice { name = "Front Camera", isFrontFacing = true },
        };

        public WebCamTexture(string deviceName)
        {
            width = 1280;
            height = 720;
        }

        public void Play() { }
        public void Stop() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    /// <summary>Holds the color properties set on it; "_Color" (color) is there from the start.</summary>
    public class Material : Object
    {
        [Serializable]
        struct ColorProperty
        {
            public string name;
            public Color value;
        }

        List<ColorProperty> m_colors = new List<ColorProperty>();

        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "Material";
            SetColor("_Color", Color.white);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public bool HasProperty(string propertyName) { return m_colors.FindIndex(p => p.name == propertyName) >= 0; }

        public Color GetColor(string propertyName)
        {
            int i = m_colors.FindIndex(p => p.name == propertyName);
            return i >= 0 ? m_colors[i].value : Color.clear;
        }

        public void SetColor(string propertyName, Color value)
        {
            m_colors.RemoveAll(p => p.name == propertyName);
            m_colors.Add(new ColorProperty { name = propertyName, value = value });
        }
    }

    public class Renderer : Component
    {
        Material m_material;

        /// <summary>This renderer's own material, made on first use, as in Unity.</summary>
        public Material material { get { return m_material ?? (m_material = new Material(Shader.Find("Standard"))); } }
    }

    public sealed class Font : Object { }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
    }

    /// <summary>Plays from OnEnable for duration seconds of game time (startLifetime more for its last particles), or on while loop.</summary>
    public sealed class ParticleSystem : Component
    {
        public float duration = 5f;
        public float startLifetime = 5f;
        public bool loop = true;
        double m_startTime = double.NaN;

        void OnEnable() { Play(); }

        public void Play() { m_startTime = Time.time; }

        public bool IsAlive()
        {
            return !double.IsNaN(m_startTime) && gameObject.activeInHierarchy && (loop || Time.time < m_startTime + duration + startLifetime);
        }
    }

    public class Rigidbody : Component
    {
        /// <summary>No physics world: the body is at pos at once.</summary>
        public void MovePosition(Vector3 pos) { transform.position = pos; }
    }

    public class Collider : Component { }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled Camera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    /// <summary>There is no physics world, so nothing is ever hit.</summary>
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }
}
