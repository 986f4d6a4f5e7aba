// A plain stand-in for Unity's UI text, which can't be had here: its text is kept, not drawn.
namespace UnityEngine.UI;

public class Text : Component
{
    public string text;
}
