/*
 * Tests for the BASS-backed engine wrapper and for SoundPlayer. The engine tests use the real
 * engine from SoundFolders.Engine, with sleeps that let a 250 ms sample finish. Failures must
 * surface as ExternalException whose ErrorCode equals the BASS error value. The static counters
 * CreatedSounds and DestroyedSounds are compared as deltas, since other tests change them.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using SoundValleyLibrary;
using SoundValleyLibrary.SoundEngineWrapper;
using SoundValleyLibrary.SoundSources;
using Un4seen.Bass;
using Xunit;

namespace SoundValley.Tests.SoundValleyLibrary
{
    public class SoundEngineTests
    {
        [Fact]
        public void EngineLoadsPlaysPlacesAndFreesSounds()
        {
            using (var folders = new SoundFolders())
            {
                BassSoundEngineWrapper engine = SoundFolders.Engine();
                Assert.Same(engine, BassSoundEngineWrapper.GetInstance());
                // Two devices are expected: index 1 is default and enabled, and index 0 is not the
                // default.
                Assert.Equal(2, engine.GetSoundDevicesCount());
                SoundDeviceInfo info = engine.GetSoundDeviceInfo(1);
                Assert.True(info.IsDefault && info.IsEnabled);
                Assert.False(engine.GetSoundDeviceInfo(0).IsDefault);

                int created = SoundEngineWrapperBase.CreatedSounds, destroyed = SoundEngineWrapperBase.DestroyedSounds;
                object sound = engine.LoadSound(Path.Combine(folders.Sounds, "tweet.ogg"), false);
                Assert.Equal(created + 1, SoundEngineWrapperBase.CreatedSounds);
                // Lengths are in milliseconds: 250 for tweet.ogg here and 500 for wind.ogg below,
                // stored as 0.5 in the samples settings.
                Assert.Equal(250, engine.GetSoundLength(sound));
                Assert.False(engine.IsPlaying(sound));

                engine.SetSoundVolume(sound, 0.5f);
                engine.SetSoundPosition(sound, 1, 2, 3);
                engine.SetRolloffFactor(2);
                engine.PlaySound(sound);
                Assert.True(engine.IsPlaying(sound));
                // A 400 ms sleep outlasts the 250 ms sample, so it has stopped; the looped copy
                // below is still playing after the same sleep.
                Thread.Sleep(400);
                Assert.False(engine.IsPlaying(sound));

                engine.FreeSound(sound);
                Assert.Equal(destroyed + 1, SoundEngineWrapperBase.DestroyedSounds);
                // After FreeSound, playing the stale handle throws with BASS_ERROR_HANDLE.
                Assert.Equal((int)BASSError.BASS_ERROR_HANDLE, Assert.Throws<ExternalException>(() => engine.PlaySound(sound)).ErrorCode);

                object looped = engine.LoadSound(Path.Combine(folders.Sounds, "tweet.ogg"), true);
                engine.PlaySound(looped);
                Thread.Sleep(400);
                Assert.True(engine.IsPlaying(looped));
                engine.StopSound(looped);
                Assert.False(engine.IsPlaying(looped));
                engine.FreeSound(looped);
            }
        }

        [Fact]
        public void FailuresCarryTheBassErrorCode()
        {
            using (var folders = new SoundFolders())
            {
                BassSoundEngineWrapper engine = SoundFolders.Engine();
                // The settings XML exists but is not audio, so loading it gives FORMAT rather than
                // FILEOPEN.
                string notOgg = Path.Combine(folders.Sounds, "samples_settings.xml");

                Assert.Equal((int)BASSError.BASS_ERROR_FILEOPEN, Assert.Throws<ExternalException>(() => engine.LoadSound(Path.Combine(folders.Sounds, "missing.ogg"), false)).ErrorCode);
                Assert.Equal((int)BASSError.BASS_ERROR_FORMAT, Assert.Throws<ExternalException>(() => engine.LoadSound(notOgg, false)).ErrorCode);
                // Initializing again while already initialized gives ALREADY, and asking for
                // device 5 gives DEVICE.
                Assert.Equal((int)BASSError.BASS_ERROR_ALREADY, Assert.Throws<ExternalException>(() => engine.InitializeDevice(-1, IntPtr.Zero)).ErrorCode);
                Assert.Equal((int)BASSError.BASS_ERROR_DEVICE, Assert.Throws<ExternalException>(() => engine.GetSoundDeviceInfo(5)).ErrorCode);
            }
        }

        [Fact]
        public void DisposeFreesTheLibraryAndItsSounds()
        {
            using (var folders = new SoundFolders())
            {
                // Sounds of earlier tests are freed by their finalizers while the engine still holds them.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                BassSoundEngineWrapper engine = SoundFolders.Engine();
                object sound = engine.LoadSound(Path.Combine(folders.Sounds, "wind.ogg"), false);
                engine.Dispose();
                // After Dispose, IsPlaying on an old sound returns false instead of throwing,
                // while LoadSound throws with BASS_ERROR_INIT.
                Assert.False(engine.IsInitialized);
                Assert.False(engine.IsPlaying(sound));
                Assert.Equal((int)BASSError.BASS_ERROR_INIT, Assert.Throws<ExternalException>(() => engine.LoadSound(Path.Combine(folders.Sounds, "wind.ogg"), false)).ErrorCode);

                // Re-initializing the device does not bring back the sound loaded before Dispose;
                // its handle is rejected.
                engine.InitializeDevice(-1, IntPtr.Zero);
                Assert.Equal((int)BASSError.BASS_ERROR_HANDLE, Assert.Throws<ExternalException>(() => engine.PlaySound(sound)).ErrorCode);
            }
        }
    }

    public class SoundPlayerTests
    {
        [Fact]
        public void PlayerLoadsPlaysMeasuresAndFreesOneSound()
        {
            using (var folders = new SoundFolders())
            {
                var engine = new RecordingEngine();
                int destroyed = SoundEngineWrapperBase.DestroyedSounds;
                var player = new SoundPlayer();
                // Initialize takes the full path, while SoundShortFileName keeps only the file
                // name.
                player.Initialize(engine, Path.Combine(folders.Sounds, "wind.ogg"), true);

                Assert.Equal("wind.ogg", player.SoundShortFileName);
                Assert.True(player.Looped);
                Assert.Equal(500, player.GetSoundLength());
                player.SetSoundVolume(0.25f);
                player.SetSoundPosition(1, 0, -1);
                player.PlaySound();
                Assert.True(player.IsSoundPlaying());
                Assert.Equal(0.25f, Assert.Single(engine.Volumes).Value);
                Assert.Equal(new[] { 1f, 0f, -1f }, Assert.Single(engine.Positions).Value);
                player.StopSound();
                Assert.False(player.IsSoundPlaying());

                // Initializing again frees the previously loaded sound, which adds one to
                // DestroyedSounds.
                player.Initialize(engine, Path.Combine(folders.Sounds, "tweet.ogg"), false);
                Assert.Equal(destroyed + 1, SoundEngineWrapperBase.DestroyedSounds);
                Assert.Equal(250, player.GetSoundLength());

                player.Dispose();
                // The second Dispose frees nothing more, so the total stays at two destroyed.
                player.Dispose();
                Assert.Equal(destroyed + 2, SoundEngineWrapperBase.DestroyedSounds);
            }
        }

        [Fact]
        public void CallsBeforeInitializeAreIgnored()
        {
            // Before Initialize, every call is ignored and returns a default: not playing, length
            // 0, an empty name. Dispose does no harm, and a null engine throws
            // ArgumentNullException.
            var player = new SoundPlayer();
            player.PlaySound();
            player.SetSoundVolume(1);
            Assert.False(player.IsSoundPlaying());
            Assert.Equal(0, player.GetSoundLength());
            Assert.Equal(string.Empty, player.SoundShortFileName);
            player.Dispose();
            Assert.Throws<ArgumentNullException>(() => player.Initialize(null, "a.ogg", false));
        }
    }
}
