/*
 * Pausable clock that runs delegates once after a delay, or repeatedly every Delta until Delay
 * passes. Its time advances only in unpaused Update calls, so delays count unpaused time.
 * Registrate returns an id that Cancel accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;

namespace Assets._Scripts.Game
{
    class Schedule: MonoBehaviour, IPauseble
    {
	    /// <summary>
	    /// Delay is an absolute deadline on _time; a negative Delta marks a one-shot; Tick is the
	    /// next repeat time.
	    /// </summary>
	    private class ScheduleTime
	    {
		    public float Delay;
		    public float Delta;
		    public float Tick;
	    }

	    private float _time;
        public float Time
        {
            get { return _time; }
        }

        private readonly Dictionary<ScheduleTime, Delegate> _schedule = new Dictionary<ScheduleTime, Delegate>();
        private readonly Dictionary<int, ScheduleTime> _scheduleIds = new Dictionary<int, ScheduleTime>();

        public int Registrate(float delay, Delegate @delegate)
        {
            var st = new ScheduleTime()
            {
                Delay = delay + _time,
				Delta = -1
            };
            var id = st.GetHashCode();
            _scheduleIds.Add(id, st);
            _schedule.Add(st, @delegate);
            return id;
        }

		/// <summary>
		/// Example: at _time 0, delay 3 and delta 1 fire near 1, 2 and 3, the last call followed by
		/// removal in the same pass.
		/// </summary>
		public int Registrate(float delay, float delta, Delegate @delegate)
		{
			var st = new ScheduleTime()
			{
				Delay = delay + _time,
				Delta = delta,
				Tick = delta + _time
			};
			var id = st.GetHashCode();
			_scheduleIds.Add(id, st);
			_schedule.Add(st, @delegate);
			return id;
        }

        public void Cancel(int id)
        {
            // Unknown or already finished ids are ignored.
            if (!_scheduleIds.ContainsKey(id))
                return;

            _schedule.Remove(_scheduleIds[id]);
            _scheduleIds.Remove(id);
        }

        private bool _isPause;

        public void Pause()
        {
            _isPause = true;
        }

        public void Restore()
        {
            _isPause = false;
        }

        void Update()
	    {
		    if (_isPause) return;

	        _time += UnityEngine.Time.deltaTime;

		    // Iterates a snapshot so callbacks may register or cancel; entries cancelled earlier
		    // in the pass are skipped. DynamicInvoke passes no arguments, so delegates must take
		    // none.
		    foreach (var pair in _schedule.ToList())
		    {
			    if (!_schedule.ContainsKey(pair.Key)) continue;
			    if (pair.Key.Delta < 0)
			    {
				    if (_time >= pair.Key.Delay)
				    {
					    if (pair.Value != null)
						    pair.Value.DynamicInvoke();

					    _schedule.Remove(pair.Key);
					    _scheduleIds.Remove(pair.Key.GetHashCode());
				    }
			    }
			    else
			    {
				    if (pair.Key.Tick <= _time)
				    {
					    pair.Value.DynamicInvoke();
					    pair.Key.Tick = _time + pair.Key.Delta;
				    }
				    if (_time >= pair.Key.Delay)
				    {
					    _schedule.Remove(pair.Key);
					    _scheduleIds.Remove(pair.Key.GetHashCode());
				    }
				}
		    }
	    }
    }
}
