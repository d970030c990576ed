// Stand-in for UnityEngine's rendering types (plain, headless): nothing is drawn. Camera projects points,
// Material holds colours, Renderer holds materials, Light/RenderSettings hold colours, Sprite is a blank placeholder.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect => (float)Screen.width / Screen.height;

        // Plain perspective projection onto the Screen size; z is the depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float t = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = MathF.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            float nx = local.x / (z * t * aspect), ny = local.y / (z * t);
            return new Vector3((nx + 1) * 0.5f * Screen.width, (ny + 1) * 0.5f * Screen.height, local.z);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new();

        public Material() { name = "Material"; }
        public Material(Material source)
        {
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string propertyName, Color value) => m_Colors[propertyName] = value;
        public Color GetColor(string propertyName) => m_Colors.TryGetValue(propertyName, out var c) ? c : Color.white;
    }

    public class Renderer : Component
    {
        Material[] m_Materials = Array.Empty<Material>();
        [NonSerialized] bool m_Instanced; // a copy makes its own instances on first use of `materials`
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set { m_Materials = (Material[])(value ?? Array.Empty<Material>()).Clone(); m_Instanced = false; }
        }
        // Like Unity: the first get gives this renderer its own copies of its shared materials.
        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set { sharedMaterials = value; m_Instanced = true; }
        }
        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public class Sprite : Object
    {
        public Sprite() { name = "Sprite"; }
    }
}
