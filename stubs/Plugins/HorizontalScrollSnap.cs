// Stand-in for the Unity UI Extensions plug-in (UnityEngine.UI.Extensions): the skins scroll snap, which the game only holds.
namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
    }
}
