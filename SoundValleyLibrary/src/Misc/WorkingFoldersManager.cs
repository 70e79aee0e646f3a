using System;
using System.IO;

namespace SoundValley.Misc
{
    /// <summary>
    /// The application's working folders: Sounds and Scenes in a SoundValley folder under the
    /// user's application data folder.
    /// </summary>
    public static class WorkingFoldersManager
    {
        private const string APPLICATION_FOLDER_NAME = "SoundValley";
        private const string SCENES_FOLDER_NAME = "Scenes";
        private const string SOUNDS_FOLDER_NAME = "Sounds";

        public static string ApplicationScenesPath
        {
            get { return Path.Combine(ApplicationPath, SCENES_FOLDER_NAME); }
        }

        public static string ApplicationSoundsPath
        {
            get { return Path.Combine(ApplicationPath, SOUNDS_FOLDER_NAME); }
        }

        private static string ApplicationPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), APPLICATION_FOLDER_NAME); }
        }

        /// <summary>
        /// Creates the sounds and scenes folders where they are missing.
        /// </summary>
        public static void CheckAndCreateFolders()
        {
            // CreateDirectory leaves a folder that already exists as it is.
            Directory.CreateDirectory(ApplicationSoundsPath);
            Directory.CreateDirectory(ApplicationScenesPath);
        }
    }
}
