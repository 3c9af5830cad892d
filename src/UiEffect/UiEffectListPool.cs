using System.Collections.Generic;
using UnityEngine.Events;

namespace UiEffect
{
    /// <summary>
    ///     List Pool.
    /// </summary>
    public static class UiEffectListPool<T>
    {
        /// <summary>
        ///     Get new list.
        /// </summary>
        public static List<T> Get()
        {
            return s_ListPool.Get();
        }

        /// <summary>
        ///     Release list.
        /// </summary>
        public static void Release(List<T> toRelease)
        {
            s_ListPool.Release(toRelease);
        }

        /// <summary>
        /// Nothing runs on get, and lists are cleared on release. A released list must not be used
        /// again, since Get may hand it out.
        /// </summary>
        private static readonly UiEffectObjectPool<List<T>> s_ListPool = new UiEffectObjectPool<List<T>>(null, l => l.Clear());
    }
}
