/*
 * Four int edges, sequential in declared order for native calls.
 */
namespace Aoc.Windows.Win32
{
    /// <summary>The Windows RECT structure.</summary>
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
