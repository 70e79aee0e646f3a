/*
 * Defines the abstract contract a scene player exposes to callers. Settings such as volume,
 * duration and the scene list are serialized to XML, while runtime state is marked XmlIgnore.
 * Derived classes raise the three change events through the protected On methods.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SoundValleyLibrary.Common.Interfaces;
using SoundValleyLibrary.Scene;
using SoundValleyLibrary.SoundEngineWrapper;
using SoundValleyLibrary.SoundSources;

namespace SoundValleyLibrary.Player
{
	/// <summary>
	/// XmlInclude lets XmlSerializer write and read the derived player, scene and sound source
	/// types through this base type.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(ScenePlayer))]
	[XmlInclude(typeof(SingleScene))]
	[XmlInclude(typeof(Moving3DSoundSource))]
	public abstract class ScenePlayerBase: IUpdatable
	{
		/// <summary>
		/// Raised with the scene entry that changed, which can be null after a stop.
		/// </summary>
		public event ActiveSceneChangedDelegate ActiveSceneChanged;
		public event EventHandler IsPlayingChanged;
		/// <summary>
		/// Raised whenever the elapsed time of the current scene is set, including resets to zero.
		/// </summary>
		public event EventHandler SceneDurationUpdated;

		[XmlIgnore]
		public virtual double CurrentSceneDuration { get; protected set; }
		[XmlIgnore]
		public abstract double CurrentSceneDurationToDisplay { get; }
		public abstract int CurrentSceneIndex { get; }
		[XmlIgnore]
		public virtual ScenePlayerListEntry CurrentSceneItem { get; protected set; }
		[XmlIgnore]
		public abstract double CurrentSceneProgress { get; }
		public virtual bool DisplayRemainTime { get; set; }
		[XmlIgnore]
		public virtual bool IsPlaying { get; protected set; }
		public virtual double MasterVolume { get; set; }
		[XmlIgnore]
		public virtual bool Mute { get; set; }
		public virtual bool PlayLoudSounds { get; set; }
		public virtual double RolloffFactor { get; set; }
		/// <summary>
		/// Time limit per scene; a negative value means no limit.
		/// </summary>
		public virtual double SceneDuration { get; set; }
		public virtual List<ScenePlayerListEntry> ScenesList { get; set; }
		public virtual bool Shuffled { get; set; }

		public abstract void Initialize(SoundEngineWrapperBase soundEngineWrapper, string soundsPath, string scenesPath);
		public abstract int MoveSceneDown(int sceneIndex);
		public abstract int MoveSceneUp(int sceneIndex);
		public abstract void Next();
		public abstract void Play(int sceneIndex);
		public abstract void Previous();
		public abstract void Stop();
		public abstract void Update(double deltaTime);

		protected virtual void OnActiveSceneChanged(ScenePlayerListEntry sceneEntryChanged)
		{
			ActiveSceneChanged?.Invoke(this, sceneEntryChanged);
		}

		protected virtual void OnIsPlayingChanged()
		{
			IsPlayingChanged?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnSceneDurationUpdated()
		{
			SceneDurationUpdated?.Invoke(this, EventArgs.Empty);
		}
	}
}
