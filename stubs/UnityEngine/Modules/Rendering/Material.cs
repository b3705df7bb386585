// Stand-in for the game engine: a material keeping its shader's property values by id.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<int, float> floats;
        private readonly Dictionary<int, Color> colors;
        private static readonly int colorId = Shader.PropertyToID("_Color");

        public Material(Shader shader)
        {
            this.shader = shader;
            floats = new Dictionary<int, float>();
            colors = new Dictionary<int, Color>();
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<int, float>(source.floats);
            colors = new Dictionary<int, Color>(source.colors);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor(colorId);
            set => SetColor(colorId, value);
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out float value) ? value : 0f;

        public void SetInt(string name, int value) => SetFloat(name, value);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => colors[nameID] = value;
        /// <summary>
        /// An unset colour reads as white in this stub. Unity takes the shader's default, and logs
        /// an error when the shader lacks the property.
        /// </summary>
        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out Color value) ? value : Color.white;
    }
}
