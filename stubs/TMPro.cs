// A plain stand-in for TextMeshPro, which no registry serves: a text component that holds its text; nothing is
// drawn.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
    }
}
