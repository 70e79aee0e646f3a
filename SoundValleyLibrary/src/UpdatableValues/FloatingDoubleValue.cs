using System;
using System.Xml.Serialization;

using Helpers;

using SoundValleyLibrary.Common.Interfaces;

namespace SoundValleyLibrary.UpdatableValues
{
    /// <summary>
    /// This class describes floating value, which you can Update with some time step, and it will accordingly change it's value.
    /// It can't get lower, than Min value and greater, than Max value.
    /// Also, if Speed is equal to ZERO, then this value is CONSTANT.
    /// If Speed is not equal to ZERO, then this value is floating.
    /// You can, of course, use this for non-floating values too, you'll just need to set Speed to ZERO.
    /// </summary>
    [Serializable]
    public sealed class FloatingDoubleValue : IUpdatable
    {
        private double max;
        private double min;
        /// <summary>
        /// Stays 0 until Initialize picks a direction, then is always -1 or +1.
        /// </summary>
        private int sign;
        private double speed;
        private double value;

        public FloatingDoubleValue()
            : this(0, 0, 0, 0)
        {
        }

        public FloatingDoubleValue(double min, double max, double speed, double value)
        {
            this.min = min;
            this.max = max;
            // Negative speed is stored as its absolute value here, but the Speed setter turns a
            // negative value into 0.
            this.speed = Math.Abs(speed);
            this.value = value;
        }

        [XmlIgnore]
        public bool IsInitialized
        {
            get;
            private set;
        }

        [XmlAttribute]
        public double Max
        {
            get
            {
                return max;
            }
            set
            {
                max = value;
                IsInitialized = false;
            }
        }

        [XmlAttribute]
        public double Min
        {
            get
            {
                return min;
            }
            set
            {
                min = value;
                IsInitialized = false;
            }
        }

        [XmlIgnore]
        public double NextTargetValue
        {
            get;
            private set;
        }

        [XmlAttribute]
        public double Speed
        {
            get
            {
                return speed;
            }
            set
            {
                speed = value < 0 ? 0 : value;
                IsInitialized = false;
            }
        }

        [XmlAttribute]
        public double Value
        {
            get
            {
                return value;
            }
            set
            {
                double newValue = value;
                // Only clamped to [min, max] while floating; a constant value (speed 0) keeps
                // whatever is assigned. Min and max are not normalized here, so assigning Value
                // before Initialize clamps against the raw bounds.
                if (!Speed.DoublesAreEqual(0))
                {
                    newValue = newValue.Trim_Double(min, max);
                }

                this.value = newValue;

                // Any change to a setting forces Initialize to run again on the next Update.
                IsInitialized = false;
            }
        }

        public FloatingDoubleValue Clone()
        {
            return new FloatingDoubleValue(Min, Max, Speed, Value);
        }

        /// <summary>
        /// Swaps min and max if they are reversed, clamps the value, picks a direction and a first
        /// target. A zero speed leaves the value as it is.
        /// </summary>
        public void Initialize()
        {
            IsInitialized = true;
            MathHelper.NormalizeMinMax_Double(ref min, ref max);

            if (Speed.DoublesAreEqual(0))
            {
                return;
            }

            // Trimming value, if currently it's less, than min or greater, than max
            value = value.Trim_Double(min, max);

            // Choosing initial direction randomly: -1 or +1
            while (sign == 0)
            {
                // The random number is 0, 1 or 2, so the result is -1, 0 or +1; the loop repeats
                // until it gets a nonzero value.
                sign = MathHelper.GetRandomNext_Int(3) - 1;
            }

            if (min.DoublesAreEqual(max))
            {
                // if min == max, then there is no way to create new target value, because there is no random value between min and max in this case AT ALL
                // so, we will just set value into the middle of our values line
                value = min + (max - min)/2;
            }

            // Initializing NextTargetValue by calculating it the same way, as we were falling into it while Update function execution
            NextTargetValue = CalculateNextTargetValue();
        }

        public void Update(double deltaTime)
        {
            if (!IsInitialized)
            {
                Initialize();
            }

            if (Speed.DoublesAreEqual(0))
            {
                // No updating, no moving, just constant
                return;
            }

            // A step is speed * deltaTime. With speed 2 and deltaTime 0.5 the value moves by 1
            // toward its target, and the target clamps any overshoot.
            double newValue = value + Speed*deltaTime*sign;

            if (sign < 0) // going down, because sign is negative
            {
                if (newValue <= NextTargetValue)
                {
                    // Setting new value as target one, to not go below NextTargetValue
                    newValue = NextTargetValue;
                    value = newValue;

                    // Getting new target, as we just reached current one
                    NextTargetValue = CalculateNextTargetValue();
                }
            }
            else // going up, because sign is positive
            {
                if (newValue >= NextTargetValue)
                {
                    // Setting new value as target one, to not go over NextTargetValue
                    newValue = NextTargetValue;
                    value = newValue;

                    // Getting new target, as we just reached current one
                    NextTargetValue = CalculateNextTargetValue();
                }
            }

            value = newValue;
        }

        private double CalculateNextTargetValue()
        {
            // Change direction from minus to plus or from plus to minus
            sign *= -1;

            // Calculate free value line, on which our value could move later
            double valueLineLength;
            if (sign < 0)
            {
                // going down
                valueLineLength = value - min;
            }
            else
            {
                // going up
                valueLineLength = max - value;
            }

            // Travels between half and all of the free distance. With value 3, max 10 and
            // direction up, the distance is 7, so the target falls between 6.5 and 10.
            double randomValue = MathHelper.GetRandomNext_Double()*valueLineLength/2 + valueLineLength/2;

            return (value + randomValue*sign).Trim_Double(min, max);
        }
    }
}
