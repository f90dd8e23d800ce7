using System;
using System.Collections.Concurrent;
using System.Linq;

namespace RennoRio.Business
{
    /// <summary>
    /// Helpers used across the program.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// True when the value equals one of the given values.
        /// </summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }

        /// <summary>
        /// Returns a new stack holding the same items with the top and the bottom swapped.
        /// </summary>
        public static ConcurrentStack<T> RealReverse<T>(this ConcurrentStack<T> stack)
        {
            // ToArray lists the items from the top; pushing them in that order puts the old top at
            // the bottom.
            return new ConcurrentStack<T>(stack.ToArray());
        }

        /// <summary>
        /// The text with everything but letters and digits taken out.
        /// </summary>
        public static string ToAlphanumeric(this string text)
        {
            return new string(text.Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>
        /// True when the text contains one of the values.
        /// </summary>
        public static bool ContainsAny(this string text, params string[] values)
        {
            return values.Any(text.Contains);
        }
    }
}
