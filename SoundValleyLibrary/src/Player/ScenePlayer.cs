/*
 * Runs a playlist of scene files and crossfades between them. Initialize scans the scenes folder
 * into ScenesList, and ShuffleList builds playOrderList, which holds indexes into ScenesList.
 * Next, Previous, Play and Stop go through SetActiveSceneIndex, which loads the chosen scene. The
 * old primary scene becomes the secondary. Each Update call raises the primary's volume toward
 * MasterVolume and lowers the secondary's until it is stopped. Initialize must be called before
 * any playback method, because they read the paths, the engine and the play order it sets up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Helpers;
using SoundValleyLibrary.Scene;
using SoundValleyLibrary.SoundEngineWrapper;
using SoundValleyLibrary.SoundsSamples;

namespace SoundValleyLibrary.Player
{
	/// <summary>
	/// Represents a player for multiple Single scenes
	/// </summary>
	[Serializable]
	public sealed class ScenePlayer: ScenePlayerBase
	{
		/// <summary>
		/// Volume step applied once per Update call, not per unit of time, so a full fade from 0 to
		/// 1 takes ten calls.
		/// </summary>
		private const double VOLUME_DELTA = 0.1d;

		/// <summary>
		/// Positions in ScenesList in playback order; it is either identity or shuffled, and it is
		/// rebuilt whenever the order wraps around.
		/// </summary>
		private List<int> playOrderList;

		private SingleSceneBase primaryScene;
		private string scenesPath;
		/// <summary>
		/// The previous scene while it fades out; only one scene fades at a time.
		/// </summary>
		private SingleSceneBase secondaryScene;

		private bool shuffled;

		private SoundEngineWrapperBase soundEngineWrapper;
		private string soundsPath;
		private SoundsSamplesManager soundsSamplesManager;
		/// <summary>
		/// Set when the rolloff factor must be pushed to the engine; Update applies it so the
		/// engine is only called from the update loop.
		/// </summary>
		private bool updateRolloffFactor;

		private double rolloffFactor = 1.0d;

		[XmlIgnore]
		public override double CurrentSceneDurationToDisplay
		{
			get
			{
				if (SceneDuration < 0.0d)
				{
					// A negative SceneDuration means scenes have no time limit, and this fixed
					// value is returned in that case.
					return -1000000;
				}
				else
				{
					if (!DisplayRemainTime)
					{
						return CurrentSceneDuration;
					}
					else
					{
						// Gives a countdown that is zero or negative, e.g. 30 elapsed of a 120
						// limit gives -90.
						return CurrentSceneDuration - SceneDuration;
					}
				}
			}
		}
		public override int CurrentSceneIndex
		{
			get
			{
				if (CurrentSceneItem == null)
				{
					return -1;
				}
				else
				{
					// SceneNumber is 1-based (assigned in UpdateScenesOrderNumbers), so
					// subtracting one gives the list index.
					return CurrentSceneItem.SceneNumber - 1;
				}
			}
		}
		[XmlIgnore]
		public override double CurrentSceneProgress
		{
			get
			{
				if (SceneDuration < 0.0d)
				{
					return 0.0d;
				}
				else
				{
					// Percent of the limit elapsed, e.g. 30 of 120 gives 25.
					return (CurrentSceneDuration / SceneDuration) * 100.0d;
				}
			}
		}

		public override double RolloffFactor
		{
			get
			{
				return rolloffFactor;
			}
			set
			{
				if (!MathHelper.DoublesAreEqual(value, rolloffFactor))
				{
					rolloffFactor = value;
					updateRolloffFactor = true;
				}
			}
		}
		public override bool Shuffled
		{
			get
			{
				return shuffled;
			}
			set
			{
				shuffled = value;
				// Rebuilds the play order at once so the new mode takes effect on the next Next or
				// Previous call.
				ShuffleList();
			}
		}

		public ScenePlayer()
		{
			MasterVolume = 1.0d;
			PlayLoudSounds = true;
			// Negative means no time limit, so Update never advances to the next scene on its own.
			SceneDuration = -1.0d;
			ScenesList = new List<ScenePlayerListEntry>();
		}

		public override void Initialize(SoundEngineWrapperBase soundEngineWrapper, string soundsPath, string scenesPath)
		{
			ExceptionHelper.ThrowIfNull(soundEngineWrapper, "soundEngineWrapper");
			ExceptionHelper.ThrowIfStringIsNullOrEmptyOrBlank(soundsPath, "soundsPath");
			ExceptionHelper.ThrowIfStringIsNullOrEmptyOrBlank(scenesPath, "scenesPath");

			this.soundsPath = soundsPath;
			this.scenesPath = scenesPath;
			this.soundEngineWrapper = soundEngineWrapper;
			soundsSamplesManager = new SoundsSamplesManager(this.soundEngineWrapper);

			// The samples manager reports true when it found samples that were not in its saved
			// settings.
			if (soundsSamplesManager.LoadSoundsSamplesSettings(this.soundsPath, false))
			{
				TraceHelper.WriteLine("New sound samples have been found in resorces folder.", TraceHelper.LogDetalizationLevels.Info);
			}

			UpdateScenesList();
		}

		public override int MoveSceneDown(int sceneIndex)
		{
			if (sceneIndex < (ScenesList.Count - 1))
			{
				var entry = ScenesList[sceneIndex];

				// Fake numbers are spaced by 2 (0, 2, 4, ...), so adding 3 moves the entry just
				// past its lower neighbour: 2 becomes 5, which sorts between 4 and 6. Renumbering
				// then restores the spacing.
				ScenesList[sceneIndex].SceneFakeNumber += 3;
				UpdateScenesOrderNumbers();

				// The entry's new position, so callers can keep it selected.
				return ScenesList.IndexOf(entry);
			}
			else
			{
				return sceneIndex;
			}
		}

		public override int MoveSceneUp(int sceneIndex)
		{
			if (sceneIndex > 0)
			{
				var entry = ScenesList[sceneIndex];

				ScenesList[sceneIndex].SceneFakeNumber -= 3;
				UpdateScenesOrderNumbers();

				return ScenesList.IndexOf(entry);
			}
			else
			{
				return sceneIndex;
			}
		}

		public override void Next()
		{
			if (ScenesList != null && playOrderList != null && ScenesList.Any() && playOrderList.Any())
			{
				int playOrderIndex;
				if (CurrentSceneItem != null)
				{
					// Finds where the current scene sits in the play order; a scene missing from
					// it gives -1, so the search starts at position 0.
					playOrderIndex = playOrderList.IndexOf(CurrentSceneItem.SceneNumber - 1);
				}
				else
				{
					playOrderIndex = -1;
				}

				// Two passes over the order are enough to reach every enabled scene, even after a
				// reshuffle on wrap. If all scenes are disabled, the loop ends and nothing is
				// started.
				for (int i = 0; i < playOrderList.Count * 2; i++)
				{
					playOrderIndex += 1;

					if (playOrderIndex >= playOrderList.Count)
					{
						playOrderIndex = 0;
						// Each wrap past the end builds a fresh order, so a shuffled playlist gets
						// a new random sequence on every cycle.
						ShuffleList();
					}

					if (ScenesList[playOrderList[playOrderIndex]].IsSceneEnabled)
					{
						break;
					}
				}

				// Checked again because the loop can end on a disabled scene when none are
				// enabled.
				if (ScenesList[playOrderList[playOrderIndex]].IsSceneEnabled)
				{
					SetActiveSceneIndex(playOrderList[playOrderIndex]);
				}
			}
		}

		public override void Play(int sceneIndex)
		{
			if (ScenesList != null && playOrderList != null && ScenesList.Any() && playOrderList.Any())
			{
				SetActiveSceneIndex(sceneIndex);
			}
		}

		public override void Previous()
		{
			if (ScenesList != null && playOrderList != null && ScenesList.Any() && playOrderList.Any())
			{
				int playOrderIndex;
				if (CurrentSceneItem != null)
				{
					playOrderIndex = playOrderList.IndexOf(CurrentSceneItem.SceneNumber - 1);
				}
				else
				{
					playOrderIndex = -1;
				}

				for (int i = 0; i < playOrderList.Count * 2; i++)
				{
					// Starting from -1 with no current scene, the first step wraps to the last
					// position.
					playOrderIndex -= 1;

					if (playOrderIndex < 0)
					{
						playOrderIndex = (playOrderList.Count - 1);
						ShuffleList();
					}

					if (ScenesList[playOrderList[playOrderIndex]].IsSceneEnabled)
					{
						break;
					}
				}

				if (ScenesList[playOrderList[playOrderIndex]].IsSceneEnabled)
				{
					SetActiveSceneIndex(playOrderList[playOrderIndex]);
				}
			}
		}

		public override void Stop()
		{
			SetActiveSceneIndex(-1);
		}

		public override void Update(double deltaTime)
		{
			if (updateRolloffFactor)
			{
				updateRolloffFactor = false;
				soundEngineWrapper.SetRolloffFactor((float)rolloffFactor);
			}

			if (primaryScene != null)
			{
				primaryScene.Mute = Mute;
				primaryScene.AllowLoudSounds = PlayLoudSounds;

				// The elapsed time only grows when a limit is set; without one it stays at zero.
				if (SceneDuration > 0.0d)
				{
					SetCurrentSceneDuration(CurrentSceneDuration + deltaTime);
				}
				else
				{
					SetCurrentSceneDuration(0.0d);
				}

				// Fades the primary toward MasterVolume by one step per call and snaps to the
				// target on overshoot, e.g. from 0.95 toward 1.0 it lands on 1.0, not 1.05.
				if (!MathHelper.DoublesAreEqual(primaryScene.MasterVolume, MasterVolume))
				{
					if (primaryScene.MasterVolume < MasterVolume)
					{
						primaryScene.MasterVolume += VOLUME_DELTA;

						if (primaryScene.MasterVolume > MasterVolume)
						{
							primaryScene.MasterVolume = MasterVolume;
						}
					}

					if (primaryScene.MasterVolume > MasterVolume)
					{
						primaryScene.MasterVolume -= VOLUME_DELTA;

						if (primaryScene.MasterVolume < MasterVolume)
						{
							primaryScene.MasterVolume = MasterVolume;
						}
					}
				}

				primaryScene.Update(deltaTime);

				// Advancing happens after the scene's update, so the scene runs its last frame
				// before Next swaps it out.
				if (CurrentSceneDuration >= SceneDuration && SceneDuration >= 0.0d)
				{
					Next();
				}
			}

			if (secondaryScene != null)
			{
				secondaryScene.Mute = Mute;
				secondaryScene.AllowLoudSounds = PlayLoudSounds;

				// The secondary only ever fades out; once its volume reaches zero its sounds are
				// stopped and it is released.
				secondaryScene.MasterVolume -= VOLUME_DELTA;

				secondaryScene.Update(deltaTime);

				if (secondaryScene.MasterVolume <= 0.0d)
				{
					secondaryScene.StopPlayingAllSounds();
					secondaryScene = null;
				}
			}
		}

		private void SetActiveSceneIndex(int sceneIndex)
		{
			// Only the upper bound is checked; any negative index means stop.
			ExceptionHelper.ThrowIfGreater_Int(sceneIndex, (ScenesList.Count - 1), "sceneIndex");

			// Forces the rolloff factor to be sent again on the next Update after a scene change.
			updateRolloffFactor = true;

			if (sceneIndex < 0)
			{
				SetPrimaryScene(null);

				if (CurrentSceneItem != null)
				{
					CurrentSceneItem.IsActive = false;
				}

				// On stop, listeners are notified twice: once with the entry just deactivated,
				// then with null as the new current entry.
				OnActiveSceneChanged(CurrentSceneItem);
				CurrentSceneItem = null;

				IsPlaying = false;
				OnIsPlayingChanged();

				OnActiveSceneChanged(CurrentSceneItem);
			}
			else
			{
				var scenesListItem = ScenesList[sceneIndex];

				if (scenesListItem.IsActive)
				{
					// Choosing the scene that is already playing only restarts its timer and does
					// not reload the file.
					SetCurrentSceneDuration(0);
				}
				else
				{
					string sceneFilename = Path.Combine(scenesPath, scenesListItem.SceneShortFilename);

					// If the scene file has disappeared, nothing changes and the current scene
					// keeps playing.
					if (File.Exists(sceneFilename))
					{
						if (CurrentSceneItem != null)
						{
							CurrentSceneItem.IsActive = false;
							OnActiveSceneChanged(CurrentSceneItem);
						}

						var newScene = SerializeHelper.DeserializeFromXMLFile<SingleSceneBase>(sceneFilename);
						newScene.Initialize(soundEngineWrapper, soundsSamplesManager);
						// The new scene starts silent; Update fades it in while the old primary
						// fades out, giving a crossfade.
						newScene.MasterVolume = 0.0d;
						SetPrimaryScene(newScene);

						CurrentSceneItem = scenesListItem;

						if (CurrentSceneItem != null)
						{
							CurrentSceneItem.IsActive = true;
						}

						IsPlaying = true;
						OnIsPlayingChanged();

						OnActiveSceneChanged(CurrentSceneItem);
					}
				}
			}
		}

		private void SetCurrentSceneDuration(double newCurrentSceneDuration)
		{
			CurrentSceneDuration = newCurrentSceneDuration;
			OnSceneDurationUpdated();
		}

		private void SetPrimaryScene(SingleSceneBase singleScene)
		{
			if (primaryScene != null)
			{
				// The outgoing scene is kept as the secondary so it can fade out.
				// SetSecondaryScene stops any older secondary immediately.
				SetSecondaryScene(primaryScene);
			}

			primaryScene = singleScene;
			SetCurrentSceneDuration(0);
		}

		private void SetSecondaryScene(SingleSceneBase singleScene)
		{
			if (secondaryScene != null)
			{
				secondaryScene.StopPlayingAllSounds();
			}

			secondaryScene = singleScene;
		}

		private void ShuffleList()
		{
			// With no scenes, the order is emptied, and it stays null if it was never built;
			// callers check both lists before using them.
			if (!ScenesList.Any())
			{
				playOrderList?.Clear();
				return;
			}

			playOrderList = new List<int>();

			for (int i = 0; i < ScenesList.Count; i++)
			{
				playOrderList.Add(i);
			}

			if (shuffled)
			{
				// Performs Count squared random swaps, e.g. 9 swaps for 3 scenes, each between two
				// positions picked by MathHelper.
				for (int i = 0; i < playOrderList.Count * playOrderList.Count; i++)
				{
					int index = MathHelper.GetRandomNext_Int(playOrderList.Count);
					int index2 = MathHelper.GetRandomNext_Int(playOrderList.Count);
					int temp = playOrderList[index];
					playOrderList[index] = playOrderList[index2];
					playOrderList[index2] = temp;
				}
			}
		}

		private void UpdateScenesList()
		{
			// Scene files are recognised only by the .scn extension.
			var scenesInFolderFilenames = Directory.GetFiles(scenesPath, "*.scn").ToList();

			if (ScenesList == null)
			{
				ScenesList = new List<ScenePlayerListEntry>();
			}

			// Drops entries whose file is no longer in the folder. This relies on Path.Combine
			// giving the same form of path that Directory.GetFiles returns.
			ScenesList.RemoveAll(sceneListEntry => !scenesInFolderFilenames.Contains(Path.Combine(scenesPath, sceneListEntry.SceneShortFilename)));

			foreach (string sceneFilename in scenesInFolderFilenames)
			{
				SingleSceneBase scene;
				try
				{
					scene = SerializeHelper.DeserializeFromXMLFile<SingleSceneBase>(sceneFilename);
				}
				catch (Exception e)
				{
					TraceHelper.WriteLine(e.Message, e.ToString(), TraceHelper.LogDetalizationLevels.Warning);
					// A file that cannot be read is logged and removed from the list rather than
					// stopping the whole scan.
					ScenesList.RemoveAll(sceneListEntry => (sceneListEntry.SceneShortFilename == Path.GetFileName(sceneFilename)));
					continue;
				}

				if (scene != null)
				{
					ScenePlayerListEntry sceneEntry = ScenesList.Find(listEntry => (listEntry.SceneShortFilename == Path.GetFileName(sceneFilename)));

					if (sceneEntry != null)
					{
						sceneEntry.SceneName = scene.Name;
						sceneEntry.SceneDescription = scene.Description;
					}
					else
					{
						// New files get a fake number past all existing ones, so they go to the
						// end after renumbering, and they start enabled.
						ScenesList.Add(new ScenePlayerListEntry { SceneShortFilename = Path.GetFileName(sceneFilename), SceneFakeNumber = (ScenesList.Count * 2), IsSceneEnabled = true, SceneName = scene.Name, SceneDescription = scene.Description });
					}
				}
			}

			UpdateScenesOrderNumbers();
			ShuffleList();
		}

		private void UpdateScenesOrderNumbers()
		{
			// Sorts by fake number, then renumbers: fakes 0, 5, 4 become the order 0, 4, 5, then
			// fakes 0, 2, 4 with SceneNumber 1, 2, 3.
			ScenesList = ScenesList.OrderBy(scene => scene.SceneFakeNumber).ToList();

			int sceneNumber = 0;
			foreach (ScenePlayerListEntry scene in ScenesList)
			{
				scene.SceneFakeNumber = sceneNumber * 2;
				scene.SceneNumber = sceneNumber + 1;
				sceneNumber += 1;
			}
		}
	}
}
