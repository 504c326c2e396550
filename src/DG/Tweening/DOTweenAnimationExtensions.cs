using UnityEngine;

namespace DG.Tweening
{
    #region Classes and Enums

    /// <summary>
    /// Contains extensions that are optionally compiled based on DOTween's "Modules" setup
    /// </summary>
    public static class DOTweenAnimationExtensions
    {
        #region MODULE_PHYSICS

        /// <summary>
        /// Returns true if our source t is of type T or a subclass
        /// </summary>
        public static bool IsSameOrSubclassOf<T>(this UnityEngine.Component t)
        {
            // `is` returns false for a null t, and true for interfaces T implements as well as
            // base classes.
            return t is T;
        }

        #endregion

    }

    #endregion
}
