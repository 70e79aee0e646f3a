/*
 * Tests for the composer side. They check that the scene view model lists the samples of a
 * temporary sounds folder and saves new sample settings, and that the song settings view model
 * writes through to its data. They also cover a collection that mirrors every edit into a backing
 * list, and the creation of working folders under a configuration root taken from XDG_CONFIG_HOME.
 * Each test that touches disk works inside a SoundFolders instance that its using block disposes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SceneComposer;
using SceneComposer.SoundCompositionsManagement;
using SoundValley.Misc;
using SoundValley.Tests.SoundValleyLibrary;
using SoundValleyLibrary.SoundSources;
using SoundValleyLibrary.SoundsSamples;
using ViewModelTools;
using Xunit;

namespace SoundValley.Tests.SceneComposer
{
    public class ComposerViewModelTests
    {
        [Fact]
        public void SceneViewModelListsTheSamplesAndSavesTheNewOnes()
        {
            using (var folders = new SoundFolders())
            {
                // Deleting the samples settings file first means any settings read back later must
                // have been written by the view model built below.
                File.Delete(Path.Combine(folders.Sounds, SoundsSamplesManager.SOUNDS_SAMPLES_SETTINGS_FILENAME));
                var viewModel = new SingleSceneViewModel(SoundFolders.Engine(), folders.Sounds, folders.Scenes);

                Assert.Equal(new[] { "tweet.ogg", "wind.ogg" }, viewModel.SoundSamplesList.ConvertAll(s => s.ShortFileName));
                Assert.Empty(viewModel.SoundSourcesList);
                var saved = new SoundsSamplesManager(SoundFolders.Engine());
                // The test expects this load to return false while still finding a stored duration
                // of 0.5 for wind.ogg; since the file was deleted above, that value can only come
                // from the view model's save.
                Assert.False(saved.LoadSoundsSamplesSettings(folders.Sounds, true));
                Assert.Equal(0.5, saved.GetSoundSampleDuration("wind.ogg"));
            }
        }

        [Fact]
        public void SongSettingsViewModelWritesThroughAndNotifiesWhereItsSettersDo()
        {
            var data = new SongSettingsData();
            var viewModel = new SongSettingsViewModel(data);
            var changed = new List<string>();
            viewModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            viewModel.Name = "song";
            // The same Name is set twice but appears once in the expected list, so assigning an
            // unchanged value raises no PropertyChanged.
            viewModel.Name = "song";
            viewModel.MaxNumberOfTweets = 4;
            viewModel.MinNumberOfTweets = 2;
            viewModel.Enabled = false;
            viewModel.DelayBetweenTweets = 0.5;
            viewModel.Loud = true;
            viewModel.TweetsShortFileNamesList.Add("tweet.ogg");

            // DelayBetweenTweets, Loud and the list addition are absent from the expected names,
            // so those setters write to the data without notifying. The next assertion shows that
            // all seven values still reach the data object.
            Assert.Equal(new[] { "Name", "MaxNumberOfTweets", "MinNumberOfTweets", "Enabled" }, changed);
            Assert.Equal(new object[] { "song", 4, 2, false, 0.5, true, "tweet.ogg" },
                         new object[] { data.Name, data.MaxNumberOfTweets, data.MinNumberOfTweets, data.Enabled, data.DelayBetweenTweets, data.Loud, data.TweetsShortFileNamesList[0] });
        }

        [Fact]
        public void LinkedCollectionMakesEveryChangeInItsList()
        {
            var list = new List<string> { "a", "b" };
            // Trace: a,b; Add c gives a,b,c; Insert d at 0 gives d,a,b,c; Remove a gives d,b,c;
            // setting [0] to e gives e,b,c; Move(0,2) gives b,c,e. The backing list must end
            // identical, so each operation is applied to it.
            var collection = new LinkedObservableCollection<string>(list);
            collection.Add("c");
            collection.Insert(0, "d");
            collection.Remove("a");
            collection[0] = "e";
            collection.Move(0, 2);
            Assert.Equal(new[] { "b", "c", "e" }, list);
            collection.Clear();
            Assert.Empty(list);
        }

        [Fact]
        public void WorkingFoldersAreCreatedUnderTheApplicationDataFolder()
        {
            string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            using (var folders = new SoundFolders())
            {
                try
                {
                    // XDG_CONFIG_HOME is pointed at the temporary root so the folders are created
                    // there. The value saved before the try is restored in finally, so later tests
                    // see the old environment even when an assertion fails.
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folders.Root);
                    WorkingFoldersManager.CheckAndCreateFolders();
                    // The second call runs over folders that already exist and must not fail.
                    WorkingFoldersManager.CheckAndCreateFolders();
                    Assert.Equal(Path.Combine(folders.Root, "SoundValley", "Sounds"), WorkingFoldersManager.ApplicationSoundsPath);
                    Assert.True(Directory.Exists(WorkingFoldersManager.ApplicationSoundsPath));
                    Assert.True(Directory.Exists(Path.Combine(folders.Root, "SoundValley", "Scenes")));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
                }
            }
        }
    }
}
