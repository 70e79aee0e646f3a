// Stand-in for the BASS .NET audio library (Un4seen.Bass): the types that BassSoundEngineWrapper uses.
using System;

namespace Un4seen.Bass
{
    [Flags]
    public enum BASSInit
    {
        BASS_DEVICE_DEFAULT = 0,
        BASS_DEVICE_3D = 4
    }

    [Flags]
    public enum BASSFlag
    {
        BASS_DEFAULT = 0,
        BASS_SAMPLE_MONO = 2,
        BASS_SAMPLE_LOOP = 4,
        BASS_SAMPLE_3D = 8
    }

    /// <summary>
    /// Only two states are defined here; BASS also has stalled and paused.
    /// </summary>
    public enum BASSActive
    {
        BASS_ACTIVE_STOPPED = 0,
        BASS_ACTIVE_PLAYING = 1
    }

    public enum BASSAttribute
    {
        BASS_ATTRIB_VOL = 2
    }

    public enum BASSError
    {
        BASS_OK = 0,
        BASS_ERROR_FILEOPEN = 2,
        BASS_ERROR_HANDLE = 5,
        BASS_ERROR_FORMAT = 6,
        BASS_ERROR_INIT = 8,
        BASS_ERROR_ALREADY = 14,
        BASS_ERROR_NO3D = 21,
        BASS_ERROR_DEVICE = 23
    }

    public sealed class BASS_DEVICEINFO
    {
        public string driver;
        public string id;
        public string name;

        public bool IsDefault { get; internal set; }
        public bool IsEnabled { get; internal set; }
    }

    public sealed class BASS_3DVECTOR
    {
        public float x;
        public float y;
        public float z;

        public BASS_3DVECTOR(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
