/*
 * Smooths a bursty stream by giving each enqueued item a scheduled release time about delayMs
 * after arrival, and releasing items only once they are due. Enqueue works under a lock. It trims
 * the queue, records the arrival, and advances the schedule by the average arrival interval. It
 * then clamps the schedule and steers it toward the target delay. Dequeue returns only the newest
 * due item and disposes the older ones it skips. Successful dequeues are spaced at least
 * minDequeuIntervalMs apart.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Util;

namespace Gardalor.Buffering
{
    public class DelayBuffer<T> : IDelayBuffer<T> where T : class, IReferencedData
    {
        public event Action Shrinked;
        /// <summary>
        /// This field is static in a generic class, so one counter is shared by all buffers with
        /// the same T. It counts every item discarded, whether by trimming or by Dequeue skipping.
        /// </summary>
        public static long ShrinkedCount;

        private readonly double _delayMs;
        private readonly int _maxQueueCount;
        private readonly ConcurrentQueue<DelayPair> _queue = new ConcurrentQueue<DelayPair>();
        private readonly object _enqueuLocker = new object();
        private DateTime? _lastDequedTime;

        private readonly DateTimeFlowStatistics _receiveStat = new DateTimeFlowStatistics(analyseWindowMs: 10000, analysePortions: 5);
        private readonly DoubleFlowStatistics _delayStat = new DoubleFlowStatistics(300);
        private readonly double _defaultAvgFramesIntervalMs;

        private readonly int _minDequeuIntervalMs;

        private class DelayPair
        {
            public readonly T Val;
            public readonly DateTime DequeueTime;

            public DelayPair(T val, DateTime dequeueTime)
            {
                Val = val;
                this.DequeueTime = dequeueTime;
            }
        }

        public DelayBuffer(double delayMs = 130, int maxQueueCount = 6, int minDequeuIntervalMs = 24, double defaultAvgFramesIntervalMs = 40)
        {
            if (delayMs < 0) throw new ArgumentOutOfRangeException("delayMs");
            if (maxQueueCount < 1) throw new ArgumentOutOfRangeException("maxQueueCount");

            _delayMs = delayMs;
            _maxQueueCount = maxQueueCount;
            _minDequeuIntervalMs = minDequeuIntervalMs;
            _defaultAvgFramesIntervalMs = defaultAvgFramesIntervalMs;
        }
        public void Enqueue(DateTime time, T val)
        {
            lock (_enqueuLocker)
            {
                // Only Enqueue adds items, so trimming before the add keeps the queue at most
                // maxQueueCount long.
                RemoveItemsIfQueueTooBig();
                _receiveStat.Add(time);
                CheckForLongNonEnqueuPeriod(time);

                // The first item is due delayMs after arrival. Later items are spaced from the
                // previous schedule by the measured average arrival interval, or by
                // defaultAvgFramesIntervalMs while that statistic is not actual.
                if (_lastDequedTime == null)
                    _lastDequedTime = time.AddMilliseconds(_delayMs);
                else
                {
                    if (!_receiveStat.IsStatisticsActual(5000))
                    {
                        _lastDequedTime = _lastDequedTime.Value.AddMilliseconds(_defaultAvgFramesIntervalMs);
                        _delayStat.Clear();
                    }
                    else
                    {
                        double mtmp = _receiveStat.Avg;
                        _lastDequedTime = _lastDequedTime.Value.AddMilliseconds(mtmp);
                    }
                }
                // Keeps the release between 0.1 and 1.5 times delayMs after arrival. With delayMs
                // 130, a schedule 250 ms ahead becomes 195 ms ahead, and one 5 ms ahead becomes 13
                // ms ahead.
                ArrangeLastDequedTime(time, _delayMs * 0.1, _delayMs * 1.5);

                double delay = (_lastDequedTime.Value - time).TotalMilliseconds;
                _delayStat.Add(delay);
                if (_delayStat.IsStatisticsActual(5000))
                {
                    // Moves the schedule halfway back toward the target. For example, an average
                    // delay of 150 ms against a target of 130 gives an offset of 20, so the
                    // release moves 10 ms earlier and the delay statistics restart.
                    double offset = _delayStat.Avg - _delayMs;
                    if (Math.Abs(offset) > 1)
                    {
                        _lastDequedTime = _lastDequedTime.Value.AddMilliseconds(-offset * 0.5);
                        ArrangeLastDequedTime(time, _delayMs * 0.1, _delayMs * 1.5);
                        _delayStat.Clear();
                    }
                }
                // The buffer stores its own referenced copy, so val stays with the caller, and the
                // buffer disposes any copy it drops.
                _queue.Enqueue(new DelayPair((T)val.CreateReferencedCopy(), _lastDequedTime.Value));
            }
        }

        public T Dequeue(DateTime time)
        {
            T res = null;

            // Drains every due item but keeps only the latest, disposing each one it replaces and
            // raising Shrinked. The returned item is no longer owned by the buffer.
            while (HasData(time))
            {
                DelayPair pair;
                if (!_queue.TryDequeue(out pair))
                    break;
                if (res != null)
                {
                    res.Dispose();
                    Interlocked.Increment(ref ShrinkedCount);
                    Shrinked?.Invoke();
                }
                res = pair.Val;
            }

            if (res != null)
                _successDequeueTime = time;

            return res;
        }

        public void ClearItems()
        {
            lock (_enqueuLocker)
            {
                DelayPair dp;
                while (_queue.TryDequeue(out dp))
                    dp.Val.Dispose();
                ClearStatisticsInternal();
            }
        }
        public void ClearStatistics()
        {
            lock (_enqueuLocker)
                ClearStatisticsInternal();
        }

        private void ArrangeLastDequedTime(DateTime time, double minDeltaMs, double maxDeltaMs)
        {
            if (_lastDequedTime == null) _lastDequedTime = time.AddMilliseconds(_delayMs);
            
            if ((_lastDequedTime.Value - time).TotalMilliseconds < minDeltaMs)
                _lastDequedTime = time.AddMilliseconds(minDeltaMs);
            if ((_lastDequedTime.Value - time).TotalMilliseconds > maxDeltaMs)
                _lastDequedTime = time.AddMilliseconds(maxDeltaMs);
        }

        private void ClearStatisticsInternal()
        {
            _receiveStat.Clear();
            _delayStat.Clear();
        }

        /// <summary>
        /// Once the queue reaches maxQueueCount, it is drained into a list. The newest item is
        /// disposed and dropped, and the rest are put back in their original order. The count is
        /// rechecked on the drained list because Dequeue removes items without the lock.
        /// </summary>
        private void RemoveItemsIfQueueTooBig()
        {
            if (_queue.Count < _maxQueueCount)
                return;
            var tempList = new List<DelayPair>();
            DelayPair dp;
            while (_queue.TryDequeue(out dp))
                tempList.Add(dp);
            if (tempList.Count >= _maxQueueCount)
            {
                var lastDp = tempList.Last();
                lastDp.Val.Dispose();
                tempList.Remove(lastDp);
                Interlocked.Increment(ref ShrinkedCount);
                Shrinked?.Invoke();
            }
            foreach (var pair in tempList)
                _queue.Enqueue(pair);
        }

        public bool HasData(DateTime time)
        {
            // Math.Abs applies the interval whether the clock moved forward or back. With the
            // default of 24 ms, a call 10 ms after a successful dequeue returns false.
            if (Math.Abs((time - _successDequeueTime).TotalMilliseconds) < _minDequeuIntervalMs)
                return false;
            DelayPair item;
            if (!_queue.TryPeek(out item))
                return false;
            var dtOffset = (item.DequeueTime - time).TotalMilliseconds;
            // An item due in the future is held only if it is due within
            // _qequeuAbnormalLongIntervalMs. An item due 30 ms ahead returns false, but one due
            // 2000 ms ahead counts as abnormal and returns true.
            if (dtOffset > 0 && dtOffset < _qequeuAbnormalLongIntervalMs)
                return false;
            return true;
        }

        private DateTime _successDequeueTime = DateTime.MinValue;
        private int _qequeuAbnormalLongIntervalMs = 1000;
        private void CheckForLongNonEnqueuPeriod(DateTime time)
        {
            if (_lastDequedTime == null)
                return;
            // An arrival a second or more from the schedule, in either direction, restarts
            // scheduling from this arrival and clears both statistics. Enqueue then still adds one
            // interval on top of time plus delayMs.
            if (Math.Abs((time - _lastDequedTime.Value).TotalMilliseconds) >= _qequeuAbnormalLongIntervalMs)
            {
                _lastDequedTime = time.AddMilliseconds(_delayMs);
                _successDequeueTime = DateTime.MinValue;
                _receiveStat.Clear();
                _delayStat.Clear();
            }
        }
    }
}
