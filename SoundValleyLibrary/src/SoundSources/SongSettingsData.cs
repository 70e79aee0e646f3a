/*
 * Holds the settings of one song: the tweet samples it uses, a minimum and maximum tweet count,
 * the delay between tweets, and its enabled and loud flags. These are stored as XML attributes,
 * and the samples are stored as SampleShortFileName items. Setters clamp their input, and Clone
 * produces an independent copy.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Helpers;

namespace SoundValleyLibrary.SoundSources
{
    [Serializable]
    public sealed class SongSettingsData
    {
        private double delayBetweenTweets;
        private int maxNumberOfTweets = 1;
        private int minNumberOfTweets = 1;

        /// <summary>
        /// New songs start enabled with an empty, non-null sample list, and Loud starts false.
        /// </summary>
        public SongSettingsData()
        {
            Enabled = true;
            TweetsShortFileNamesList = new List<string>();
        }

        [XmlAttribute]
        public double DelayBetweenTweets
        {
            get
            {
                return delayBetweenTweets;
            }
            set
            {
                // Negative delays become 0; for example, -2.5 is stored as 0.
                delayBetweenTweets = value < 0 ? 0 : value;
            }
        }

        [XmlAttribute]
        public bool Enabled
        {
            get;
            set;
        }

        [XmlAttribute]
        public bool Loud
        {
            get;
            set;
        }

        [XmlAttribute]
        public int MaxNumberOfTweets
        {
            get
            {
                return maxNumberOfTweets;
            }
            set
            {
                // Max never drops below 1, while Min may be 0. After clamping, both fields go by
                // reference to the helper, so setting one can change the other.
                maxNumberOfTweets = value < 1 ? 1 : value;
                MathHelper.NormalizeMinMax_Int(ref minNumberOfTweets, ref maxNumberOfTweets);
            }
        }

        [XmlAttribute]
        public int MinNumberOfTweets
        {
            get
            {
                return minNumberOfTweets;
            }
            set
            {
                minNumberOfTweets = value < 0 ? 0 : value;
                MathHelper.NormalizeMinMax_Int(ref minNumberOfTweets, ref maxNumberOfTweets);
            }
        }

        [XmlAttribute]
        public string Name
        {
            get;
            set;
        }

        [XmlArrayItem("SampleShortFileName")]
        public List<string> TweetsShortFileNamesList
        {
            get;
            set;
        }

        public SongSettingsData Clone()
        {
            var newList = new List<string>();
            if (TweetsShortFileNamesList != null)
            {
                TweetsShortFileNamesList.ForEach(newList.Add);
            }

            // The initializer goes through the clamping setters in order. Starting from the
            // defaults of 1 and 1, copying Max 5 and then Min 3 leaves 3 and 5. A null source list
            // becomes an empty one, and the clone's list is a separate copy.
            return new SongSettingsData
                   {
                       Name = Name,
                       Enabled = Enabled,
                       DelayBetweenTweets = delayBetweenTweets,
                       Loud = Loud,
                       MaxNumberOfTweets = maxNumberOfTweets,
                       MinNumberOfTweets = minNumberOfTweets,
                       TweetsShortFileNamesList = newList
                   };
        }
    }
}
