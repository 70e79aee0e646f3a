/*
 * Tests for SingleSceneBase read from forest.scn. They cover initialization of sources and their
 * clones, scene settings passed down to sources, playback on a recording engine, error reporting
 * when a source fails, disabled scenes, and volume clamping. ReadForest deserializes a fresh scene
 * on each call, and Samples loads the sample settings.
 */
using System;
using System.IO;
using System.Linq;
using Helpers;
using SoundValleyLibrary.Scene;
using SoundValleyLibrary.SoundSources;
using SoundValleyLibrary.SoundsSamples;
using Xunit;

namespace SoundValley.Tests.SoundValleyLibrary
{
    public class SingleSceneTests
    {
        private static SingleSceneBase ReadForest(SoundFolders folders)
        {
            return SerializeHelper.DeserializeFromXMLFile<SingleSceneBase>(Path.Combine(folders.Scenes, "forest.scn"));
        }

        private static SoundsSamplesManager Samples(SoundFolders folders)
        {
            var manager = new SoundsSamplesManager(SoundFolders.Engine());
            manager.LoadSoundsSamplesSettings(folders.Sounds, false);
            return manager;
        }

        [Fact]
        public void SceneInitializesSourcesAndClonesAndPassesItsSettings()
        {
            using (var folders = new SoundFolders())
            {
                var engine = new RecordingEngine();
                SingleSceneBase scene = ReadForest(folders);
                // The first source gets two clones; the added source is disabled and asks for one
                // clone.
                scene.Moving3DSoundSourcesList[0].NumberOfClones = 2;
                scene.Moving3DSoundSourcesList.Add(new Moving3DSoundSource { Name = "off", Enabled = false, NumberOfClones = 1 });

                scene.Initialize(engine, Samples(folders));

                Assert.True(scene.IsInitialized);
                Assert.False(scene.InitializedWithErrors);
                // Clones are appended after all original sources and named with a _clone suffix.
                // The disabled source gets no clone and stays uninitialized.
                Assert.Equal(new[] { "bird", "off", "bird_clone", "bird_clone" }, scene.Moving3DSoundSourcesList.Select(s => s.Name));
                Assert.Equal(new[] { true, false, true, true }, scene.Moving3DSoundSourcesList.Select(s => s.IsInitialized));

                scene.NormalizationVolume = 0.5;
                scene.MasterVolume = 0.4;
                scene.Mute = true;
                scene.AllowLoudSounds = true;
                // Each source receives NormalizationVolume times MasterVolume: 0.5 × 0.4 = 0.2.
                Assert.All(scene.Moving3DSoundSourcesList, s => Assert.Equal(0.2, s.MasterVolume, 9));
                Assert.All(scene.Moving3DSoundSourcesList, s => Assert.True(s.Mute && s.AllowLoudSounds));

                scene.Update(0.1);
                // One update plays wind.ogg for bird and its two clones, three sounds, each at
                // volume 0 because the scene is muted.
                Assert.Equal(3, engine.PlayedOf("wind.ogg").Count);
                Assert.All(engine.PlayedOf("wind.ogg"), id => Assert.Equal(0f, engine.Volumes[id]));

                scene.StopPlayingAllSounds();
                Assert.All(engine.PlayedOf("wind.ogg"), id => Assert.False(engine.IsPlaying(id)));
                // Initializing the same scene a second time throws ArgumentException.
                Assert.Throws<ArgumentException>(() => scene.Initialize(engine, Samples(folders)));
            }
        }

        [Fact]
        public void FailingSourceIsReportedAndDisabledSceneStaysUninitialized()
        {
            using (var folders = new SoundFolders())
            {
                SingleSceneBase scene = ReadForest(folders);
                // The same source object listed twice makes its second Initialize fail. The scene
                // still counts as initialized, but it flags the error and keeps the message.
                scene.Moving3DSoundSourcesList.Add(scene.Moving3DSoundSourcesList[0]);
                scene.Initialize(SoundFolders.Engine(), Samples(folders));
                Assert.True(scene.IsInitialized);
                Assert.True(scene.InitializedWithErrors);
                Assert.Contains("has been already initialized", scene.ErrorMessage);

                SingleSceneBase disabled = ReadForest(folders);
                disabled.Enabled = false;
                // A disabled scene stays uninitialized and leaves its sources uninitialized too.
                disabled.Initialize(SoundFolders.Engine(), Samples(folders));
                Assert.False(disabled.IsInitialized);
                Assert.False(disabled.Moving3DSoundSourcesList[0].IsInitialized);
                // A null engine makes Initialize throw ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => ReadForest(folders).Initialize(null, Samples(folders)));
            }
        }

        [Fact]
        public void VolumesAreClampedToTheUnitRange()
        {
            // NormalizationVolume 3 is clamped to 1 and MasterVolume -1 to 0. Afterwards master
            // 0.5 reaches the source as 0.5 × 1 = 0.5.
            var scene = new SingleScene { NormalizationVolume = 3 };
            scene.Moving3DSoundSourcesList.Add(new Moving3DSoundSource());
            scene.MasterVolume = -1;
            Assert.Equal(1, scene.NormalizationVolume);
            Assert.Equal(0, scene.MasterVolume);
            scene.MasterVolume = 0.5;
            Assert.Equal(0.5, scene.Moving3DSoundSourcesList[0].MasterVolume);
        }
    }
}
