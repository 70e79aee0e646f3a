/*
 * Tests for two time-driven values updated by elapsed seconds: FloatingDoubleValue, which drifts
 * between Min and Max toward random targets at a given speed, and TimeEventEmitter, which turns an
 * initial wait and a list of gaps into event times and reports which event is current as time
 * passes. The checks cover bounds, speed zero, reversed or equal bounds, argument validation and
 * the end or restart of an event series.
 */
using System;
using System.Collections.Generic;
using SoundValleyLibrary.UpdatableValues;
using Xunit;

namespace SoundValley.Tests.SoundValleyLibrary
{
    public class FloatingDoubleValueTests
    {
        [Fact]
        public void ValueDriftsWithinBoundsAndIsConstantAtSpeedZero()
        {
            // Arguments run min, max, speed, value, as the later checks on Speed, Min, Max and
            // Value show.
            var floating = new FloatingDoubleValue(2, 4, 1, 3);
            var seen = new HashSet<double>();
            for (int i = 0; i < 200; i++)
            {
                floating.Update(0.1);
                Assert.InRange(floating.Value, 2.0, 4.0);
                seen.Add(floating.Value);
            }
            // 200 updates of 0.1 s give 20 s of drift; more than 10 distinct values shows the
            // value moves rather than sticking at a bound.
            Assert.True(seen.Count > 10);

            // Speed is left at zero here, so the value 7 outside 0..1 is accepted and Update never
            // moves it.
            var constant = new FloatingDoubleValue { Min = 0, Max = 1, Value = 7 };
            for (int i = 0; i < 10; i++)
            {
                constant.Update(1);
            }
            Assert.Equal(7, constant.Value);
        }

        [Fact]
        public void InitializeOrdersBoundsClampsAndCentresEqualBounds()
        {
            // Min 5 and max 1 are swapped by Initialize, and the value 9 is clamped to the new Max
            // 5.
            var reversed = new FloatingDoubleValue(5, 1, 2, 9);
            reversed.Initialize();
            Assert.Equal(1, reversed.Min);
            Assert.Equal(5, reversed.Max);
            Assert.Equal(5, reversed.Value);
            Assert.InRange(reversed.NextTargetValue, 1.0, 5.0);

            // With Min equal to Max, one update moves the value 0 straight to 3.
            var flat = new FloatingDoubleValue(3, 3, 1, 0);
            flat.Update(1);
            Assert.Equal(3, flat.Value);
        }

        [Fact]
        public void SpeedSetterZeroesNegativesAndValueClampsOnlyWhileFloating()
        {
            var value = new FloatingDoubleValue(0, 1, -2, 0);
            // The constructor stores the magnitude of -2, whereas the setter below turns -3 into
            // 0.
            Assert.Equal(2, value.Speed);
            // 5 is clamped to Max 1 only because speed is non-zero; at speed 0 the same assignment
            // keeps 5.
            value.Value = 5;
            Assert.Equal(1, value.Value);
            value.Speed = -3;
            Assert.Equal(0, value.Speed);
            value.Value = 5;
            Assert.Equal(5, value.Value);
        }
    }

    public class TimeEventEmitterTests
    {
        [Fact]
        public void EventsFollowTheWaitSeparatedByGapsUntilTheSeriesEnds()
        {
            var emitter = new TimeEventEmitter(0, 1, new[] { 2.0, 3.0 }, false);
            // The list and SeriesMaxTime 6 are fixed because a zero delay leaves no random part.
            Assert.Equal(new[] { 0.0, 0.0, 2.0, 3.0, 6.0 }, emitter.EventsTimesList);
            Assert.Equal(6, emitter.SeriesMaxTime);

            var indices = new List<int>();
            // Cumulative times 0.5, 1.5, 2.5, 3, 3.5, 5.5, 6.5 give the expected indices 0, 0, -1,
            // -1, 1, 1, -1; the last passes SeriesMaxTime 6, ending the series.
            foreach (double delta in new[] { 0.5, 1.0, 1.0, 0.5, 0.5, 2.0, 1.0 })
            {
                emitter.Update(delta);
                indices.Add(emitter.CurrentSetEventIndex);
            }

            Assert.Equal(new[] { 0, 0, -1, -1, 1, 1, -1 }, indices);
            Assert.True(emitter.IsSeriesOver);
            // Once over, a non-recurrent series stays at -1 however much time is added.
            emitter.Update(10);
            Assert.Equal(-1, emitter.CurrentSetEventIndex);
        }

        [Fact]
        public void RecurrentSeriesStartsAgainAndInitialWaitStaysWithinDelay()
        {
            var emitter = new TimeEventEmitter(4, 0, new[] { 1.0 }, true);
            // Index 1 holds the randomly drawn initial wait, which must stay within the delay 4.
            Assert.InRange(emitter.EventsTimesList[1], 0.0, 4.0);
            Assert.Equal(5, emitter.SeriesMaxTime);

            emitter.Update(4);
            Assert.Equal(0, emitter.CurrentSetEventIndex);
            // Reaching SeriesMaxTime 5 restarts a recurrent series: time returns to 0 and no event
            // is current.
            emitter.Update(1);
            Assert.False(emitter.IsSeriesOver);
            Assert.Equal(-1, emitter.CurrentSetEventIndex);
            Assert.Equal(0, emitter.CurrentTime);
        }

        [Fact]
        public void InvalidArgumentsAreRejected()
        {
            Assert.Throws<ArgumentException>(() => new TimeEventEmitter(-1, 0, new[] { 1.0 }, false));
            // A zero gap is rejected like a negative delay, and a negative update delta below also
            // throws.
            Assert.Throws<ArgumentException>(() => new TimeEventEmitter(0, 0, new[] { 1.0, 0.0 }, false));
            Assert.Throws<ArgumentException>(() => new TimeEventEmitter(0, 0, new[] { 1.0 }, false).Update(-0.1));
        }

        [Fact]
        public void EmptySeriesEndsAfterTheWait()
        {
            // With no gaps, a single 0.1 s update already ends the series with no current event.
            var emitter = new TimeEventEmitter(0, 1, new double[0], false);
            emitter.Update(0.1);
            Assert.True(emitter.IsSeriesOver);
            Assert.Equal(-1, emitter.CurrentSetEventIndex);
        }
    }
}
