// A plain stand-in for TextMeshPro: a label that holds its text.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
