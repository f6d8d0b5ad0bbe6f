/*
 * List helpers. Trim drops the first and last elements, and RemoveDuplicates keeps the first
 * occurrence of each value, in the original order.
 */
using System.Collections.Generic;

namespace WeldaNex.Unity.Ext
{
    public static class LiftExt
    {
        public static void Trim<T>(this List<T> list)
        {
            if (list.Count >= 2)
            {
                // The last element is removed first so index 0 still refers to the original head.
                // For example, [a,b,c] becomes [b], and [a,b] becomes [].
                list.RemoveAt(list.Count - 1);
                list.RemoveAt(0);
                return;
            }
            else
            {
                list.Clear();
                return;
            }
        }
        public static void RemoveDuplicates<T>(this List<T> list)
        {
            HashSet<T> seen = new HashSet<T>();
            // HashSet.Add returns false for values already seen, so [1,2,1,3,2] becomes [1,2,3].
            list.RemoveAll(item => !seen.Add(item));
        }
    }
}
