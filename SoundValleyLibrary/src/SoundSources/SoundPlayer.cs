/*
 * Wraps one sound loaded through a SoundEngineWrapperBase, keeping the engine's returned handle as
 * an opaque object. Initialize must run first: until then, the length, playing, play, position,
 * volume and stop members return defaults or do nothing. Afterwards each of them forwards the
 * stored handle to the engine. Dispose or the finalizer frees the handle through the same engine.
 */
using System;
using System.IO;
using Helpers;
using SoundValleyLibrary.SoundEngineWrapper;
using SoundValleyLibrary.SoundSources.Interfaces;

namespace SoundValleyLibrary.SoundSources
{
    public sealed class SoundPlayer : ISoundPlayer
    {
        /// <summary>
        /// Handle returned by SoundEngine.LoadSound; null before the first Initialize and after
        /// Dispose frees it.
        /// </summary>
        private Object currentStoredSoundID;
        /// <summary>
        /// Guards Dispose(Boolean) so FreeSound runs at most once per instance.
        /// </summary>
        private Boolean disposed;

        #region Dispose

        ~SoundPlayer()
        {
            // Frees the engine sound if Dispose was never called.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The explicit call has already freed the handle, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }

        private void Dispose(Boolean disposing)
        {
            if (disposed) return;

            if (SoundEngine != null && currentStoredSoundID != null)
            {
                SoundEngine.FreeSound(currentStoredSoundID);
                currentStoredSoundID = null;
            }

            disposed = true;
        }

        #endregion

        #region Properties

        public Boolean IsInitialized { get; private set; }
        public Boolean Looped { get; private set; }

        public SoundEngineWrapperBase SoundEngine { get; private set; }

        public String SoundFullFileName { get; private set; }

        public String SoundShortFileName
        {
            get
            {
                // Example: a full name of "C:\sounds\a.wav" gives "a.wav".
                if (SoundFullFileName != null) return Path.GetFileName(SoundFullFileName);
                return String.Empty;
            }
        }

        #endregion

        public Int64 GetSoundLength()
        {
            // Uninitialized players report length 0 instead of passing a null handle to the
            // engine.
            if (!IsInitialized) return 0;

            return SoundEngine.GetSoundLength(currentStoredSoundID);
        }

        public void Initialize(SoundEngineWrapperBase soundEngineWrapper, String soundFullFilename, Boolean looped)
        {
            ExceptionHelper.ThrowIfNull(soundEngineWrapper, "soundEngineWrapper");
            ExceptionHelper.ThrowIfStringIsNullOrEmpty(soundFullFilename, "soundFullFilename");

            SoundEngine = soundEngineWrapper;
            SoundFullFileName = soundFullFilename;
            Looped = looped;

            // On re-initialization the earlier sound is stopped and freed before a new handle
            // replaces it.
            if (currentStoredSoundID != null)
            {
                StopSound();
                SoundEngine.FreeSound(currentStoredSoundID);
            }
            currentStoredSoundID = SoundEngine.LoadSound(SoundFullFileName, Looped);

            // Set only after LoadSound returns, so a throw from the first load leaves every
            // playback member a no-op.
            IsInitialized = true;
        }

        public Boolean IsSoundPlaying()
        {
            if (!IsInitialized) return false;

            return SoundEngine.IsPlaying(currentStoredSoundID);
        }

        public void PlaySound()
        {
            if (!IsInitialized) return;

            SoundEngine.PlaySound(currentStoredSoundID);
        }

        public void SetSoundPosition(Single x, Single y, Single z)
        {
            if (!IsInitialized) return;

            SoundEngine.SetSoundPosition(currentStoredSoundID, x, y, z);
        }

        public void SetSoundVolume(Single volume)
        {
            if (!IsInitialized) return;

            SoundEngine.SetSoundVolume(currentStoredSoundID, volume);
        }

        public void StopSound()
        {
            if (!IsInitialized) return;

            SoundEngine.StopSound(currentStoredSoundID);
        }
    }
}
