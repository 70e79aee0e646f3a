using System.Collections.Generic;

using SoundValleyLibrary.Scene;
using SoundValleyLibrary.SoundEngineWrapper;
using SoundValleyLibrary.SoundSources;
using SoundValleyLibrary.SoundsSamples;

using ViewModelTools;

namespace SceneComposer.SoundCompositionsManagement
{
    /// <summary>
    /// Holds the scene being composed, with the samples of the sounds folder that its sound
    /// sources can use.
    /// </summary>
    public class SingleSceneViewModel : ViewModelBase
    {
        private readonly SoundsSamplesManager soundsSamplesManager;

        public SingleSceneViewModel(SoundEngineWrapperBase soundEngine, string soundsPath, string scenesPath)
        {
            ScenesPath = scenesPath;
            Scene = new SingleScene();
            soundsSamplesManager = new SoundsSamplesManager(soundEngine);
            // New samples are measured through the engine and saved, so the catalogue that the
            // scene player reads lists them too.
            if (soundsSamplesManager.LoadSoundsSamplesSettings(soundsPath, true))
            {
                soundsSamplesManager.SaveSoundsSamplesSettings();
            }
        }

        public SingleSceneBase Scene { get; private set; }

        public string ScenesPath { get; private set; }

        /// <summary>
        /// The samples of the sounds folder, for the window's left list.
        /// </summary>
        public List<SoundSampleData> SoundSamplesList
        {
            get { return soundsSamplesManager.SoundSamplesList; }
        }

        /// <summary>
        /// The scene's sound sources, for the window's right list.
        /// </summary>
        public List<Moving3DSoundSourceBase> SoundSourcesList
        {
            get { return Scene.Moving3DSoundSourcesList; }
        }
    }
}
