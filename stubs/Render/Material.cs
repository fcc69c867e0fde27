// Stand-in of the Unity engine: Material (a named set of shader properties that keeps the values set).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        /// <summary>
        /// Takes no shader, unlike Unity, whose constructors need a shader or a source material.
        /// </summary>
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetFloat(string name, float value) => m_Floats[name] = value;

        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0f;

        public void SetColor(string name, Color value) => m_Colors[name] = value;

        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : new Color(0f, 0f, 0f, 0f);
    }
}
