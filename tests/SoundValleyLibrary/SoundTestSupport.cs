/*
 * Test fixtures for the sound library: SoundFolders copies the Data folders beside the test
 * binaries into a fresh temporary directory per instance and removes it on Dispose, and its static
 * Engine method hands out the process-wide BASS wrapper, initializing the device only on first
 * use. RecordingEngine wraps that same shared engine, forwarding each call while logging what each
 * sound id was given, so tests can check what the code under test asked of the engine. Neither
 * class disposes the shared engine, so every fixture in a run reuses one initialized device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SoundValleyLibrary;
using SoundValleyLibrary.SoundEngineWrapper;

namespace SoundValley.Tests.SoundValleyLibrary
{
    /// <summary>
    /// A copy of tests/Data (Sounds: tweet.ogg 0.25 s, wind.ogg 0.5 s and their catalogue; Scenes:
    /// forest.scn and meadow.scn) in a temporary folder, and the engine initialized on the default device.
    /// </summary>
    internal sealed class SoundFolders : IDisposable
    {
        public SoundFolders()
        {
            // A new Guid per instance keeps each test's folder separate, so tests running at the
            // same time never copy into or delete one another's files.
            Root = Path.Combine(Path.GetTempPath(), "soundvalley-" + Guid.NewGuid());
            foreach (string folder in new[] { "Sounds", "Scenes" })
            {
                Directory.CreateDirectory(Path.Combine(Root, folder));
                // The source is the Data folder in the build output; if Data/Sounds or Data/Scenes
                // is missing there, GetFiles throws and no fixture can be built.
                foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Data", folder)))
                {
                    File.Copy(file, Path.Combine(Root, folder, Path.GetFileName(file)));
                }
            }
        }

        public string Root { get; private set; }
        public string Scenes { get { return Path.Combine(Root, "Scenes"); } }
        public string Sounds { get { return Path.Combine(Root, "Sounds"); } }

        public static BassSoundEngineWrapper Engine()
        {
            BassSoundEngineWrapper engine = BassSoundEngineWrapper.GetInstance();
            // GetInstance returns the one shared wrapper, so this check makes the device
            // initialization happen once per process rather than once per call.
            if (!engine.IsInitialized)
            {
                engine.InitializeDevice(-1, IntPtr.Zero);
            }
            return engine;
        }

        public void Dispose()
        {
            // Recursive delete also removes files a test wrote here, such as catalogues and copied
            // sounds.
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Passes every call to the BASS engine and notes what each sound was given.
    /// </summary>
    internal sealed class RecordingEngine : SoundEngineWrapperBase
    {
        /// <summary>
        /// Constructing a recorder initializes the shared device if needed, and every forwarded
        /// call goes to that single instance.
        /// </summary>
        private readonly SoundEngineWrapperBase engine = SoundFolders.Engine();

        /// <summary>
        /// Each map below is keyed by the sound id cast to int, so the wrapped engine must hand out
        /// boxed int ids or the casts throw.
        /// </summary>
        public readonly Dictionary<int, string> Files = new Dictionary<int, string>();
        /// <summary>
        /// Holds only the latest position per sound; earlier calls are overwritten.
        /// </summary>
        public readonly Dictionary<int, float[]> Positions = new Dictionary<int, float[]>();
        /// <summary>
        /// Keeps every play in call order, duplicates included, unlike the maps.
        /// </summary>
        public readonly List<int> Played = new List<int>();
        public readonly Dictionary<int, float> Volumes = new Dictionary<int, float>();
        /// <summary>
        /// NaN differs from every real rolloff, so a test can tell that SetRolloffFactor was never
        /// called.
        /// </summary>
        public float Rolloff = float.NaN;

        /// <summary>
        /// Empty so that disposing a recorder leaves the shared engine usable by later tests.
        /// </summary>
        public override void Dispose() { }
        public override void FreeSound(object soundID) { engine.FreeSound(soundID); }
        public override SoundDeviceInfo GetSoundDeviceInfo(object device) { return engine.GetSoundDeviceInfo(device); }
        public override int GetSoundDevicesCount() { return engine.GetSoundDevicesCount(); }
        public override long GetSoundLength(object soundID) { return engine.GetSoundLength(soundID); }
        public override void InitializeDevice(object device, IntPtr handle) { }
        public override bool IsPlaying(object soundID) { return engine.IsPlaying(soundID); }
        /// <summary>
        /// The id is logged before forwarding, so a play is recorded even if the engine call fails.
        /// </summary>
        public override void PlaySound(object soundID) { Played.Add((int)soundID); engine.PlaySound(soundID); }
        public override void SetRolloffFactor(float rolloff) { Rolloff = rolloff; engine.SetRolloffFactor(rolloff); }
        public override void SetSoundVolume(object soundID, float volume) { Volumes[(int)soundID] = volume; engine.SetSoundVolume(soundID, volume); }
        public override void StopSound(object soundID) { engine.StopSound(soundID); }

        public override object LoadSound(string fileName, bool looped)
        {
            object soundID = engine.LoadSound(fileName, looped);
            Files[(int)soundID] = Path.GetFileName(fileName);
            return soundID;
        }

        public override void SetSoundPosition(object soundID, float x, float y, float z)
        {
            Positions[(int)soundID] = new[] { x, y, z };
            engine.SetSoundPosition(soundID, x, y, z);
        }

        public List<int> PlayedOf(string shortFileName)
        {
            // Files is indexed directly, so an id that was played without being loaded through
            // this recorder throws KeyNotFoundException.
            return Played.FindAll(id => Files[id] == shortFileName);
        }
    }
}
