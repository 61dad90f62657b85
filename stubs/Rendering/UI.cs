// Stand-in for the engine's UI Text: only the string is kept.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}
