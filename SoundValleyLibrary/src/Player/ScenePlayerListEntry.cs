/*
 * Holds one playlist row: which scene file it points to and whether it is enabled; its display
 * data is refreshed from the file.
 */
using System;
using System.Xml.Serialization;

namespace SoundValleyLibrary.Player
{
	[Serializable]
	public sealed class ScenePlayerListEntry
	{
		[XmlIgnore]
		public bool IsActive { get; set; }

		[XmlAttribute]
		public bool IsSceneEnabled { get; set; }

		[XmlIgnore]
		public string SceneDescription { get; set; }

		/// <summary>
		/// Sort key saved to XML; kept as even numbers so a move by 3 lands between neighbours.
		/// </summary>
		[XmlAttribute]
		public int SceneFakeNumber { get; set; }

		[XmlIgnore]
		public string SceneName { get; set; }

		[XmlIgnore]
		public int SceneNumber { get; set; }

		[XmlAttribute]
		public string SceneShortFilename { get; set; }
	}
}
