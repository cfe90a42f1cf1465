using System;

namespace WelreRex
{
    /// <summary>
    /// Common web utilities
    /// </summary>
    public class WebUtil
    {
        /// <summary>
        /// Clean a URL so that it is URI ready.
        /// </summary>
        public static string CleanURL(string url_to_clean)
        {
            // Plus signs are escaped before spaces become "+", so only the added "+" stand for
            // spaces: "a b+c" gives "a+b%2Bc", and "x/y" gives "x%2Fy".
            return url_to_clean
                   .Replace("%", "%25") // % -> must be the first one!
                   .Replace(";", "%3B")
                   .Replace("?", "%3F")
                   .Replace("/", "%2F")
                   .Replace(":", "%3A")
                   .Replace("#", "%23")
                   .Replace("&", "%26")
                   .Replace("=", "%3D")
                   .Replace("+", "%2B")
                   .Replace("$", "%24")
                   .Replace(",", "%2C")
                   .Replace(" ", "+")
                   .Replace("<", "%3C")
                   .Replace(">", "%3E")
                   .Replace("~", "%7E");
        }
    }
}
