// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI: not the library. Text and colour are kept.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
        public Color color = new Color(1, 1, 1, 1);

        public float alpha
        {
            get => color.a;
            set => color.a = value;
        }
    }
}
