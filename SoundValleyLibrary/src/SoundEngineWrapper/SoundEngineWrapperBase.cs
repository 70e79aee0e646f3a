/*
 * Abstract front for a sound engine. After InitializeDevice, samples are loaded by file name into
 * opaque handles, and the play, stop, volume, position, length and free calls take those handles
 * back. Devices are listed through GetSoundDevicesCount and GetSoundDeviceInfo.
 */
using System;

namespace SoundValleyLibrary.SoundEngineWrapper
{
    public abstract class SoundEngineWrapperBase : IDisposable
    {
        #region Fields

        /// <summary>
        /// Static tallies shared by every wrapper instance; nothing in this base class changes
        /// them.
        /// </summary>
        public static volatile int CreatedSounds;
        public static volatile int DestroyedSounds;

        #endregion

        #region Properties

        public virtual Boolean IsInitialized { get; protected set; }

        #endregion

        #region Methods

        public abstract void Dispose();
        public abstract void FreeSound(Object soundID);
        public abstract SoundDeviceInfo GetSoundDeviceInfo(Object device);
        public abstract int GetSoundDevicesCount();
        public abstract Int64 GetSoundLength(Object soundID);
        public abstract void InitializeDevice(Object device, IntPtr handle);
        public abstract Boolean IsPlaying(Object soundID);
        public abstract Object LoadSound(String fileName, Boolean looped);
        public abstract void PlaySound(Object soundID);
        public abstract void SetRolloffFactor(Single rolloff);
        public abstract void SetSoundPosition(Object soundID, Single x, Single y, Single z);
        public abstract void SetSoundVolume(Object soundID, Single volume);
        public abstract void StopSound(Object soundID);

        #endregion
    }
}
