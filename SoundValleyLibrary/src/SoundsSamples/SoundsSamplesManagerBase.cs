/*
 * Abstract contract for loading, querying and saving sample settings from a sounds folder.
 */
using System.Collections.Generic;
using SoundValleyLibrary.SoundEngineWrapper;

namespace SoundValleyLibrary.SoundsSamples
{
	public abstract class SoundsSamplesManagerBase
	{
		public virtual List<SoundSampleData> SoundSamplesList { get; protected set; }
		public virtual string SoundsPath { get; protected set; }

		public abstract double GetSoundSampleDuration(string sampleFileName);
		public abstract double GetSoundSampleNormalization(string sampleFileName);
		/// <summary>
		/// ScenePlayer treats a true result as new samples being found in the folder.
		/// </summary>
		public abstract bool LoadSoundsSamplesSettings(string soundsPath, bool rereadFiles);
		public abstract void SaveSoundsSamplesSettings();
		public abstract void SaveSoundsSamplesSettings(string shortFileName);
	}
}
