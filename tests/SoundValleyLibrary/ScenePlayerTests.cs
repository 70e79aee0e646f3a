/*
 * Tests for ScenePlayer over the sample scenes folder: listing scenes, playing and timing them
 * with their events, and fading between scenes on a recording engine. They also cover Next and
 * Previous skipping disabled scenes, shuffle, reordering, progress and remaining time, and a
 * settings round trip through XML as ScenePlayerBase. Player initializes a player with the given
 * engine or the shared one, and IndexOf finds a scene's index by name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Helpers;
using SoundValleyLibrary.Player;
using SoundValleyLibrary.SoundEngineWrapper;
using Xunit;

namespace SoundValley.Tests.SoundValleyLibrary
{
    public class ScenePlayerTests
    {
        private static ScenePlayer Player(SoundFolders folders, SoundEngineWrapperBase engine = null)
        {
            var player = new ScenePlayer();
            // A null engine argument falls back to the shared engine from SoundFolders.Engine.
            player.Initialize(engine ?? SoundFolders.Engine(), folders.Sounds, folders.Scenes);
            return player;
        }

        private static int IndexOf(ScenePlayer player, string sceneName)
        {
            // Returns -1 when no entry has that name, as List.FindIndex does.
            return player.ScenesList.FindIndex(entry => entry.SceneName == sceneName);
        }

        [Fact]
        public void PlayerListsPlaysTimesAndMovesThroughScenes()
        {
            using (var folders = new SoundFolders())
            {
                // A duration of 0.5 lets two 0.3 second updates pass the end of the first scene.
                var player = new ScenePlayer { SceneDuration = 0.5 };
                var events = new List<string>();
                int durationUpdates = 0;
                player.ActiveSceneChanged += (sender, entry) => events.Add("scene " + (entry == null ? "none" : entry.SceneName));
                player.IsPlayingChanged += (sender, e) => events.Add("playing " + player.IsPlaying);
                player.SceneDurationUpdated += (sender, e) => durationUpdates++;
                player.Initialize(SoundFolders.Engine(), folders.Sounds, folders.Scenes);

                // The descriptions are sorted before comparing because the test does not rely on
                // the order of ScenesList.
                Assert.Equal(new[] { "A single bird", "Birds over the wind" }, player.ScenesList.Select(e => e.SceneDescription).OrderBy(d => d));

                player.Play(0);
                string first = player.ScenesList[0].SceneName, second = player.ScenesList[1].SceneName;
                Assert.True(player.IsPlaying);
                Assert.Equal(0, player.CurrentSceneIndex);
                player.Update(0.3);
                // 0.3 of a 0.5 second scene gives progress 60, a percentage.
                Assert.Equal(60, player.CurrentSceneProgress, 6);
                player.Update(0.3);
                Assert.Equal(1, player.CurrentSceneIndex);
                // The second update brings elapsed time to 0.6, past 0.5, so the player moves on
                // to index 1 and the duration restarts at 0.
                Assert.Equal(0, player.CurrentSceneDuration);

                player.Previous();
                Assert.Equal(0, player.CurrentSceneIndex);
                player.Stop();
                Assert.False(player.IsPlaying);
                Assert.Equal(-1, player.CurrentSceneIndex);

                // Play, the automatic advance and Previous each produce "playing True" and then
                // the scene name twice, so IsPlayingChanged fires even while already playing. Stop
                // gives "playing False" then "scene none".
                Assert.Equal(new[] { "playing True", "scene " + first, "scene " + first, "playing True", "scene " + second,
                                     "scene " + second, "playing True", "scene " + first, "scene " + first, "playing False", "scene none" }, events);
                Assert.True(durationUpdates >= 4);
            }
        }

        [Fact]
        public void NewSceneFadesInAndOldSceneFadesOutThenStops()
        {
            using (var folders = new SoundFolders())
            {
                var engine = new RecordingEngine();
                ScenePlayer player = Player(folders, engine);
                // RolloffFactor set before Play is passed to the engine, as the check of
                // engine.Rolloff shows.
                player.RolloffFactor = 2;
                player.Play(IndexOf(player, "Forest"));
                player.Update(0.01);
                int wind = Assert.Single(engine.PlayedOf("wind.ogg"));
                Assert.Equal(2f, engine.Rolloff);
                // After one 0.01 update the wind volume is 0.1 times the full 0.81 it reaches
                // after ten more updates, so the new scene is fading in.
                Assert.Equal(0.1 * 0.9 * 0.9, engine.Volumes[wind], 5);
                for (int i = 0; i < 10; i++)
                {
                    player.Update(0.01);
                }
                Assert.Equal(0.9 * 0.9, engine.Volumes[wind], 5);

                player.Next();
                player.Update(0.01);
                // After Next, one update lowers the old scene's wind to 0.9 × 0.81 = 0.729 while
                // it still plays; ten more updates stop it.
                Assert.Equal(0.9 * 0.9 * 0.9, engine.Volumes[wind], 5);
                Assert.True(engine.IsPlaying(wind));
                for (int i = 0; i < 10; i++)
                {
                    player.Update(0.01);
                }
                Assert.False(engine.IsPlaying(wind));
            }
        }

        [Fact]
        public void NextAndPreviousSkipDisabledScenesAndShuffleVisitsEachOnce()
        {
            using (var folders = new SoundFolders())
            {
                // Copying forest.scn gives a third scene, so disabling index 1 shows skipping in
                // both directions.
                File.Copy(Path.Combine(folders.Scenes, "forest.scn"), Path.Combine(folders.Scenes, "glade.scn"));
                ScenePlayer player = Player(folders);
                player.ScenesList[1].IsSceneEnabled = false;

                // From no current scene, Next goes to 0, then skips the disabled 1 to reach 2,
                // then wraps to 0. Previous from 0 wraps back to 2.
                player.Next();
                Assert.Equal(0, player.CurrentSceneIndex);
                player.Next();
                Assert.Equal(2, player.CurrentSceneIndex);
                player.Next();
                Assert.Equal(0, player.CurrentSceneIndex);
                player.Previous();
                Assert.Equal(2, player.CurrentSceneIndex);

                player.Stop();

                player.ScenesList[1].IsSceneEnabled = true;
                player.Shuffled = true;
                var visited = new HashSet<int>();
                // With three enabled scenes in shuffle mode, three Next calls must visit three
                // distinct indices.
                for (int i = 0; i < 3; i++)
                {
                    player.Next();
                    visited.Add(player.CurrentSceneIndex);
                }
                Assert.Equal(3, visited.Count);

                player.Stop();
                player.ScenesList.ForEach(entry => entry.IsSceneEnabled = false);
                // When every scene is disabled, Next leaves the index at -1.
                player.Next();
                Assert.Equal(-1, player.CurrentSceneIndex);
            }
        }

        [Fact]
        public void ScenesMoveUpAndDownWithinTheList()
        {
            using (var folders = new SoundFolders())
            {
                File.Copy(Path.Combine(folders.Scenes, "forest.scn"), Path.Combine(folders.Scenes, "glade.scn"));
                ScenePlayer player = Player(folders);
                List<string> files = player.ScenesList.Select(e => e.SceneShortFilename).ToList();

                // MoveSceneDown and MoveSceneUp return the scene's new index. Trace: f0,f1,f2;
                // down(0) gives f1,f0,f2 and returns 1; down(2) at the end stays at 2; up(2) gives
                // f1,f2,f0 and returns 1; up(0) stays at 0. SceneNumber is renumbered 1,2,3 after
                // the moves.
                Assert.Equal(1, player.MoveSceneDown(0));
                Assert.Equal(new[] { files[1], files[0], files[2] }, player.ScenesList.Select(e => e.SceneShortFilename));
                Assert.Equal(2, player.MoveSceneDown(2));
                Assert.Equal(1, player.MoveSceneUp(2));
                Assert.Equal(new[] { files[1], files[2], files[0] }, player.ScenesList.Select(e => e.SceneShortFilename));
                Assert.Equal(0, player.MoveSceneUp(0));
                Assert.Equal(new[] { 1, 2, 3 }, player.ScenesList.Select(e => e.SceneNumber));
            }
        }

        [Fact]
        public void ProgressAndRemainingTimeFollowSceneDuration()
        {
            using (var folders = new SoundFolders())
            {
                ScenePlayer player = Player(folders);
                player.Play(0);
                player.Update(2);
                // Before SceneDuration is assigned, Update(2) leaves duration and progress at 0
                // and the display value at -1000000.
                Assert.Equal(0, player.CurrentSceneDuration);
                Assert.Equal(0, player.CurrentSceneProgress);
                Assert.Equal(-1000000, player.CurrentSceneDurationToDisplay);

                player.SceneDuration = 10;
                player.Update(2.5);
                // 2.5 of 10 seconds is 25 percent. The display shows the elapsed 2.5, or with
                // DisplayRemainTime set, -(10 - 2.5) = -7.5.
                Assert.Equal(25, player.CurrentSceneProgress);
                Assert.Equal(2.5, player.CurrentSceneDurationToDisplay);
                player.DisplayRemainTime = true;
                Assert.Equal(-7.5, player.CurrentSceneDurationToDisplay);
                // Only indices 0 and 1 exist, so Play(2) throws ArgumentException.
                Assert.Throws<System.ArgumentException>(() => player.Play(2));
            }
        }

        [Fact]
        public void SettingsRoundTripAndUnreadableScenesAreLeftOut()
        {
            using (var folders = new SoundFolders())
            {
                // An unreadable broken.scn is left out, so the list still holds only the two valid
                // scenes.
                File.WriteAllText(Path.Combine(folders.Scenes, "broken.scn"), "<SingleSceneBase>");
                ScenePlayer player = Player(folders);
                Assert.Equal(2, player.ScenesList.Count);
                player.MoveSceneDown(0);
                player.ScenesList[0].IsSceneEnabled = false;
                player.MasterVolume = 0.7;
                player.SceneDuration = 30;
                player.PlayLoudSounds = false;
                player.DisplayRemainTime = true;
                player.RolloffFactor = 2;
                player.Shuffled = true;

                string fileName = Path.Combine(folders.Root, "player.xml");
                SerializeHelper.SerializeToXMLFile<ScenePlayerBase>(player, fileName);
                // The read player is initialized before comparing; the order changed by
                // MoveSceneDown and the disabled flag survive the round trip.
                var read = (ScenePlayer)SerializeHelper.DeserializeFromXMLFile<ScenePlayerBase>(fileName);
                read.Initialize(SoundFolders.Engine(), folders.Sounds, folders.Scenes);

                Assert.Equal(player.ScenesList.Select(e => e.SceneShortFilename + e.SceneName), read.ScenesList.Select(e => e.SceneShortFilename + e.SceneName));
                Assert.False(read.ScenesList[0].IsSceneEnabled);
                Assert.Equal(new object[] { 0.7, 30.0, false, true, 2.0, true },
                             new object[] { read.MasterVolume, read.SceneDuration, read.PlayLoudSounds, read.DisplayRemainTime, read.RolloffFactor, read.Shuffled });
            }
        }
    }
}
