/*
 * Clears a GameObject in place. ClearChildren destroys its descendants but keeps the object
 * itself, and ClearI2Loc destroys I2 Localize components on it and below it.
 */
using UnityEngine;

namespace WeldaNex.Unity.Ext
{
    public static class GameObjectExt
    {
        public static void ClearChildren(this GameObject gameobject)
        {
            // GetComponentsInChildren includes the object's own Transform, which is skipped, and
            // returns only active descendants by default.
            foreach (var childTransform in gameobject.GetComponentsInChildren<Transform>())
            {
                if (childTransform == gameobject.transform) continue;
                Object.Destroy(childTransform.gameObject);
            }
        }
        public static void ClearI2Loc(this GameObject obj) {
            Object[] localizeComponents = obj.GetComponentsInChildren<I2.Loc.Localize>();
            localizeComponents.DestroyAll();
        }
    }
}
