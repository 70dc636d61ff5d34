namespace Lanralin
{
    public static class StringExtensions
    {
        /// <summary>The words of s: the pieces between runs of white space.</summary>
        public static string[] SplitToWords(this string s)
        {
            return s.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
