// Stand-in for Unity's UnityEngine.Assertions.Assert (the Unity engine cannot be had here): the game imports the namespace but calls nothing in it.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
