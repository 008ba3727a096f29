// Stand-in for Unity's UnityEngine.Resources (the Unity engine cannot be had here): loads text assets from src/Assets/Resources.
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var file = new[] { ".json", ".txt" }.Select(e => Path.Combine(Application.dataPath, "Resources", path + e)).FirstOrDefault(File.Exists);
            return file == null ? null : new TextAsset(File.ReadAllText(file)) as T;
        }
    }
}
