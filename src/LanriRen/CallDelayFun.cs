/*
 * Tick-driven timers: a DelayTimer adds up the dt it is given and runs its action once its
 * interval is exceeded, either a fixed number of times or forever when count is -1. CallDelayFun
 * holds the live timers and advances them all in Update. The static Call routes through Instance,
 * so it works only while an owner has assigned it.
 */
using System;
using System.Collections.Generic;

namespace LanriRen
{
    public class CallDelayFun
    {
        public List<DelayTimer> DelayTimerList = new List<DelayTimer>();
        public static CallDelayFun Instance;

        public static DelayTimer Call(float interval, Action expireAction, int count = 1)
        {
            return Instance.DelayCall(interval, expireAction, count);
        }

        public DelayTimer DelayCall(float interval, Action expireAction, int count = 1)
        {
            var timer = new DelayTimer(interval, expireAction, count);
            AddTimer(timer);
            return timer;
        }

        public void AddTimer(DelayTimer timer)
        {
            DelayTimerList.Add(timer);
        }

        public void Clear()
        {
            DelayTimerList.Clear();
        }

        public void Update(float dt)
        {
            // Walks backwards so removing a finished timer does not shift the unvisited ones;
            // timers added by a callback land past i and first tick on the next Update.
            for (var i = DelayTimerList.Count - 1; i >= 0; i--)
            {
                DelayTimerList[i].Update(dt);
                // A callback may call Clear and shrink the list, which would make the index
                // overrun; the rest of this pass is skipped.
                if (i >= DelayTimerList.Count) return;
                if (!DelayTimerList[i].IsEnd) continue;
                DelayTimerList.Remove(DelayTimerList[i]);
            }
        }
    }
    public class DelayTimer
    {
        public Action EndAction = null;
        public bool IsLoop = false;

        private float _nowTime;
        private readonly float _intervalTime;
        private readonly int _mTargetCount;
        private int _mNowCount;
        public bool IsEnd;

        public DelayTimer(float interval, Action expireAction, int count = 1)
        {
            EndAction = expireAction;
            // With a count of -1, Update never advances _mNowCount, so Expire always resets the
            // timer instead of ending it.
            if (count == -1) IsLoop = true;
            _mTargetCount = count;
            _intervalTime = interval;
            _nowTime = 0;
            IsEnd = false;
        }

        public void Update(float dt)
        {
            if (IsEnd) return;
            _nowTime += dt;
            // The test is strictly greater: with interval 3 and dt 1, the action fires on the
            // fourth tick, when the total reaches 4.
            if (_nowTime > _intervalTime)
            {
                if (!IsLoop)
                {
                    _mNowCount++;
                }
                Expire();
            }
        }

        public void Expire()
        {
            // Ending is decided before the action runs, so a callback that reads IsEnd sees the
            // final state; exceptions from the action are swallowed here but not in Stop.
            if (!IsLoop && _mNowCount >= _mTargetCount)
            {
                IsEnd = true;
            }
            else _nowTime = 0;
            try
            {
                EndAction?.Invoke();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public void Stop(bool invokeEndAction = false)
        {
            // Stop only flags the timer; CallDelayFun removes it on its next Update, and the end
            // action runs here only when asked.
            if (IsEnd) return;
            if (invokeEndAction)
            {
                EndAction?.Invoke();
            }
            IsEnd = true;
        }

        public void Reset()
        {
            _nowTime = 0;
            _mNowCount = 0;
        }
    }
}
