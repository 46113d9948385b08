/*
 * Keeps two static multicast delegates of float handlers, one for frame updates and one for fixed
 * updates, that other code joins and leaves. OnUpdate or OnFixedUpdate passes the given time step
 * to each subscribed handler in subscription order.
 */
namespace UgcCore.TimerCore
{
    using System;

    public static class Timer
    {
        /// <summary>
        /// Seeded with an empty private handler that no caller can remove, so Invoke never meets a
        /// null delegate even after every subscriber has left.
        /// </summary>
        private static Action<float> Update = UpdateHandler;
        private static Action<float> FixedUpdate = FixedHandler;

        public static void AddUpdateEvent(Action<float> handler)
        {
            if (handler != null) 
                Update += handler;
        }

        public static void RemoveUpdateEvent(Action<float> handler)
        {
            if (handler != null)
                Update -= handler;
        }

        public static void AddFixedUpdateEvent(Action<float> handler)
        {
            if (handler != null)
                FixedUpdate += handler;
        }

        public static void RemoveFixedUpdateEvent(Action<float> handler)
        {
            if (handler != null)
                FixedUpdate -= handler;
        }

        private static void PrintAllMethods()
        {
            string str = "";
            foreach (var d in FixedUpdate.GetInvocationList())
            {
                str += d.Method.Name + " ";
            }
        }

        internal static void OnUpdate(float deltaTime)
        {
            // Delegates are immutable, so a handler that unsubscribes during this call, as
            // TimerDelay does, still lets the rest of this round run.
            Update.Invoke(deltaTime);
        }

        internal static void OnFixedUpdate(float fixedDeltaTime)
        {
            FixedUpdate.Invoke(fixedDeltaTime);
        }

        private static void FixedHandler(float deltaTime)
        {
        }

        private static void UpdateHandler(float deltaTime)
        {
        }
    }
}
