/*
 * Defines the abstract sound source that is updated over time and stored through XmlSerializer.
 * Scalar settings are written as attributes, while the FloatingDoubleValue positions, the volume
 * and the song list become child elements. XmlIgnore keeps runtime state out of the file: the
 * engine, the samples manager, mute, master volume, the loud-sound switch and the initialization
 * flag. Derived types supply cloning, initialization against an engine wrapper and a samples
 * manager, per-step Update and stopping every sound.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Helpers;

using SoundValleyLibrary.Common.Interfaces;
using SoundValleyLibrary.UpdatableValues;
using SoundValleyLibrary.SoundEngineWrapper;
using SoundValleyLibrary.SoundsSamples;

namespace SoundValleyLibrary.SoundSources
{
    /// <summary>
    /// XmlInclude lets the serializer recognise Moving3DSoundSource and FloatingDoubleValue
    /// wherever this abstract type is declared.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof (Moving3DSoundSource))]
    [XmlInclude(typeof (FloatingDoubleValue))]
    public abstract class Moving3DSoundSourceBase : IUpdatable
    {
        public abstract Moving3DSoundSourceBase Clone();
        /// <summary>
        /// Callers pass the engine and the samples manager here. SoundEngine, SoundsSamplesManager
        /// and IsInitialized have protected setters, so only derived classes can fill them.
        /// </summary>
        public abstract void Initialize(SoundEngineWrapperBase soundEngineWrapper, SoundsSamplesManagerBase soundsSamplesManager);
        public abstract void StopPlayingAllSounds();
        public abstract void Update(double deltaTime);

        [XmlIgnore]
        public virtual bool AllowLoudSounds
        {
            get;
            set;
        }

        [XmlAttribute]
        public virtual string BackgroundSoundSampleShortFileName
        {
            get;
            set;
        }

        [XmlAttribute]
        public virtual double DeadAreaRadius
        {
            get;
            set;
        }

        [XmlAttribute]
        public virtual double DelayBetweenSongs
        {
            get;
            set;
        }

        [XmlAttribute]
        public virtual bool Enabled
        {
            get;
            set;
        }

        [XmlIgnore]
        public virtual bool IsInitialized
        {
            get;
            protected set;
        }

        [XmlIgnore]
        public virtual double MasterVolume
        {
            get;
            set;
        }

        [XmlIgnore]
        public virtual bool Mute
        {
            get;
            set;
        }

        [XmlAttribute]
        public virtual string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as a byte, so the attribute accepts only 0 to 255.
        /// </summary>
        [XmlAttribute]
        public virtual byte NumberOfClones
        {
            get;
            set;
        }

        /// <summary>
        /// Without XmlAttribute, each axis is written as a child element that carries its own Min,
        /// Max, Speed and Value attributes.
        /// </summary>
        public virtual FloatingDoubleValue PositionX
        {
            get;
            set;
        }

        public virtual FloatingDoubleValue PositionY
        {
            get;
            set;
        }

        public virtual FloatingDoubleValue PositionZ
        {
            get;
            set;
        }

        public virtual List<SongSettingsData> SongsList
        {
            get;
            set;
        }

        [XmlIgnore]
        public virtual SoundEngineWrapperBase SoundEngine
        {
            get;
            protected set;
        }

        [XmlIgnore]
        public virtual SoundsSamplesManagerBase SoundsSamplesManager
        {
            get;
            protected set;
        }

        [XmlAttribute]
        public virtual bool UpdateWhilePlaying
        {
            get;
            set;
        }

        public virtual FloatingDoubleValue Volume
        {
            get;
            set;
        }
    }
}
