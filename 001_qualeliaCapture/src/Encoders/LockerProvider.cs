/*
 * Keeps one process-wide map from small integer ids to new lock objects, created lazily on first
 * use. Registering, removing and looking up ids all happen under one CLock on regLock.
 */
using System;
using System.Collections.Generic;

namespace qualelia.Capture.Encoders
{
    class LockerProvider
    {
        object regLock;
        Dictionary<int, Object> lockObjects;

        #region Static methods

        /// <summary>
        /// Hands out the lowest id not in use. With ids 0, 1 and 3 taken, the loop stops at 2, and
        /// after Unregister(1) the next call returns 1.
        /// </summary>
        public static int Register()
        {
            int lockId;
            using (CLock l = new CLock(Instance.regLock))
            {
                lockId = 0;
                while (Instance.lockObjects.ContainsKey(lockId))
                {
                    lockId++;
                }

                Instance.lockObjects[lockId] = new object();
            }
            return lockId;
        }

        public static void Unregister(int lockId)
        {
            using (CLock l = new CLock(Instance.regLock))
            {
                Instance.lockObjects.Remove(lockId);
            }
        }

        /// <summary>
        /// Returns null for an id that is not registered, since TryGetValue leaves locker at null.
        /// </summary>
        public static Object GetLocker(int lockId)
        {
            using (CLock l = new CLock(Instance.regLock))
            {
                Object locker = null;
                Instance.lockObjects.TryGetValue(lockId, out locker);
                return locker;
            }
        }

        #endregion

        #region Singleton

        static LockerProvider singleton;
        static readonly object singletonLock = new object();
        /// <summary>
        /// singletonLock makes creation happen once, even if several threads ask for the instance
        /// at the same moment.
        /// </summary>
        static LockerProvider Instance
        {
            get
            {
                lock (singletonLock)
                {
                    if (singleton == null)
                    {
                        singleton = new LockerProvider();
                    }
                    return singleton;
                }
            }
        }

        LockerProvider()
        {
            regLock = new object();
            lockObjects = new Dictionary<int, object>();
        }

        #endregion
    }
}
