/*
 * Runs ScenePlayer from the command line on the BASS engine. It takes the sounds folder and the
 * scenes folder as its two arguments, initializes the default output device and prints each event
 * the player raises. It lists the scenes it found, plays the first scene and then the next for
 * about two seconds each while passing the elapsed time to Update, and then stops. The device is
 * freed in finally. The last line compares how many sounds the engine created with how many it
 * destroyed.
 */
using System;
using System.Threading;
using SoundValleyLibrary;
using SoundValleyLibrary.Player;
using SoundValleyLibrary.SoundEngineWrapper;

namespace Example
{
    /// <summary>
    /// Plays the scenes of a scenes folder with the samples of a sounds folder, as a player program does.
    /// </summary>
    public static class Program
    {
        private const int UPDATE_MILLISECONDS = 100;
        /// <summary>
        /// Each Run sleeps 20 times for 100 ms, so each scene plays for about two seconds.
        /// </summary>
        private const int UPDATES_PER_SCENE = 20;

        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example <sounds folder> <scenes folder>");
                return 1;
            }

            BassSoundEngineWrapper soundEngine = BassSoundEngineWrapper.GetInstance();
            // Device -1 picks the default device, and IntPtr.Zero gives no owner window. This call
            // comes before try, so if initialization fails, Dispose is never reached.
            soundEngine.InitializeDevice(-1, IntPtr.Zero);
            try
            {
                var player = new ScenePlayer { SceneDuration = 60 };
                player.ActiveSceneChanged += (sender, entry) => Console.WriteLine("ActiveSceneChanged: {0}", entry == null ? "none" : entry.SceneName);
                player.IsPlayingChanged += (sender, e) => Console.WriteLine("IsPlayingChanged: {0}", player.IsPlaying);
                player.SceneDurationUpdated += (sender, e) => Console.WriteLine("SceneDurationUpdated: {0:0.0} s", player.CurrentSceneDuration);
                player.Initialize(soundEngine, args[0], args[1]);

                Console.WriteLine("Scenes:");
                foreach (ScenePlayerListEntry entry in player.ScenesList)
                {
                    Console.WriteLine("  {0}. {1} ({2}): {3}", entry.SceneNumber, entry.SceneName, entry.SceneShortFilename, entry.SceneDescription);
                }

                player.Play(0);
                Run(player);
                player.Next();
                Run(player);
                player.Stop();
                Console.WriteLine("Sounds created: {0}, destroyed: {1}", SoundEngineWrapperBase.CreatedSounds, SoundEngineWrapperBase.DestroyedSounds);
            }
            finally
            {
                soundEngine.Dispose();
            }
            return 0;
        }

        private static void Run(ScenePlayer player)
        {
            for (int i = 0; i < UPDATES_PER_SCENE; i++)
            {
                Thread.Sleep(UPDATE_MILLISECONDS);
                // The 1000d keeps the division in floating point, so Update gets 0.1 seconds;
                // integer division would give 0.
                player.Update(UPDATE_MILLISECONDS / 1000d);
            }
            // The scene index is printed plus one, matching Play(0) for the first scene.
            Console.WriteLine("Playing scene {0} at {1:0.0} s, sounds created: {2}", player.CurrentSceneIndex + 1, player.CurrentSceneDuration, SoundEngineWrapperBase.CreatedSounds);
        }
    }
}
