// Stand-in for TextMesh Pro: a text renderer that only holds its text.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour { public string text; }
}
