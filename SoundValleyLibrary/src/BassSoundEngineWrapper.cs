using System;
using System.Runtime.InteropServices;
using System.Threading;
using SoundValleyLibrary.SoundEngineWrapper;
using Un4seen.Bass;

namespace SoundValleyLibrary
{
    /// <summary>
    /// The sound engine over the BASS audio library: one instance for the process. Sounds are BASS
    /// 3D streams, referred to by their stream handle.
    /// </summary>
    public sealed class BassSoundEngineWrapper : SoundEngineWrapperBase
    {
        #region Fields

        private const int OUTPUT_FREQUENCY = 44100;

        private static readonly object instanceLock = new object();
        private static BassSoundEngineWrapper instance;

        #endregion

        #region Constructors

        private BassSoundEngineWrapper()
        {
        }

        #endregion

        #region Methods

        public static BassSoundEngineWrapper GetInstance()
        {
            lock (instanceLock)
            {
                return instance ?? (instance = new BassSoundEngineWrapper());
            }
        }

        /// <summary>
        /// Frees the library and every sound still loaded; the device can then be initialized again.
        /// </summary>
        public override void Dispose()
        {
            if (IsInitialized)
            {
                Check(Bass.BASS_Free());
                IsInitialized = false;
            }
        }

        public override void FreeSound(Object soundID)
        {
            Check(Bass.BASS_StreamFree((int)soundID));
            Interlocked.Increment(ref DestroyedSounds);
        }

        public override SoundDeviceInfo GetSoundDeviceInfo(Object device)
        {
            var info = new BASS_DEVICEINFO();
            Check(Bass.BASS_GetDeviceInfo(Convert.ToInt32(device), info));

            return new SoundDeviceInfo
                {
                    Name = info.name,
                    Driver = info.driver,
                    ID = info.id,
                    IsDefault = info.IsDefault,
                    IsEnabled = info.IsEnabled
                };
        }

        public override int GetSoundDevicesCount()
        {
            return Bass.BASS_GetDeviceCount();
        }

        /// <summary>
        /// Length in milliseconds.
        /// </summary>
        public override Int64 GetSoundLength(Object soundID)
        {
            long bytes = Bass.BASS_ChannelGetLength((int)soundID);
            Check(bytes >= 0);
            double seconds = Bass.BASS_ChannelBytes2Seconds((int)soundID, bytes);
            Check(seconds >= 0);

            return (Int64)Math.Round(seconds * 1000);
        }

        /// <summary>
        /// Device -1 is the default device.
        /// </summary>
        public override void InitializeDevice(Object device, IntPtr handle)
        {
            Check(Bass.BASS_Init(Convert.ToInt32(device), OUTPUT_FREQUENCY, BASSInit.BASS_DEVICE_3D, handle));
            IsInitialized = true;
        }

        public override Boolean IsPlaying(Object soundID)
        {
            return Bass.BASS_ChannelIsActive((int)soundID) == BASSActive.BASS_ACTIVE_PLAYING;
        }

        /// <summary>
        /// Loads the file as a mono 3D stream and returns its handle.
        /// </summary>
        public override Object LoadSound(String fileName, Boolean looped)
        {
            BASSFlag flags = BASSFlag.BASS_SAMPLE_3D | BASSFlag.BASS_SAMPLE_MONO;
            if (looped)
            {
                flags |= BASSFlag.BASS_SAMPLE_LOOP;
            }

            int handle = Bass.BASS_StreamCreateFile(fileName, 0, 0, flags);
            Check(handle != 0);
            Interlocked.Increment(ref CreatedSounds);

            return handle;
        }

        public override void PlaySound(Object soundID)
        {
            Check(Bass.BASS_ChannelPlay((int)soundID, false));
        }

        public override void SetRolloffFactor(Single rolloff)
        {
            // Negative distance and doppler factors leave those as they are.
            Check(Bass.BASS_Set3DFactors(-1, rolloff, -1));
            Check(Bass.BASS_Apply3D());
        }

        public override void SetSoundPosition(Object soundID, Single x, Single y, Single z)
        {
            Check(Bass.BASS_ChannelSet3DPosition((int)soundID, new BASS_3DVECTOR(x, y, z), null, null));
            Check(Bass.BASS_Apply3D());
        }

        public override void SetSoundVolume(Object soundID, Single volume)
        {
            Check(Bass.BASS_ChannelSetAttribute((int)soundID, BASSAttribute.BASS_ATTRIB_VOL, volume));
        }

        public override void StopSound(Object soundID)
        {
            Check(Bass.BASS_ChannelStop((int)soundID));
        }

        /// <summary>
        /// Turns a failed BASS call into an exception whose ErrorCode is the BASS error code.
        /// </summary>
        private static void Check(bool succeeded)
        {
            if (!succeeded)
            {
                BASSError error = Bass.BASS_ErrorGetCode();
                throw new ExternalException(string.Format("BASS call failed: {0}.", error), (int)error);
            }
        }

        #endregion
    }
}
