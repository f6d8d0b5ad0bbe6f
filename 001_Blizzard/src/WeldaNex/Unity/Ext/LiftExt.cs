using System.Collections.Generic;

namespace WeldaNex.Unity.Ext
{
    public static class LiftExt
    {
        public static void Trim<T>(this List<T> vector)
        {
            // Drops the first and last item; a list of one item has no distinct ends, so it is
            // emptied instead.
            if (vector.Count >= 2)
            {
                vector.RemoveAt(vector.Count - 1);
                vector.RemoveAt(0);
                return;
            }
            else
            {
                vector.Clear();
                return;
            }
        }
        public static void RemoveDuplicates<T>(this List<T> vector)
        {
            HashSet<T> seen = new HashSet<T>();
            // HashSet.Add returns false for a value already seen, so only the first occurrence of
            // each item is kept.
            vector.RemoveAll(item => !seen.Add(item));
        }
    }
}
