using System.ComponentModel;
using System.Drawing;

namespace Aoc
{
    public static class Conv
    {
        /// <summary>A color as the invariant Color converter writes it: "Red", "255, 128, 0" or "128, 255, 128, 0".</summary>
        public static string color2str(Color c)
        {
            return TypeDescriptor.GetConverter(typeof(Color)).ConvertToInvariantString(c);
        }
    }
}
