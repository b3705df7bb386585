// Stand-in for the game engine: a colour gradient, colour and alpha keys blended linearly.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// Unity's Gradient also has colorKeys, alphaKeys, SetKeys and a mode with stepped
        /// blending; this stub has none of them and always blends linearly between these two
        /// private key arrays.
        /// </summary>
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color color = Color.white;
            int count = m_ColorKeys.Length;
            if (count > 0)
            {
                int i = 0;
                while (i < count && m_ColorKeys[i].time < time)
                {
                    i++;
                }
                if (i == 0)
                {
                    color = m_ColorKeys[0].color;
                }
                else if (i == count)
                {
                    color = m_ColorKeys[count - 1].color;
                }
                else
                {
                    GradientColorKey k0 = m_ColorKeys[i - 1];
                    GradientColorKey k1 = m_ColorKeys[i];
                    color = Color.Lerp(k0.color, k1.color, Mathf.InverseLerp(k0.time, k1.time, time));
                }
            }
            float alpha = 1f;
            count = m_AlphaKeys.Length;
            if (count > 0)
            {
                int i = 0;
                while (i < count && m_AlphaKeys[i].time < time)
                {
                    i++;
                }
                if (i == 0)
                {
                    alpha = m_AlphaKeys[0].alpha;
                }
                else if (i == count)
                {
                    alpha = m_AlphaKeys[count - 1].alpha;
                }
                else
                {
                    GradientAlphaKey k0 = m_AlphaKeys[i - 1];
                    GradientAlphaKey k1 = m_AlphaKeys[i];
                    alpha = Mathf.Lerp(k0.alpha, k1.alpha, Mathf.InverseLerp(k0.time, k1.time, time));
                }
            }
            color.a = alpha;
            return color;
        }
    }
}
