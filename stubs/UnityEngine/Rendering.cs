// Stand-in for UnityEngine renderers, meshes, materials, shaders and fonts: plain value holders that draw nothing.
namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        // Unity 4 compiled shader source text; only kept as a new Shader object here.
        public Material(string contents) { shader = new Shader(); }

        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            color = source.color;
            renderQueue = source.renderQueue;
            name = source.name;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; } = 2000;

        /// <summary>
        /// This always returns true and sets no render state; Unity's SetPass activates the shader
        /// pass for drawing and can return false.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];

        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0) return new Bounds();
                var b = new Bounds(vertices[0], Vector3.zero);
                foreach (var v in vertices) b.Encapsulate(v);
                return b;
            }
        }

        public void Clear()
        {
            vertices = new Vector3[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }

        // Per-vertex normals: sum of the adjacent triangle normals, normalized.
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }

    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            // This returns the shared mesh itself and creates a new empty mesh only when there is
            // none, so edits through it change every user of that mesh; Unity's mesh getter gives
            // the filter its own copy of the shared mesh.
            get { return sharedMesh ?? (sharedMesh = new Mesh()); }
            set { sharedMesh = value; }
        }
    }

    public class Renderer : Component
    {
        private bool _ownsMaterial; // _sharedMaterial is this renderer's own copy
        private Material _sharedMaterial;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set { _sharedMaterial = value; _ownsMaterial = false; }
        }

        // Like Unity: reading gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!_ownsMaterial && _sharedMaterial != null)
                {
                    _sharedMaterial = new Material(_sharedMaterial);
                    _ownsMaterial = true;
                }
                return _sharedMaterial;
            }
            set { _sharedMaterial = value; _ownsMaterial = true; }
        }

        // A copy made by Instantiate shares the original's material until it reads its own.
        internal override void OnCloned() { _ownsMaterial = false; }

        // Nothing is culled: visible while enabled on an active object.
        public bool isVisible
        {
            get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero); }
        }

        // World-space box around a local-space box, through the transform.
        internal Bounds ToWorld(Bounds local)
        {
            if (transform == null) return local;
            Vector3 lo = local.min, hi = local.max;
            var world = new Bounds(transform.TransformPoint(lo), Vector3.zero);
            for (int i = 1; i < 8; i++)
                world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
            return world;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        public override Bounds bounds
        {
            get { return sprite == null ? base.bounds : ToWorld(sprite.bounds); }
        }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                return filter == null || filter.sharedMesh == null ? base.bounds : ToWorld(filter.sharedMesh.bounds);
            }
        }
    }

    public class Font : Object
    {
        /// <summary>
        /// The body is empty, so no glyphs are prepared; Unity renders the requested characters
        /// into the font texture.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
    }
}
