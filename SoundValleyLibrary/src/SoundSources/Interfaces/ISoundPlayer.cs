/*
 * Player bound to one engine and one sample file. Initialize must come first; after it, play,
 * stop, volume, position and length all act on that sample.
 */
using System;
using SoundValleyLibrary.SoundEngineWrapper;

namespace SoundValleyLibrary.SoundSources.Interfaces
{
    public interface ISoundPlayer : IDisposable
    {
        #region Properties

        Boolean IsInitialized { get; }
        Boolean Looped { get; }
        SoundEngineWrapperBase SoundEngine { get; }
        String SoundFullFileName { get; }
        String SoundShortFileName { get; }

        #endregion

        #region Methods

        Int64 GetSoundLength();
        /// <summary>
        /// The looped flag is fixed here and read back through Looped.
        /// </summary>
        void Initialize(SoundEngineWrapperBase soundEngineWrapper, string soundFullFilename, Boolean looped);
        Boolean IsSoundPlaying();
        void PlaySound();
        void SetSoundPosition(Single x, Single y, Single z);
        void SetSoundVolume(Single volume);
        void StopSound();

        #endregion
    }
}
