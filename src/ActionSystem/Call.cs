/*
 * Runs a delegate a fixed number of times, waiting for timeBetweenCalls of accumulated dt before
 * each call, and passes the interval times the count to Action as its duration, with no delay.
 */
using System;
using UnityEngine;

namespace ActionSystem
{
    // Calls a method # of times with some time between each call
    public class Call : Action
    {
        private System.Action m_toCall;
        private readonly uint m_timesToCall;
        private uint m_timesCalled;

        private readonly float m_timeBetweenCalls;
        private float m_timeWaitingCall;

        public Call(System.Action toCall, float timeBetweenCalls = 0, uint times = 1u, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType ease = Easing.EaseType.Linear)
           : base(timeBetweenCalls * times, 0, group, isBlock, ease)
        {
            m_timeBetweenCalls = timeBetweenCalls;
            m_toCall = toCall;
            m_timesToCall = times;
        }

        public override bool Execute(float dt)
        {
            m_timeWaitingCall += dt;

            // With interval 0.5 and times 3, a call fires each time the accumulated dt reaches
            // 0.5, and the third call ends the action. Time beyond the interval is dropped by the
            // reset to zero. The default interval of 0 calls on the first Execute.
            if (m_timeWaitingCall >= m_timeBetweenCalls)
            {
                m_toCall();
                m_timeWaitingCall = 0.0f;
                m_timesCalled++;
            }

            return m_timesCalled == m_timesToCall;
        }
    }
}
