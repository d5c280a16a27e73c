// Stand-in for UnityEngine.Renderer, MeshRenderer, LineRenderer, Material and Canvas: drawing state is kept, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Material() { name = "Material"; }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }

        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material[] _materials = new Material[0];
        /// <summary>Material instances this renderer made for itself (material/materials getters).</summary>
        [NonSerialized] private readonly HashSet<Material> ownInstances = new HashSet<Material>();

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set
            {
                if (_materials.Length == 0) _materials = new Material[1];
                _materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copy of its first material (made on first use; a white one if it had none).</summary>
        public Material material
        {
            get
            {
                if (_materials.Length == 0) _materials = new Material[1];
                return Own(0);
            }
        }

        /// <summary>A new array of this renderer's own material copies (at least one); assigning stores the array's materials.</summary>
        public Material[] materials
        {
            get
            {
                if (_materials.Length == 0) _materials = new Material[1];
                Material[] result = new Material[_materials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Own(i);
                return result;
            }
            set { sharedMaterials = value; }
        }

        private Material Own(int index)
        {
            Material m = _materials[index];
            if (m != null && ownInstances.Contains(m)) return m;
            Material copy = m == null ? new Material { name = "Default-Material" } : new Material(m);
            copy.name = copy.name + " (Instance)";
            ownInstances.Add(copy);
            _materials[index] = copy;
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };

        public Color startColor { get; set; } = new Color(1f, 1f, 1f, 1f);
        public Color endColor { get; set; } = new Color(1f, 1f, 1f, 1f);
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;

        /// <summary>Resizing keeps the existing points; new ones are zero.</summary>
        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, Math.Max(0, value)); }
        }

        public Vector3 GetPosition(int index) { return positions[index]; }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }

        /// <summary>Copies the points into the array; returns how many were copied.</summary>
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, this.positions.Length);
            Array.Copy(this.positions, positions, n);
            return n;
        }

        /// <summary>Copies as many points as fit; positionCount is unchanged.</summary>
        public void SetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, this.positions.Length);
            Array.Copy(positions, this.positions, n);
        }
    }

    public class Canvas : Behaviour { }
}
