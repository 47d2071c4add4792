// Stand-in for the Unity engine's Random: only the member that src/ calls.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>
        /// Uniform in [0, 1].
        /// </summary>
        public static float value => (float)generator.NextDouble();
    }
}
