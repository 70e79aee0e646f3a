// Stand-in for the BASS .NET audio library (Un4seen.Bass), which no registry here serves.
// It holds only the calls that BassSoundEngineWrapper makes. It stands in for an audio device:
// nothing is heard, but each stream keeps its real state: its length read from the .ogg file
// (decoded by NVorbis), playing from play until that length has passed in real time, until it is
// stopped, or on and on when looped; its volume and 3D position; and the device it was
// initialized on.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using NVorbis;

namespace Un4seen.Bass
{
    public static class Bass
    {
        private const int BYTES_PER_SAMPLE = 2;

        private static readonly object sync = new object();
        /// <summary>
        /// A fixed table of two devices, the first standing for no sound; BASS lists the devices
        /// the system actually has.
        /// </summary>
        private static readonly BASS_DEVICEINFO[] devices =
            {
                new BASS_DEVICEINFO { name = "No sound", driver = string.Empty, id = string.Empty, IsEnabled = true },
                new BASS_DEVICEINFO { name = "Default", driver = "stand-in", id = "default", IsEnabled = true, IsDefault = true }
            };
        private static readonly Dictionary<int, Stream> streams = new Dictionary<int, Stream>();

        private static int initializedDevice = -1;
        private static bool device3D;
        /// <summary>
        /// One error code for the whole process, from whichever thread failed last; BASS keeps the
        /// error code per thread.
        /// </summary>
        private static BASSError lastError;
        private static int nextHandle = 1;
        private static float rolloffFactor = 1f;
        private static float pendingRolloffFactor = 1f;

        public static bool BASS_Apply3D()
        {
            lock (sync)
            {
                if (!CheckInitialized())
                {
                    return false;
                }
                rolloffFactor = pendingRolloffFactor;
                foreach (Stream stream in streams.Values)
                {
                    stream.Position = stream.PendingPosition ?? stream.Position;
                }
                return Succeed();
            }
        }

        public static long BASS_ChannelGetLength(int handle)
        {
            lock (sync)
            {
                Stream stream = Find(handle);
                return stream == null ? -1 : stream.LengthBytes;
            }
        }

        public static double BASS_ChannelBytes2Seconds(int handle, long pos)
        {
            lock (sync)
            {
                Stream stream = Find(handle);
                if (stream == null)
                {
                    return -1;
                }
                return stream.ToSeconds(pos);
            }
        }

        public static BASSActive BASS_ChannelIsActive(int handle)
        {
            lock (sync)
            {
                Stream stream = Find(handle);
                // Only playing or stopped is reported here; BASS also reports paused and stalled
                // channels.
                return stream != null && stream.IsPlaying ? BASSActive.BASS_ACTIVE_PLAYING : BASSActive.BASS_ACTIVE_STOPPED;
            }
        }

        /// <summary>
        /// Playing again without restart resumes where the stream was stopped; a stream that
        /// played to its end starts over.
        /// </summary>
        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            lock (sync)
            {
                Stream stream = Find(handle);
                if (stream == null)
                {
                    return false;
                }
                if (restart || !stream.IsPlaying)
                {
                    double position = stream.PlayedSeconds;
                    stream.StartSeconds = restart || position >= stream.LengthSeconds ? 0 : position;
                    stream.StartTimestamp = Stopwatch.GetTimestamp();
                    stream.Playing = true;
                }
                return Succeed();
            }
        }

        /// <summary>
        /// Orientation and velocity are ignored here and only the position is kept, while BASS also
        /// sets them on the channel.
        /// </summary>
        public static bool BASS_ChannelSet3DPosition(int handle, BASS_3DVECTOR pos, BASS_3DVECTOR orient, BASS_3DVECTOR vel)
        {
            lock (sync)
            {
                Stream stream = Find(handle);
                if (stream == null)
                {
                    return false;
                }
                if (!stream.Is3D)
                {
                    return Fail(BASSError.BASS_ERROR_NO3D);
                }
                if (pos != null)
                {
                    stream.PendingPosition = new BASS_3DVECTOR(pos.x, pos.y, pos.z);
                }
                return Succeed();
            }
        }

        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value)
        {
            lock (sync)
            {
                Stream stream = Find(handle);
                if (stream == null)
                {
                    return false;
                }
                // The attribute argument is ignored, so any attribute sets the volume; BASS sets
                // the attribute it is given.
                stream.Volume = value;
                return Succeed();
            }
        }

        public static bool BASS_ChannelStop(int handle)
        {
            lock (sync)
            {
                Stream stream = Find(handle);
                if (stream == null)
                {
                    return false;
                }
                stream.StartSeconds = stream.PlayedSeconds;
                stream.Playing = false;
                return Succeed();
            }
        }

        public static BASSError BASS_ErrorGetCode()
        {
            lock (sync)
            {
                return lastError;
            }
        }

        /// <summary>
        /// Frees every stream and leaves the device, so that it can be initialized again.
        /// </summary>
        public static bool BASS_Free()
        {
            lock (sync)
            {
                if (!CheckInitialized())
                {
                    return false;
                }
                streams.Clear();
                initializedDevice = -1;
                return Succeed();
            }
        }

        public static int BASS_GetDeviceCount()
        {
            return devices.Length;
        }

        public static bool BASS_GetDeviceInfo(int device, BASS_DEVICEINFO info)
        {
            lock (sync)
            {
                if (device < 0 || device >= devices.Length || info == null)
                {
                    return Fail(BASSError.BASS_ERROR_DEVICE);
                }
                info.name = devices[device].name;
                info.driver = devices[device].driver;
                info.id = devices[device].id;
                info.IsDefault = devices[device].IsDefault;
                info.IsEnabled = devices[device].IsEnabled;
                return Succeed();
            }
        }

        /// <summary>
        /// Device -1 is the default device. The window handle only tells the real library which
        /// window owns the sound, so it is not kept.
        /// </summary>
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            lock (sync)
            {
                // The output rate freq is not used here, while BASS mixes at that rate.
                int chosen = device == -1 ? Array.FindIndex(devices, d => d.IsDefault) : device;
                if (chosen < 0 || chosen >= devices.Length)
                {
                    return Fail(BASSError.BASS_ERROR_DEVICE);
                }
                if (initializedDevice != -1)
                {
                    return Fail(BASSError.BASS_ERROR_ALREADY);
                }
                initializedDevice = chosen;
                device3D = (flags & BASSInit.BASS_DEVICE_3D) != 0;
                return Succeed();
            }
        }

        public static bool BASS_Set3DFactors(float distf, float rollf, float doppf)
        {
            lock (sync)
            {
                if (!CheckInitialized())
                {
                    return false;
                }
                if (!device3D)
                {
                    return Fail(BASSError.BASS_ERROR_NO3D);
                }
                // A negative factor leaves the current one; distance and doppler factors are not kept.
                if (rollf >= 0)
                {
                    pendingRolloffFactor = rollf;
                }
                return Succeed();
            }
        }

        /// <summary>
        /// Opens an Ogg Vorbis file from offset to its end (length 0) as a stream; returns its
        /// handle, or 0 on failure.
        /// </summary>
        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            lock (sync)
            {
                if (!CheckInitialized())
                {
                    return 0;
                }
                // A 3D stream with more than one channel is accepted here when BASS_SAMPLE_MONO is
                // missing; BASS requires a 3D stream to be mono.
                if ((flags & BASSFlag.BASS_SAMPLE_3D) != 0 && !device3D)
                {
                    Fail(BASSError.BASS_ERROR_NO3D);
                    return 0;
                }

                FileStream fileStream;
                try
                {
                    fileStream = File.OpenRead(file);
                    fileStream.Seek(offset, SeekOrigin.Begin);
                }
                catch (Exception)
                {
                    Fail(BASSError.BASS_ERROR_FILEOPEN);
                    return 0;
                }

                var stream = new Stream
                    {
                        Is3D = (flags & BASSFlag.BASS_SAMPLE_3D) != 0,
                        Looped = (flags & BASSFlag.BASS_SAMPLE_LOOP) != 0,
                        Volume = 1f
                    };
                try
                {
                    // Only Ogg Vorbis files open here, and the length argument is ignored; BASS
                    // also reads WAV, MP3 and AIFF, and for a non-zero length it stops the stream
                    // there.
                    using (var reader = new VorbisReader(fileStream, true))
                    {
                        // A mono stream is mixed down to one channel, as a 3D stream must be.
                        stream.Channels = (flags & BASSFlag.BASS_SAMPLE_MONO) != 0 ? 1 : reader.Channels;
                        stream.SampleRate = reader.SampleRate;
                        stream.LengthBytes = reader.TotalSamples * stream.Channels * BYTES_PER_SAMPLE;
                    }
                }
                catch (Exception)
                {
                    fileStream.Dispose();
                    Fail(BASSError.BASS_ERROR_FORMAT);
                    return 0;
                }
                if (stream.SampleRate <= 0 || stream.Channels <= 0)
                {
                    Fail(BASSError.BASS_ERROR_FORMAT);
                    return 0;
                }

                int handle = nextHandle++;
                streams.Add(handle, stream);
                Succeed();
                return handle;
            }
        }

        public static bool BASS_StreamFree(int handle)
        {
            lock (sync)
            {
                if (Find(handle) == null)
                {
                    return false;
                }
                streams.Remove(handle);
                return Succeed();
            }
        }

        private static bool CheckInitialized()
        {
            return initializedDevice != -1 || Fail(BASSError.BASS_ERROR_INIT);
        }

        private static bool Fail(BASSError error)
        {
            lastError = error;
            return false;
        }

        private static Stream Find(int handle)
        {
            Stream stream;
            if (streams.TryGetValue(handle, out stream))
            {
                return stream;
            }
            Fail(BASSError.BASS_ERROR_HANDLE);
            return null;
        }

        private static bool Succeed()
        {
            lastError = BASSError.BASS_OK;
            return true;
        }

        private sealed class Stream
        {
            public int Channels;
            public bool Is3D;
            public long LengthBytes;
            public bool Looped;
            public BASS_3DVECTOR PendingPosition;
            public bool Playing;
            public BASS_3DVECTOR Position;
            public int SampleRate;
            public double StartSeconds;
            public long StartTimestamp;
            public float Volume;

            public bool IsPlaying
            {
                get { return Playing && (Looped || PlayedSeconds < LengthSeconds); }
            }

            public double LengthSeconds
            {
                get { return ToSeconds(LengthBytes); }
            }

            /// <summary>
            /// Seconds into the stream; a looped stream wraps at its length.
            /// </summary>
            public double PlayedSeconds
            {
                get
                {
                    double seconds = StartSeconds;
                    if (Playing)
                    {
                        seconds += (double)(Stopwatch.GetTimestamp() - StartTimestamp) / Stopwatch.Frequency;
                    }
                    if (Looped && LengthSeconds > 0)
                    {
                        return seconds % LengthSeconds;
                    }
                    return Math.Min(seconds, LengthSeconds);
                }
            }

            public double ToSeconds(long bytes)
            {
                return (double)bytes / (SampleRate * Channels * BYTES_PER_SAMPLE);
            }
        }
    }
}
