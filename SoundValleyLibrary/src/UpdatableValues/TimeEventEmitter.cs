using System;
using System.Collections.Generic;
using System.Linq;
using Helpers;
using SoundValleyLibrary.Common.Interfaces;

namespace SoundValleyLibrary.UpdatableValues
{
    /// <summary>
    /// Turns elapsed time into an alternating timeline: a random initial wait, then each event's
    /// duration separated by fixed gaps.
    /// </summary>
    public sealed class TimeEventEmitter : IUpdatable
    {
        private readonly List<Double> _eventsTimesList = new List<Double>();

        private Double _currentTime;
        private Int32 _lastTimeIntervalIndex;

        /// <summary>
        /// Initializes a new instance of the TimeEventEmitter class.
        /// </summary>
        /// <param name="delayBetweenSeries">delay between restarts of the series</param>
        /// <param name="delayBetweenEvents">delay between different events</param>
        /// <param name="eventsDurations">just times series events are 
        ///     "located" within (in events emitter update coordinates system)</param>
        /// <param name="recurrentSeries">should series be recurrent</param>
        public TimeEventEmitter(Double delayBetweenSeries, Double delayBetweenEvents,
                                Double[] eventsDurations, Boolean recurrentSeries)
        {
            ExceptionHelper.ThrowIfLess_Double(delayBetweenSeries, 0, "delayBetweenSeries");
            ExceptionHelper.ThrowIfLess_Double(delayBetweenEvents, 0, "delayBetweenEvents");
            ExceptionHelper.ThrowIfNull(eventsDurations, "eventsDurations");

            // Zero-length events would make event and gap boundaries coincide, so they are
            // rejected.
            if (eventsDurations.Any(v => v <= 0))
            {
                throw new ArgumentException("At least one of the eventsDurations[] array elements <=0.", "eventsDurations");
            }

            DelayBetweenSeries = delayBetweenSeries;
            DelayBetweenEvents = delayBetweenEvents;
            EventsDurations = eventsDurations;
            RecurrentSeries = recurrentSeries;

            ResetSeries();
        }

        /// <summary>
        /// Returns 0-based index of currently updating in game time event.
        /// If not update or isn't one of events - returns -1.
        /// </summary>
        public Int32 CurrentSetEventIndex { get; private set; }

        public Double CurrentTime
        {
            get { return _currentTime; }
        }

        /// <summary>
        /// Delay between events [seconds]
        /// </summary>
        public Double DelayBetweenEvents { get; private set; }

        /// <summary>
        /// Delay between different event series
        /// </summary>
        public Double DelayBetweenSeries { get; private set; }

        /// <summary>
        /// Events durations in seconds
        /// </summary>
        public Double[] EventsDurations { get; private set; }

        public List<Double> EventsTimesList
        {
            get { return _eventsTimesList; }
        }

        public Boolean IsSeriesOver { get; private set; }

        /// <summary>
        /// Does it play again?
        /// </summary>
        public Boolean RecurrentSeries { get; private set; }

        /// <summary>
        /// Property returns maximum(overall) time of this events series.
        /// </summary>
        public Double SeriesMaxTime
        {
            // Upper bound because the initial wait is a random fraction of DelayBetweenSeries;
            // e.g. delay 5, gap 1, durations 2 and 3 gives 5 + 1 + 5 = 11.
            get { return DelayBetweenSeries + DelayBetweenEvents*Math.Max(EventsDurations.Length - 1, 0) + EventsDurations.Sum(); }
        }

        public void Update(Double deltaTime)
        {
            ExceptionHelper.ThrowIfLess_Double(deltaTime, 0, "deltaTime");

            if (!RecurrentSeries && IsSeriesOver)
                return;

            _currentTime += deltaTime;

            // At most one boundary is crossed per call, so a large deltaTime advances only one
            // interval.
            if (_lastTimeIntervalIndex + 1 < _eventsTimesList.Count &&
                _currentTime >= _eventsTimesList[_lastTimeIntervalIndex + 1])
            {
                _lastTimeIntervalIndex++;
                // Time snaps to the boundary, dropping any overshoot so the next interval gets its
                // full length.
                _currentTime = _eventsTimesList[_lastTimeIntervalIndex];

                // Odd boundary indices start events: index 1 is event 0, 3 is event 1; even ones
                // start gaps.
                if (!MathHelper.ValueIsEven_Int(_lastTimeIntervalIndex))
                {
                    CurrentSetEventIndex = (_lastTimeIntervalIndex - 1)/2;
                }
                else
                {
                    CurrentSetEventIndex = -1;
                }
            }

            // With an empty durations array the list is [0, wait], so the series ends without any
            // event.
            if (_currentTime >= _eventsTimesList.Last())
            {
                if (RecurrentSeries)
                {
                    ResetSeries();
                }
                else
                {
                    CurrentSetEventIndex = -1;
                    IsSeriesOver = true;
                }
            }
        }

        private void RecalculateEventTime()
        {
            _eventsTimesList.Clear();
            var curTime = 0.0;
            _eventsTimesList.Add(curTime);

            // Random wait in [0..DelayBetweenSeries) before the first event.
            curTime += MathHelper.GetRandomNext_Double()*DelayBetweenSeries;
            _eventsTimesList.Add(curTime);

            for (var i = 0; i < EventsDurations.Length; i++)
            {
                curTime += EventsDurations[i];
                _eventsTimesList.Add(curTime);

                curTime += DelayBetweenEvents;
                _eventsTimesList.Add(curTime);
            }

            // Drops the trailing gap so the series ends right after the last event.
            if (EventsDurations.Length > 0)
                _eventsTimesList.RemoveAt(_eventsTimesList.Count - 1);
        }

        private void ResetSeries()
        {
            CurrentSetEventIndex = -1;
            IsSeriesOver = false;
            _currentTime = 0;
            _lastTimeIntervalIndex = 0;
            RecalculateEventTime();
        }
    }
}
