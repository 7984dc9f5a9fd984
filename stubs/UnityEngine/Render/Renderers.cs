// Part of the engine stand-in: Renderer and its kinds, MeshFilter, Mesh and TextMesh; values are kept, nothing is drawn.

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] slots = new Material[0];
        private bool[] instanced = new bool[0];
        private MaterialPropertyBlock propertyBlock;

        public Renderer()
        {
            enabled = true;
            sortingLayerName = "Default";
        }

        public bool enabled { get; set; }

        public int sortingOrder { get; set; }

        public string sortingLayerName { get; set; }

        // Reading material makes this renderer's own copy of a shared material, as in Unity.
        public Material material
        {
            get
            {
                if (slots.Length == 0)
                    SetSlots(new Material[1]);
                return Instance(0);
            }
            set
            {
                if (slots.Length == 0)
                    SetSlots(new Material[1]);
                slots[0] = value;
                instanced[0] = true;
            }
        }

        public Material[] materials
        {
            get
            {
                if (slots.Length == 0)
                    SetSlots(new Material[1]);
                Material[] result = new Material[slots.Length];
                for (int i = 0; i < slots.Length; i++)
                    result[i] = Instance(i);
                return result;
            }
            set
            {
                SetSlots(value);
                for (int i = 0; i < instanced.Length; i++)
                    instanced[i] = true;
            }
        }

        public Material sharedMaterial
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set
            {
                if (slots.Length == 0)
                    SetSlots(new Material[1]);
                slots[0] = value;
                instanced[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])slots.Clone(); }
            set { SetSlots(value); }
        }

        public virtual Bounds bounds
        {
            // MeshRenderer and the other kinds without an override report a zero-size box at the
            // object's position, while Unity's bounds enclose what the renderer draws.
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            if (dest == null) return;
            dest.Clear();
            if (propertyBlock != null)
                dest.CopyFrom(propertyBlock);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                propertyBlock = null;
                return;
            }
            propertyBlock = new MaterialPropertyBlock();
            propertyBlock.CopyFrom(properties);
        }

        private void SetSlots(Material[] value)
        {
            slots = value == null ? new Material[0] : (Material[])value.Clone();
            instanced = new bool[slots.Length];
        }

        private Material Instance(int index)
        {
            if (!instanced[index])
            {
                Material shared = slots[index];
                Material own = shared != null ? new Material(shared) : new Material(Shader.Find("Standard"));
                if (shared != null)
                    own.name = shared.name + " (Instance)";
                slots[index] = own;
                instanced[index] = true;
            }
            else if (slots[index] == null)
            {
                slots[index] = new Material(Shader.Find("Standard"));
            }
            return slots[index];
        }
    }

    public class MeshRenderer : Renderer
    {
        public MeshRenderer()
        {
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public SkinnedMeshRenderer()
        {
        }
    }

    public class TrailRenderer : Renderer
    {
        public TrailRenderer()
        {
        }
    }

    public class SpriteRenderer : Renderer
    {
        public SpriteRenderer()
        {
            color = Color.white;
        }

        public Sprite sprite { get; set; }

        public Color color { get; set; }

        // The sprite's area in world units, scaled by the transform.
        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                    return base.bounds;
                Bounds local = sprite.bounds;
                Vector3 scale = transform.lossyScale;
                Vector3 size = new Vector3(local.size.x * Mathf.Abs(scale.x), local.size.y * Mathf.Abs(scale.y), local.size.z * Mathf.Abs(scale.z));
                return new Bounds(transform.TransformPoint(local.center), size);
            }
        }
    }

    public class Mesh : Object
    {
        public Mesh()
        {
            uv = new Vector2[0];
        }

        public Vector2[] uv { get; set; }
    }

    public class MeshFilter : Component
    {
        private Mesh ownMesh;

        public MeshFilter()
        {
        }

        public Mesh mesh
        {
            get
            {
                if ((object)ownMesh == null)
                    ownMesh = new Mesh();
                return ownMesh;
            }
            set { ownMesh = value; }
        }
    }

    public class TextMesh : Component
    {
        public TextMesh()
        {
            text = "";
        }

        public string text { get; set; }
    }
}
