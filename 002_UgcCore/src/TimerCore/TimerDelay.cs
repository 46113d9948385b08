using UnityEngine;

namespace UgcCore.TimerCore
{
    using System;

    /// <summary>
    /// Runs a callback once after a delay. Start subscribes OnUpdate to Timer's frame or
    /// fixed-update event, and each tick subtracts the step from LeftTime. Once LeftTime has
    /// reached zero, the next tick runs Callback and Stop unsubscribes.
    /// </summary>
    public class TimerDelay
    {
        public float DelayTime { get; private set; } = 0;
        Action Callback;
        public object[] Params { get; private set; }
        public float LeftTime { get; private set; } = 0;
        bool _useUpdate = false;
        public bool IsStart { get; private set; } = false;

        public TimerDelay(float delayTime, Action callback, bool useUpdate=false,params object[] param)
        {
            // Negative delays are clamped to zero, which fires on the first tick.
            DelayTime = Mathf.Max(0, delayTime);
            Callback = callback;
            _useUpdate = useUpdate;
            this.Params = param;
        }

        public void Reset(float delayTime, Action callback, params object[] param)
        {
            // Stopping first drops any subscription. Reset keeps _useUpdate and does not restart,
            // so Start must be called again.
            this.Stop();
            DelayTime = Mathf.Max(0, delayTime);
            Callback = callback;
            Params = param;
        }

        public void Start()
        {
            // The guard prevents a second subscription while the delay is running.
            if (IsStart) return;

            IsStart = true;
            LeftTime = DelayTime;

            if(_useUpdate){
                Timer.AddUpdateEvent(OnUpdate);
            }
            else{
                Timer.AddFixedUpdateEvent(OnUpdate);
            }

        }

        void OnUpdate(float time)
        {
            // Example: DelayTime 0.05 with 0.02 steps goes to 0.03, then 0.01, then -0.01, and the
            // callback runs on the fourth tick.
            if (LeftTime <= 0)
            {
                LeftTime = 0;
                Exec();
                Stop();
            }
            else
                LeftTime -= time;
        }

        public void Stop()
        {
            IsStart = false;
            // Removal works with a fresh method-group delegate because delegates compare by target
            // and method; removing one that is not subscribed does nothing.
            if (_useUpdate)
            {
                Timer.RemoveUpdateEvent(OnUpdate);
            }
            else
            {
                Timer.RemoveFixedUpdateEvent(OnUpdate);
            }
        }

        void Exec()
        {
            Callback?.Invoke();
        }
    }
}
