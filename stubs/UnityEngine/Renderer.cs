// Stand-in for UnityEngine's Renderer family (MeshRenderer, SkinnedMeshRenderer, LineRenderer) and MeshFilter: materials and bounds, no drawing.
// A renderer's OnBecameVisible/OnBecameInvisible come from the cameras' frustums each frame (rule in Camera.cs).
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        internal Material[] m_Materials = new Material[0];
        internal MaterialPropertyBlock m_Block;
        internal bool m_HasBounds;
        internal Bounds m_Bounds;
        // Seen by a camera at the last render step (Camera.RenderAll).
        internal bool m_Visible;

        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        public bool useLightProbes = true;
        /// <summary>
        /// sortingLayerID and sortingLayerName are two separate fields here, so setting one leaves
        /// the other unchanged; in Unity both name the same sorting layer, and setting either
        /// changes the other.
        /// </summary>
        public int sortingLayerID;
        public string sortingLayerName = "Default";

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // This renderer's own copy of its first material, made on first use (a blank one when there is none).
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = Instance(m_Materials[0]);
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    m_Materials[i] = Instance(m_Materials[i]);
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        // A box around the transform: unit size times its world scale, unless set.
        public Bounds bounds
        {
            get
            {
                if (m_HasBounds)
                {
                    return m_Bounds;
                }
                Transform t = transform;
                return new Bounds(t.position, t.lossyScale);
            }
            set
            {
                m_Bounds = value;
                m_HasBounds = true;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            if (dest != null)
            {
                dest.m_Properties = m_Block != null ? m_Block.m_Properties.Copy() : new PropertyStore();
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                m_Block = null;
                return;
            }
            m_Block = new MaterialPropertyBlock();
            m_Block.m_Properties = properties.m_Properties.Copy();
        }

        Material Instance(Material shared)
        {
            if (IsAlive(shared) && (object)shared.m_InstanceOf == this)
            {
                return shared;
            }
            Material instance = IsAlive(shared) ? new Material(shared) : new Material((Shader)null);
            instance.name = (IsAlive(shared) ? shared.name : "Default-Material") + " (Instance)";
            instance.m_InstanceOf = this;
            return instance;
        }

        internal override void EngineCloned(Component original)
        {
            m_Materials = (Material[])((Renderer)original).m_Materials.Clone();
            m_Block = null;
            m_Visible = false;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        internal Dictionary<int, float> m_BlendShapes = new Dictionary<int, float>();

        /// <summary>
        /// Any index is accepted, and one that was never set reads as 0, since no mesh is checked;
        /// Unity checks the index against the mesh's blend shapes.
        /// </summary>
        public float GetBlendShapeWeight(int index)
        {
            float value;
            m_BlendShapes.TryGetValue(index, out value);
            return value;
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            m_BlendShapes[index] = value;
        }

        internal override void EngineCloned(Component original)
        {
            base.EngineCloned(original);
            m_BlendShapes = new Dictionary<int, float>(((SkinnedMeshRenderer)original).m_BlendShapes);
        }
    }

    public class LineRenderer : Renderer
    {
        internal Vector3[] m_Positions = new Vector3[0];

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref m_Positions, System.Math.Max(0, count));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_Positions.Length)
            {
                m_Positions[index] = position;
            }
        }
    }

    /// <summary>
    /// Empty here: Unity's MeshFilter has mesh and sharedMesh properties, which this stub lacks.
    /// </summary>
    public class MeshFilter : Component
    {
    }
}
