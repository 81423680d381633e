// Stand-in for UnityEngine.UI.Extensions' HorizontalScrollSnap: not the library. Its pages are the
// children of the ScrollRect's content; the current page is the starting one.
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int StartingScreen;
        public GameObject Pagination;

        public Transform _screensContainer => GetComponent<ScrollRect>().content;

        public GameObject CurrentPageObject()
        {
            int count = _screensContainer.childCount;
            return count == 0 ? null : _screensContainer.GetChild(System.Math.Clamp(StartingScreen, 0, count - 1)).gameObject;
        }
    }
}
