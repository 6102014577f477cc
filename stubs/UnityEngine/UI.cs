// Stand-in for the Unity engine, which is not rebuilt: the UI image.
namespace UnityEngine.UI;

public class Image : Component
{
    public Color color;
}
