/*
 * Tests for SongSettingsData setters that clamp or reorder values, and for Clone, which gives the
 * copy its own tweet list.
 */
using SoundValleyLibrary.SoundSources;
using Xunit;

namespace SoundValley.Tests.SoundValleyLibrary
{
    public class SongSettingsDataTests
    {
        [Fact]
        public void SettersKeepValuesInRangeAndCloneOwnsItsList()
        {
            // Negative delay and minimum become 0, and a maximum of 0 becomes 1.
            var song = new SongSettingsData { Name = "song", DelayBetweenTweets = -2, MinNumberOfTweets = -1, MaxNumberOfTweets = 0, Loud = true };
            Assert.Equal(0, song.DelayBetweenTweets);
            Assert.Equal(0, song.MinNumberOfTweets);
            Assert.Equal(1, song.MaxNumberOfTweets);

            song.TweetsShortFileNamesList.Add("a.ogg");
            // Adding to the clone's list leaves the original with its single entry.
            SongSettingsData clone = song.Clone();
            clone.TweetsShortFileNamesList.Add("b.ogg");
            Assert.Single(song.TweetsShortFileNamesList);
            Assert.Equal(new[] { "a.ogg", "b.ogg" }, clone.TweetsShortFileNamesList);
            Assert.Equal("song", clone.Name);
            Assert.True(clone.Loud);
            Assert.True(clone.Enabled);
        }

        [Fact]
        public void CountsSwapWhenMinPassesMaxSoTheOrderOfSettingMatters()
        {
            // The two initializers use the same values in opposite order and end with different
            // pairs, so the result depends on which setter runs last.
            var song = new SongSettingsData { MinNumberOfTweets = 5, MaxNumberOfTweets = 3 };
            Assert.Equal(1, song.MinNumberOfTweets);
            Assert.Equal(3, song.MaxNumberOfTweets);

            var other = new SongSettingsData { MaxNumberOfTweets = 3, MinNumberOfTweets = 5 };
            Assert.Equal(3, other.MinNumberOfTweets);
            Assert.Equal(5, other.MaxNumberOfTweets);

            // Cloning a song whose list is null gives the clone an empty list.
            song.TweetsShortFileNamesList = null;
            Assert.Empty(song.Clone().TweetsShortFileNamesList);
        }
    }
}
