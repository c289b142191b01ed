// A plain stand-in for Unity's scene manager, TextMeshPro, Visual Scripting and UI, not those
// packages: the members that the game's scripts call.
using System.Globalization;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loads at the end of the frame: Engine destroys what is not kept and builds the named scene.
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}

namespace UnityEngine.UI { }

namespace TMPro
{
    public class TMP_Text : Component
    {
        public string text;
    }
}

namespace Unity.VisualScripting
{
    public static class NumberExtensions
    {
        public static string ToShortString(this float value) => value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
