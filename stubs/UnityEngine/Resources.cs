// Stand-in for the Unity engine's Resources.
namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            throw new System.NotImplementedException("Resources.Load: no prefabs yet");
        }
    }
}
