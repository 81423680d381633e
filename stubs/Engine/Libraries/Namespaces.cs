// Stand-ins for namespaces that the game's scripts import but take nothing from: Shapes2D,
// UnityEngine.Advertisements and UnityEngine.SceneManagement. Each holds one empty placeholder type
// so that the import compiles; not the libraries.
namespace Shapes2D
{
    public class Shape : UnityEngine.MonoBehaviour
    {
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
