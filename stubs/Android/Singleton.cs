// Stand-in for the Android plugin's SA.Common.Pattern.Singleton (the plugin cannot be had here): one shared instance per class.
namespace SA.Common.Pattern
{
    public abstract class Singleton<T> where T : class, new()
    {
        public static T Instance { get; } = new T();
    }
}
