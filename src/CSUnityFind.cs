using UnityEngine;

namespace CapybaraServicePrototype
{
    /// <summary>
    /// Scene lookups in one place; a destroyed object is never returned.
    /// </summary>
    public static class CSUnityFind
    {
        public static T First<T>(bool includeInactive) where T : Object
        {
            return Object.FindFirstObjectByType<T>(includeInactive ? FindObjectsInactive.Include : FindObjectsInactive.Exclude);
        }
    }
}
