/*
 * Keeps, for each concrete runtime type, the number of objects reported created minus those
 * reported disposed, and logs the new count at debug level. A subclass is counted apart from its
 * base.
 */
using System;
using System.Collections.Generic;

namespace ChemiSemSal.Services
{
    /// <summary>
    /// Counts the live objects of each tracked type and logs every change at debug level.
    /// </summary>
    internal static class ObjectsLifeTimeTracker
    {
        private static readonly Dictionary<Type, int> LiveObjects = new();

        public static void NotifyObjectCreated(object instance) => Change(instance, 1, "created");

        public static void NotifyObjectDisposed(object instance) => Change(instance, -1, "disposed");

        private static void Change(object instance, int delta, string what)
        {
            Type type = instance.GetType();
            int live;

            // The read-modify-write runs under the lock; logging runs after it with the value
            // taken inside, e.g. two live objects then one disposed logs "1 alive".
            lock (LiveObjects)
            {
                LiveObjects.TryGetValue(type, out live);
                live += delta;
                LiveObjects[type] = live;
            }

            LoggingService.Debug($"{type.Name} {what}; {live} alive.");
        }
    }
}
