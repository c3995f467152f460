// Stand-in for TextMesh Pro: a text component holding its text and colour, laid out by a
// RectTransform as in Unity.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;

        internal override bool UsesRectTransform
        {
            get { return true; }
        }
    }
}
