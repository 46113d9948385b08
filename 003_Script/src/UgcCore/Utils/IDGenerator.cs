using System;

namespace UgcCore.Utils
{
    /// <summary>
    /// Ids for new levels and saved files, taken from the clock in milliseconds since 1970 UTC. An
    /// id is always greater than the one before, so two calls in the same millisecond still
    /// differ.
    /// </summary>
    public static class IDGenerator
    {
        private static readonly object locker = new object();
        private static long lastId;

        public static long GetId()
        {
            lock (locker)
            {
                long id = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                if (id <= lastId)
                {
                    id = lastId + 1;
                }

                lastId = id;
                return id;
            }
        }
    }
}
