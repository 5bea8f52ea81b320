using System.Diagnostics;

namespace Collapsing
{
    /// <summary>
    /// Traces the search to the debug output.
    /// </summary>
    public static class CollapsingLogger
    {
        public static void Log(string message)
        {
            Debug.WriteLine(message);
        }
    }
}
