/*
 * Abstract scene contract used by the player. Name, description, enabled state, normalization and
 * the source list go to XML. Volume, mute, loud-sound permission and initialization state exist
 * only at runtime.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SoundValleyLibrary.Common.Interfaces;
using SoundValleyLibrary.SoundEngineWrapper;
using SoundValleyLibrary.SoundsSamples;
using SoundValleyLibrary.SoundSources;

namespace SoundValleyLibrary.Scene
{
	[Serializable]
	[XmlInclude(typeof(SingleScene))]
	[XmlInclude(typeof(Moving3DSoundSource))]
	public abstract class SingleSceneBase: IUpdatable
	{
		[XmlIgnore]
		public virtual bool AllowLoudSounds { get; set; }
		public virtual string Description { get; set; }
		public virtual bool Enabled { get; set; }
		[XmlIgnore]
		public virtual string ErrorMessage { get; protected set; }
		[XmlIgnore]
		public virtual bool InitializedWithErrors { get; protected set; }
		[XmlIgnore]
		public virtual bool IsInitialized { get; protected set; }
		[XmlIgnore]
		public virtual double MasterVolume { get; set; }
		/// <summary>
		/// The serialized list of sound sources; XmlInclude on the class allows derived source
		/// types in it.
		/// </summary>
		public virtual List<Moving3DSoundSourceBase> Moving3DSoundSourcesList { get; set; }
		[XmlIgnore]
		public virtual bool Mute { get; set; }
		public virtual string Name { get; set; }
		public virtual double NormalizationVolume { get; set; }

		public abstract void Initialize(SoundEngineWrapperBase soundEngineWrapper, SoundsSamplesManagerBase soundsSamplesManager);
		public abstract void StopPlayingAllSounds();
		public abstract void Update(double deltaTime);
	}
}
