/*
 * Formats int and string arrays for logs as a bracketed, comma-separated list, with different
 * output for a null array and an empty one; both overloads follow the same steps.
 */
using UnityEngine;

namespace MelveTia
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Example: {3, 7} gives "[3,7]" with no spaces, null gives "null" and an empty array gives
        /// "[]".
        /// </summary>
        public static string ToDetailedString(this int[] array)
        {
            if(array==null)
            {
                return "null";
            }
            else if(array.Length==0)
            {
                return "[]";
            }
            else
            {
                string result = "[";
                for (int i = 0; i < array.Length; i++)
                {
                    // Only the first element is added without a leading comma, so commas sit only
                    // between items.
                    if (i == 0)
                    {
                        result = result + array[i];
                    }
                    else
                    {
                       result = result + "," + array[i];
                    }
                }
                result = result + "]";
                return result;
            }
        }

        /// <summary>
        /// A null element adds nothing, because concatenating null yields an empty string, so {"a",
        /// null} gives "[a,]".
        /// </summary>
        public static string ToDetailedString(this string[] array)
        {
            if (array == null)
            {
                return "null";
            }
            else if (array.Length == 0)
            {
                return "[]";
            }
            else
            {
                string result = "[";
                for (int i = 0; i < array.Length; i++)
                {
                    if (i == 0)
                    {
                        result = result + array[i];
                    }
                    else
                    {
                        result = result + "," + array[i];
                    }
                }
                result = result + "]";
                return result;
            }
        }
    }
}
