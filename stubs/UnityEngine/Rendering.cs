// Stand-in for Unity's renderers, materials, shaders, textures, sprites and particle systems: plain data, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    /// <summary>A blank sprite is just new Sprite(): 100 by 100 pixels at 100 pixels per unit, one world unit square.</summary>
    public class Sprite : Object
    {
        public Rect rect = new Rect(0f, 0f, 100f, 100f);
        public float pixelsPerUnit = 100f;

        public Bounds bounds
        {
            get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); }
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        /// <summary>The same Shader object for the same name, every time.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!found.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                found[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public Vector2 mainTextureScale = new Vector2(1f, 1f);
        private Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        // The renderer that made this copy by reading its material(s); see Renderer.
        internal Renderer owner;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            mainTextureScale = source.mainTextureScale;
            offsets = new Dictionary<string, Vector2>(source.offsets);
            name = source.name;
        }

        public Vector2 mainTextureOffset
        {
            get { return GetOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            offsets[propertyName] = offset;
        }

        private Vector2 GetOffset(string propertyName)
        {
            Vector2 offset;
            return offsets.TryGetValue(propertyName, out offset) ? offset : Vector2.zero;
        }
    }

    /// <summary>
    /// As in Unity, reading material or materials gives this renderer its own copies of the shared
    /// materials (once); sharedMaterials gives the assigned ones. Arrays handed out are copies.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        private Material[] assigned = new Material[0];

        public Material[] sharedMaterials
        {
            get { return (Material[])assigned.Clone(); }
            set { assigned = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>The first material, copied for this renderer on first read; null when there is none.</summary>
        public Material material
        {
            get
            {
                if (assigned.Length == 0 || assigned[0] == null)
                {
                    return null;
                }
                if (assigned[0].owner != this)
                {
                    Own(0);
                }
                return assigned[0];
            }
            set
            {
                if (assigned.Length == 0)
                {
                    assigned = new Material[1];
                }
                assigned[0] = value;
                if (value != null)
                {
                    value.owner = this;
                }
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < assigned.Length; i++)
                {
                    if (assigned[i] != null && assigned[i].owner != this)
                    {
                        Own(i);
                    }
                }
                return (Material[])assigned.Clone();
            }
        }

        private void Own(int index)
        {
            Material copy = new Material(assigned[index]);
            copy.name = assigned[index].name + " (Instance)";
            copy.owner = this;
            assigned[index] = copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        /// <summary>World box: the sprite's size times the object's scale, centred on its position; empty with no sprite.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 position = transform.position;
                if (sprite == null)
                {
                    return new Bounds(position, Vector3.zero);
                }
                Vector3 size = sprite.bounds.size;
                Vector3 scale = transform.lossyScale;
                return new Bounds(position, new Vector3(
                    System.Math.Abs(size.x * scale.x), System.Math.Abs(size.y * scale.y), System.Math.Abs(size.z * scale.z)));
            }
        }
    }

    /// <summary>Keeps the count of points it is given, for SetPosition's range check.</summary>
    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };

        public void SetVertexCount(int count)
        {
            Vector3[] next = new Vector3[count < 0 ? 0 : count];
            System.Array.Copy(points, next, System.Math.Min(points.Length, next.Length));
            points = next;
        }

        /// <summary>An index outside the count logs an error and changes nothing, as in Unity.</summary>
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            points[index] = position;
        }

        public void SetColors(Color start, Color end)
        {
        }
    }

    /// <summary>Nothing is drawn: Play and Emit do nothing.</summary>
    public class ParticleSystem : Component
    {
        public float emissionRate = 10f;

        public void Play()
        {
        }

        public void Emit(int count)
        {
        }
    }
}
