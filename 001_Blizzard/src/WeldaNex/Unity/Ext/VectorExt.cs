/*
 * Snaps vectors to a grid and converts between a 3D point's x/z ground plane and a 2D vector.
 */
using UnityEngine;

namespace WeldaNex.Unity.Ext
{
    public static class VectorExt
    {
        private static float Step(float value, float gridSize)
        {
            // This rounds to the nearest multiple: 1.3 with a grid of 0.5 gives 2.6, which rounds
            // to 3, giving 1.5. Mathf.Round sends halves to even, so 0.25 gives 0. A gridSize of
            // zero yields NaN.
            return Mathf.Round(value / gridSize) * gridSize;
        }

        public static Vector2 Stepify(this Vector2 vector, float gridSize)
        {
            vector.x = Step(vector.x, gridSize);
            vector.y = Step(vector.y, gridSize);
            // Vectors are structs, so the caller's vector is not changed; only the returned copy
            // is snapped.
            return vector;
        }

        
        public static Vector3 Stepify(this Vector3 vector, float gridSize)
        {
            vector.x = Step(vector.x, gridSize);
            vector.y = Step(vector.y, gridSize);
            vector.z = Step(vector.z, gridSize);
            return vector;
        }

        public static Vector2 ToV2_xz(this Vector3 vector)
        {
            return new Vector2(vector.x, vector.z);
        }

        public static Vector3 ToV3_xz(this Vector2 vector, float y = 0)
        {
            // The 2D y component becomes z, and the given height goes into y.
            return new Vector3(vector.x, y, vector.y);
        }

        public static Vector3 IgnoreY(this Vector3 vector)
        {
            return new Vector3(vector.x, 0, vector.z);
        }
    }
}
