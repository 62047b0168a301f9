// Stand-in for Unity's UI (UnityEngine.UI) and TextMeshPro (TMPro): the fields the screens set, with
// nothing drawn.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1);
        public string text;
    }
}
