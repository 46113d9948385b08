/*
 * Base class for boss trigger checks. The constructor stores the boss and its data, and subclasses
 * implement Start and Stop. Subclasses call DispatchTriggerEvent, which invokes the subscribers
 * and then removes them all, so each subscription fires at most once.
 */
using System;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;

namespace Script.World.Controller.Boss.Trigger
{
    public abstract class BossTriggerCheckBase
    {
        protected BossBlockData _data;
        protected BossBlock _boss;
        
        public event Action TriggerEvent;

        protected BossTriggerCheckBase(BossBlock boss)
        {
            _boss = boss;
            _data = boss.GetBossBlockData();
        }

        protected void DispatchTriggerEvent()
        {
            TriggerEvent?.Invoke();
            TriggerEvent = null;
        }

        public abstract void Start();

        public abstract void Stop();
    }
}
