/*
 * Plays one scene made of moving 3D sound sources. Initialize expands clones, then initializes
 * each enabled source and pushes the scene's loud-sound, volume and mute settings to it. After
 * that, Update drives every source. The property setters forward changes to all sources, and
 * StopPlayingAllSounds silences them. A scene that is disabled, or not initialized, ignores Update
 * and StopPlayingAllSounds.
 */
using Helpers;
using SoundValleyLibrary.SoundEngineWrapper;
using SoundValleyLibrary.SoundsSamples;
using SoundValleyLibrary.SoundSources;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SoundValleyLibrary.Scene
{
	/// <summary>
	/// Represents a single scene that is limited by the sounds sources defined by the level designer
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(Moving3DSoundSource))]
	public sealed class SingleScene: SingleSceneBase
	{
		private bool allowLoudSounds;
		private bool mute;

		private double masterVolume = 1.0d;
		private double normalizationVolume = 0.9d;

		[XmlIgnore]
		public override bool AllowLoudSounds
		{
			get
			{
				return allowLoudSounds;
			}
			set
			{
				if (allowLoudSounds != value)
				{
					allowLoudSounds = value;
					ApplyAllowLoudSoundForAllSounds();
				}
			}
		}
		[XmlIgnore]
		public override double MasterVolume
		{
			get
			{
				return masterVolume;
			}
			set
			{
				if (!MathHelper.DoublesAreEqual(masterVolume, value))
				{
					// Clamped to the 0 to 1 range, so a fading player stepping past zero lands
					// exactly on 0.
					masterVolume = MathHelper.Trim_Double(value, 0.0, 1.0);
					ApplyMasterVolumeForAllSounds();
				}
			}
		}
		[XmlIgnore]
		public override bool Mute
		{
			get
			{
				return mute;
			}
			set
			{
				if (mute != value)
				{
					mute = value;
					ApplyMuteForAllSounds();
				}
			}
		}
		public override double NormalizationVolume
		{
			get
			{
				return normalizationVolume;
			}
			set
			{
				if (!MathHelper.DoublesAreEqual(normalizationVolume, value))
				{
					normalizationVolume = MathHelper.Trim_Double(value, 0.0, 1.0);
				}
			}
		}

		public SingleScene()
		{
			Enabled = true;
			Moving3DSoundSourcesList = new List<Moving3DSoundSourceBase>();
		}

		/// <summary>
		/// Place all the initialization before each Update call
		/// </summary>
		public override void Initialize(SoundEngineWrapperBase soundEngineWrapper, SoundsSamplesManagerBase soundsSamplesManager)
		{
			// A scene can be initialized only once; a second call throws.
			ExceptionHelper.ThrowIfTrue(IsInitialized, "IsInitialized");
			ExceptionHelper.ThrowIfNull(soundEngineWrapper, "soundEngineWrapper");
			ExceptionHelper.ThrowIfNull(soundsSamplesManager, "soundsSamplesManager");

			if (!Enabled)
			{
				// A disabled scene returns without becoming initialized, so it stays silent.
				return;
			}

			ErrorMessage = string.Empty;

			// The count is taken before the loop so clones added at the end are not cloned again:
			// two sources with 3 and 0 clones give 5 entries.
			int count = Moving3DSoundSourcesList.Count;
			for (int i = 0; i < count; i++)
			{
				if (Moving3DSoundSourcesList[i].Enabled)
				{
					byte number = Moving3DSoundSourcesList[i].NumberOfClones;

					for (int j = 0; j < number; j++)
					{
						Moving3DSoundSourcesList.Add(Moving3DSoundSourcesList[i].Clone());
					}
				}
			}

			foreach (Moving3DSoundSourceBase sound in Moving3DSoundSourcesList)
			{
				if (sound.Enabled)
				{
					try
					{
						sound.Initialize(soundEngineWrapper, soundsSamplesManager);
						ApplyAdditionalSettingsForAllSounds();
					}
					catch (Exception e)
					{
						// A failing source is logged and marked, not rethrown; ErrorMessage keeps
						// only the last failure.
						InitializedWithErrors = true;
						ErrorMessage = e.Message;
						TraceHelper.WriteLine(e.Message, e.ToString(), TraceHelper.LogDetalizationLevels.Error);
					}
				}
			}

			IsInitialized = true;
		}

		public override void StopPlayingAllSounds()
		{
			if (!IsInitialized)
			{
				return;
			}

			foreach (Moving3DSoundSourceBase soundSource in Moving3DSoundSourcesList)
			{
				if (soundSource.IsInitialized)
				{
					soundSource.StopPlayingAllSounds();
				}
			}

			// Forces a garbage collection after the sounds are stopped.
			GC.Collect();
		}

		public override void Update(double deltaTime)
		{
			if (!IsInitialized || !Enabled)
			{
				return;
			}

			if (Moving3DSoundSourcesList != null)
			{
				foreach (Moving3DSoundSourceBase moving3DSoundSource in Moving3DSoundSourcesList)
				{
					moving3DSoundSource.Update(deltaTime);
				}
			}
		}

		private void ApplyAdditionalSettingsForAllSounds()
		{
			ApplyAllowLoudSoundForAllSounds();
			ApplyMasterVolumeForAllSounds();
			ApplyMuteForAllSounds();
		}

		private void ApplyAllowLoudSoundForAllSounds()
		{
			foreach (Moving3DSoundSourceBase moving3DSoundSource in Moving3DSoundSourcesList)
			{
				moving3DSoundSource.AllowLoudSounds = allowLoudSounds;
			}
		}

		private void ApplyMasterVolumeForAllSounds()
		{
			foreach (Moving3DSoundSourceBase moving3DSoundSource in Moving3DSoundSourcesList)
			{
				// Each source gets the master volume scaled by normalization, e.g. 0.5 × 0.9 gives
				// 0.45.
				moving3DSoundSource.MasterVolume = (masterVolume * normalizationVolume);
			}
		}

		private void ApplyMuteForAllSounds()
		{
			foreach (Moving3DSoundSourceBase moving3DSoundSource in Moving3DSoundSourcesList)
			{
				moving3DSoundSource.Mute = mute;
			}
		}
	}
}
