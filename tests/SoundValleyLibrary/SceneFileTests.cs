/*
 * Round-trips a scene holding one moving source through XML as the base type SingleSceneBase. It
 * uses a uniquely named temp file and checks which values survive and which come back changed or
 * at another value.
 */
using System;
using System.IO;
using Helpers;
using SoundValleyLibrary.Scene;
using SoundValleyLibrary.SoundSources;
using SoundValleyLibrary.UpdatableValues;
using Xunit;

namespace SoundValley.Tests.SoundValleyLibrary
{
    public class SceneFileTests
    {
        [Fact]
        public void SceneWithMovingSourceRoundTripsAsSingleSceneBase()
        {
            var source = new Moving3DSoundSource
                {
                    Name = "bird",
                    BackgroundSoundSampleShortFileName = "wind.ogg",
                    NumberOfClones = 2,
                    DeadAreaRadius = -3,
                    DelayBetweenSongs = 4,
                    PositionX = new FloatingDoubleValue(-5, 5, 1, 2),
                    MasterVolume = 0.3
                };
            var song = new SongSettingsData { Name = "song", MaxNumberOfTweets = 3 };
            song.TweetsShortFileNamesList.Add("tweet.ogg");
            source.SongsList.Add(song);

            var scene = new SingleScene { Name = "Forest", Description = "Birds at dawn", NormalizationVolume = 0.5, MasterVolume = 0.2 };
            scene.Moving3DSoundSourcesList.Add(source);

            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".scn");
            SingleSceneBase read;
            try
            {
                SerializeHelper.SerializeToXMLFile<SingleSceneBase>(scene, fileName);
                read = SerializeHelper.DeserializeFromXMLFile<SingleSceneBase>(fileName);
            }
            finally
            {
                // The temp file is removed even if serializing or reading throws; the assertions
                // then work only on the object that was read.
                File.Delete(fileName);
            }

            Assert.IsType<SingleScene>(read);
            // MasterVolume comes back as 1.0 although 0.2 was set, while Name, Description and
            // NormalizationVolume are kept, so the scene's master volume is not restored from the
            // file.
            Assert.Equal(new object[] { "Forest", "Birds at dawn", 0.5, 1.0, true }, new object[] { read.Name, read.Description, read.NormalizationVolume, read.MasterVolume, read.Enabled });

            var readSource = Assert.IsType<Moving3DSoundSource>(Assert.Single(read.Moving3DSoundSourcesList));
            // DeadAreaRadius -3 reads back as 0, so a negative radius ends up as zero;
            // NumberOfClones is compared as a byte because that is its type.
            Assert.Equal(new object[] { "bird", "wind.ogg", (byte)2, 0.0, 4.0 },
                         new object[] { readSource.Name, readSource.BackgroundSoundSampleShortFileName, readSource.NumberOfClones, readSource.DeadAreaRadius, readSource.DelayBetweenSongs });
            Assert.Equal(new[] { -5.0, 5.0, 1.0, 2.0 }, new[] { readSource.PositionX.Min, readSource.PositionX.Max, readSource.PositionX.Speed, readSource.PositionX.Value });
            // The source's MasterVolume of 0.3 and its Volume both read back as 1.0, so neither is
            // taken from the file.
            Assert.Equal(new[] { 1.0, 1.0 }, new[] { readSource.MasterVolume, readSource.Volume.Value });
            SongSettingsData readSong = Assert.Single(readSource.SongsList);
            Assert.Equal(3, readSong.MaxNumberOfTweets);
            Assert.Equal(new[] { "tweet.ogg" }, readSong.TweetsShortFileNamesList);
        }
    }
}
