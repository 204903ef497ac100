// Stands in for the UI extensions' UI_ScrollRectOcclusion: nothing is drawn, so no item is hidden and no layout is switched off.
namespace UnityEngine.UI.Extensions
{
    public class UI_ScrollRectOcclusion : MonoBehaviour
    {
        // Turns the layout components it switched off back on; it switches none off here.
        public void EnableGridComponents() { }
    }
}
