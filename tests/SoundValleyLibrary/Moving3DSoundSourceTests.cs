/*
 * Tests for a moving 3D sound source driven by a recording engine. Source builds one with a
 * looping wind background, one song of exactly two tweets, a fixed X position and volume 0.5, then
 * loads sample settings, initializes it and sets master volume 0.8. Run advances it in steps of
 * 0.05 seconds. The tests read back what the engine recorded: played sounds, volumes, positions
 * and playing state.
 */
using System.Linq;
using SoundValleyLibrary.SoundSources;
using SoundValleyLibrary.SoundsSamples;
using SoundValleyLibrary.UpdatableValues;
using Xunit;

namespace SoundValley.Tests.SoundValleyLibrary
{
    public class Moving3DSoundSourceTests
    {
        private static Moving3DSoundSource Source(SoundFolders folders, RecordingEngine engine, double x, bool loud = false)
        {
            // Min and max of 2 pin the tweet count at two; a delay of 0.1 against 0.05 steps
            // allows a tweet at most every second update.
            var song = new SongSettingsData { MaxNumberOfTweets = 2, MinNumberOfTweets = 2, DelayBetweenTweets = 0.1, Loud = loud };
            song.TweetsShortFileNamesList.Add("tweet.ogg");
            var source = new Moving3DSoundSource
                {
                    BackgroundSoundSampleShortFileName = "wind.ogg",
                    DeadAreaRadius = 2,
                    PositionX = new FloatingDoubleValue(x, x, 0, x),
                    Volume = new FloatingDoubleValue { Value = 0.5 }
                };
            source.SongsList.Add(song);

            var manager = new SoundsSamplesManager(engine);
            manager.LoadSoundsSamplesSettings(folders.Sounds, false);
            source.Initialize(engine, manager);
            // MasterVolume is set after Initialize and becomes the 0.8 factor in the volumes
            // checked below.
            source.MasterVolume = 0.8;
            return source;
        }

        private static void Run(Moving3DSoundSource source, int updates)
        {
            for (int i = 0; i < updates; i++)
            {
                source.Update(0.05);
            }
        }

        [Fact]
        public void SourceLoopsBackgroundPlaysTimedTweetsAndSetsVolumeAndPosition()
        {
            using (var folders = new SoundFolders())
            {
                var engine = new RecordingEngine();
                Moving3DSoundSource source = Source(folders, engine, 1);

                // Ten updates cover 0.5 seconds, long enough for both tweets with a 0.1 delay
                // between them.
                Run(source, 10);

                int background = Assert.Single(engine.PlayedOf("wind.ogg"));
                Assert.True(engine.IsPlaying(background));
                Assert.Equal(2, engine.PlayedOf("tweet.ogg").Count);
                foreach (int id in engine.PlayedOf("tweet.ogg").Concat(new[] { background }))
                {
                    // Expected volume is 0.8 master times 0.9 times the source volume 0.5, which
                    // is 0.36. The 0.9 factor is expected from the source itself, beyond the two
                    // volumes this test sets.
                    Assert.Equal(0.8f * 0.9f * 0.5f, engine.Volumes[id], 5);
                    // X is 1 and the dead area radius is 2, yet the recorded position is 2 on X: a
                    // point inside the dead area is pushed out to its edge.
                    Assert.Equal(new[] { 2f, 0f, 0f }, engine.Positions[id]);
                }

                source.Mute = true;
                Run(source, 1);
                // Mute takes effect on the next Update, which drops the background volume to 0.
                Assert.Equal(0f, engine.Volumes[background]);

                source.StopPlayingAllSounds();
                Run(source, 1);
                Assert.False(engine.IsPlaying(background));
                // The update after stopping does not restart the background: wind.ogg still has a
                // single play record and is not playing.
                Assert.Single(engine.PlayedOf("wind.ogg"));
            }
        }

        [Fact]
        public void LoudSongsPlayOnlyWhenLoudSoundsAreAllowed()
        {
            using (var folders = new SoundFolders())
            {
                var engine = new RecordingEngine();
                Moving3DSoundSource source = Source(folders, engine, 5, true);
                // With a loud song and AllowLoudSounds off, four updates play no tweet; once loud
                // sounds are allowed, two more updates play exactly one.
                Run(source, 4);
                Assert.Empty(engine.PlayedOf("tweet.ogg"));

                source.AllowLoudSounds = true;
                Run(source, 2);
                Assert.Single(engine.PlayedOf("tweet.ogg"));
            }
        }

        [Fact]
        public void DeadAreaMovesOnlyPointsInsideItAndLeavesTheListenerPoint()
        {
            using (var folders = new SoundFolders())
            {
                var engine = new RecordingEngine();
                Run(Source(folders, engine, 3), 1);
                // X=3 lies outside radius 2, so every recorded position stays at 3.
                Assert.All(engine.Positions.Values, p => Assert.Equal(new[] { 3f, 0f, 0f }, p));

                engine.Positions.Clear();
                // X=0 is the listener point itself; the source then records no position at all, so
                // the cleared dictionary stays empty.
                Run(Source(folders, engine, 0), 1);
                Assert.Empty(engine.Positions);
            }
        }
    }
}
