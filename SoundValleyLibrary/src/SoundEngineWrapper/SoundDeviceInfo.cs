/*
 * Plain data record describing one sound output device, as returned by
 * SoundEngineWrapperBase.GetSoundDeviceInfo. ToString joins all five fields into one readable
 * line.
 */
namespace SoundValleyLibrary.SoundEngineWrapper
{
    public sealed class SoundDeviceInfo
    {
        public string Driver;
        public string ID;
        public bool IsDefault;
        public bool IsEnabled;
        public string Name;

        public override string ToString()
        {
            return string.Format("Name: {0}; ID: {1}; Driver: {2}; IsDefault: {3}; IsEnabled: {4}", Name, ID, Driver,
                                 IsDefault, IsEnabled);
        }
    }
}
