// Stand-in for Unity's UnityEngine.TextAsset (the Unity engine cannot be had here): a text file's contents.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }
}
