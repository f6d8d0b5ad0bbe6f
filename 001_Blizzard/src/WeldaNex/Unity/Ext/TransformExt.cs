/*
 * Zero ignores the transform it is called on and returns one shared, lazily created "ZERO"
 * transform that survives scene loads. DestroyAll destroys every object in an array.
 */
using UnityEngine;

namespace WeldaNex.Unity.Ext
{
    public static class TransformExt
    {
        static Transform zero;
        public static Transform Zero(this Transform transform)
        {
            // A destroyed Unity object compares equal to null, so the ZERO object is recreated if
            // it has been destroyed.
            if (zero == null)
            {
                zero = new GameObject("ZERO").transform;
                Object.DontDestroyOnLoad(zero.gameObject);
            }
            return zero;
        }
        public static void DestroyAll(this Object[] objects)
        {
            foreach (Object o in objects)
            {
                Object.Destroy(o);
            }
        }
    }
}
