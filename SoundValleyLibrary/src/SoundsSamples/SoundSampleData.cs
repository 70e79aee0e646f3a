/*
 * Stores per-sample settings serialized as XML attributes: file name, size, duration and
 * normalization volume.
 */
using System;
using System.Xml.Serialization;

namespace SoundValleyLibrary.SoundsSamples
{
	[Serializable]
	public class SoundSampleData
	{
		private double normalizationVolume;

		[XmlAttribute]
		public virtual double Duration { get; set; }
		[XmlAttribute]
		public long FileSize { get; set; }
		[XmlIgnore]
		public bool IsNew { get; set; }
		[XmlAttribute]
		public virtual double NormalizationVolume
		{
			get
			{
				return normalizationVolume;
			}
			set
			{
				// Negative values are raised to 0; no upper bound is applied here.
				normalizationVolume = (value < 0.0d) ? 0.0d : value;
			}
		}
		[XmlAttribute]
		public virtual string ShortFileName { get; set; }

		public override string ToString()
		{
			return ShortFileName;
		}
	}
}
