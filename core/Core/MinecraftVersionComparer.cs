/*
 * Orders dotted version strings by splitting each into parts and comparing the parts in pairs. A
 * part is compared numerically when both sides parse as integers and as a string otherwise. If
 * every shared part is equal, the string with more parts sorts later. Default is one shared
 * instance that callers can reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unmined.Core
{
    public class MinecraftVersionComparer : IComparer<string>
    {
        public static MinecraftVersionComparer Default = new MinecraftVersionComparer();

        /// <summary>
        /// Each dot-separated token is split where its leading run of digits ends. "3pre" yields
        /// "3" and "pre". A token with no leading digit, such as "pre", yields an empty string and
        /// then "pre".
        /// </summary>
        public static IEnumerable<string> SplitVersionString(string value)
        {
            var tokens = value.Split('.');

            foreach (var token in tokens)
            {
                var index = 0;
                while (index < token.Length && char.IsNumber(token[index]))
                {
                    index++;
                }

                // This branch is taken when a non-digit is found. Digits after letters stay in the
                // suffix, so "pre3" yields "" and "pre3".
                if (index < token.Length)
                {
                    yield return token.Substring(0, index);
                    yield return token.Substring(index);
                }
                else
                {
                    yield return token;
                }
            }
        }

        public int Compare(string x, string y)
        {
            var array1 = SplitVersionString(x).ToArray();
            var array2 = SplitVersionString(y).ToArray();
            for (var i = 0; i < array1.Length && i < array2.Length; i++)
            {
                var value1 = array1[i];
                var value2 = array2[i];
                int number1, number2;
                // Empty prefixes and suffixes fail int.TryParse and fall to string comparison.
                // Numeric pairs compare by value, so "1.10" sorts after "1.9".
                if (int.TryParse(value1, out number1) && int.TryParse(value2, out number2))
                {
                    var numberResult = Comparer<int>.Default.Compare(number1, number2);
                    if (numberResult != 0)
                    {
                        return numberResult;
                    }
                }
                else
                {
                    var stringResult = Comparer<string>.Default.Compare(value1, value2);
                    if (stringResult != 0)
                    {
                        return stringResult;
                    }
                }
            }
            // "1.2" precedes "1.2.1" because it has fewer parts. It also precedes "1.2pre", which
            // splits into three parts.
            return Comparer<int>.Default.Compare(array1.Length, array2.Length);
        }
    }
}
