/*
 * Keeps the catalogue of .ogg samples in one sounds folder, recording each sample's duration,
 * normalization volume, file size and new flag, and saves it as XML in that folder.
 * LoadSoundsSamplesSettings must run first. It records SoundsPath, replaces the list from
 * samples_settings.xml, applies every _samples_merge_*.xml file on top, and optionally rescans the
 * folder. The lookups match short file names without regard to case and fall back to fixed
 * defaults. The engine wrapper is used only to measure the durations of newly found files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Helpers;

using SoundValleyLibrary.SoundEngineWrapper;

namespace SoundValleyLibrary.SoundsSamples
{
    public sealed class SoundsSamplesManager : SoundsSamplesManagerBase
    {
        public const string SOUNDS_SAMPLES_MERGE_SETTINGS_FILENAME_PATTERN = "_samples_merge_*.xml";
        public const string SOUNDS_SAMPLES_SETTINGS_FILENAME = "samples_settings.xml";
        /// <summary>
        /// These are the defaults for the two lookups when a name is not listed. The normalization
        /// default is also given to each newly found file.
        /// </summary>
        private const double MISSED_SOUND_SAMPLE_DURATION = 0d;
        private const double SOUND_SAMPLE_DEFAULT_NORMALIZATION = 0.9;
        private const string SOUND_SEARCH_PATTERN = "*.ogg";
        private readonly SoundEngineWrapperBase soundEngineWrapper;

        public SoundsSamplesManager(SoundEngineWrapperBase soundEngineWrapper)
        {
            this.soundEngineWrapper = soundEngineWrapper;
            SoundSamplesList = new List<SoundSampleData>();
        }

        /// <summary>
        /// Scans the list twice, once to test and once to fetch. With duplicate names the first
        /// match wins, and a null list or an unknown name yields 0.
        /// </summary>
        public override double GetSoundSampleDuration(string sampleFileName)
        {
            if (SoundSamplesList != null && SoundSamplesList.Any(soundSample => soundSample.ShortFileName.Equals(sampleFileName, StringComparison.InvariantCultureIgnoreCase)))
            {
                return SoundSamplesList.Find(soundSample => soundSample.ShortFileName.Equals(sampleFileName, StringComparison.InvariantCultureIgnoreCase)).Duration;
            }
            return MISSED_SOUND_SAMPLE_DURATION;
        }

        public override double GetSoundSampleNormalization(string sampleFileName)
        {
            if (SoundSamplesList != null && SoundSamplesList.Any(soundSample => soundSample.ShortFileName.Equals(sampleFileName, StringComparison.InvariantCultureIgnoreCase)))
            {
                return SoundSamplesList.Find(soundSample => soundSample.ShortFileName.Equals(sampleFileName, StringComparison.InvariantCultureIgnoreCase)).NormalizationVolume;
            }
            return SOUND_SAMPLE_DEFAULT_NORMALIZATION;
        }

        public override bool LoadSoundsSamplesSettings(string soundsPath, bool rereadFiles)
        {
            ExceptionHelper.ThrowIfStringIsNullOrEmptyOrBlank(soundsPath, "soundsPath");
            SoundsPath = soundsPath;

            // The main file replaces the list wholesale. Without it, the list is emptied so that
            // entries from an earlier folder don't remain.
            string fullFileName = Path.Combine(SoundsPath, SOUNDS_SAMPLES_SETTINGS_FILENAME);
            if (File.Exists(fullFileName))
            {
                SoundSamplesList = SerializeHelper.DeserializeFromXMLFile<List<SoundSampleData>>(fullFileName);
            }
            else if (SoundSamplesList != null)
            {
                SoundSamplesList.Clear();
            }

            // Merging runs before the rescan, so merged entries are also checked against the files
            // on disk.
            MergeWithAllAdditionalLists();

            if (rereadFiles)
            {
                UpdateSamplesList();
            }

            // True when any entry carries IsNew, whether it came from the XML files or from the
            // rescan.
            return SoundSamplesList != null && SoundSamplesList.Any(ss => ss.IsNew); // Returns whether SoundSamplesList has [New] sounds or not
        }

        public override void SaveSoundsSamplesSettings()
        {
            SaveSoundsSamplesSettings(SOUNDS_SAMPLES_SETTINGS_FILENAME);
        }

        /// <summary>
        /// Needs SoundsPath from an earlier load, and writes the whole list under the given short
        /// name in that folder.
        /// </summary>
        public override void SaveSoundsSamplesSettings(string shortFileName)
        {
            ExceptionHelper.ThrowIfStringIsNullOrEmptyOrBlank(SoundsPath, "SoundsSamplesManager.SoundsPath");

            string fullFileName = Path.Combine(SoundsPath, shortFileName);
            SerializeHelper.SerializeToXMLFile(SoundSamplesList, fullFileName);
        }

        /// <summary>
        /// Brings the list in line with the .ogg files in the top level of SoundsPath. For example,
        /// suppose a.ogg (100 bytes) and b.ogg are listed, while A.OGG (120 bytes) and c.ogg are on
        /// disk. Then b.ogg is dropped as gone, a.ogg is dropped for its size change, and A.OGG and
        /// c.ogg are added as new entries that keep the disk casing.
        /// </summary>
        public bool UpdateSamplesList()
        {
            var soundsFolder = new DirectoryInfo(SoundsPath);
            FileInfo[] allSoundFilesInFolder = soundsFolder.GetFiles(SOUND_SEARCH_PATTERN, SearchOption.TopDirectoryOnly);

            // Removing sounds, that don't belong to sounds folder anymore
            if (SoundSamplesList != null)
            {
                SoundSamplesList.RemoveAll(ss => allSoundFilesInFolder.All(fi => !fi.Name.Equals(ss.ShortFileName, StringComparison.InvariantCultureIgnoreCase)));

                // Removing outdated sounds too, so they will be reread
                SoundSamplesList.RemoveAll(ss => allSoundFilesInFolder.Any(fi => fi.Name.Equals(ss.ShortFileName, StringComparison.InvariantCultureIgnoreCase) && fi.Length != ss.FileSize));

                // Each file with no listed name gets a fresh entry, and its duration is measured
                // by loading the sound through the engine.
                Array.ForEach(allSoundFilesInFolder, fi =>
                                                     {
                                                         if (SoundSamplesList.All(ss => !ss.ShortFileName.Equals(fi.Name, StringComparison.InvariantCultureIgnoreCase)))
                                                         {
                                                             SoundSamplesList.Add(new SoundSampleData
                                                                                  {
                                                                                      ShortFileName = fi.Name,
                                                                                      NormalizationVolume = SOUND_SAMPLE_DEFAULT_NORMALIZATION,
                                                                                      Duration = GetSampleDuration(fi.FullName),
                                                                                      FileSize = fi.Length,
                                                                                      IsNew = true
                                                                                  });
                                                         }
                                                     });

                // Only the rescan sorts. A load without it leaves merged entries at the end of the
                // list.
                SoundSamplesList.Sort((sample1, sample2) => string.Compare(sample1.ShortFileName, sample2.ShortFileName, StringComparison.InvariantCultureIgnoreCase));
            }

            return SoundSamplesList != null && SoundSamplesList.Any(ss => ss.IsNew); // Returns whether SoundSamplesList has [New] sounds or not
        }

        /// <summary>
        /// The engine's length is divided by 1000 to give seconds, and the loaded sound is freed
        /// before returning.
        /// </summary>
        private double GetSampleDuration(string soundSampleFullFileName)
        {
            object sound = soundEngineWrapper.LoadSound(soundSampleFullFileName, false);
            double result = soundEngineWrapper.GetSoundLength(sound) / 1000d; // in seconds
            soundEngineWrapper.FreeSound(sound);

            return result;
        }

        private void MergeWithAllAdditionalLists()
        {
            var soundsFolder = new DirectoryInfo(SoundsPath);
            FileInfo[] allMergeFilesInFolder = soundsFolder.GetFiles(SOUNDS_SAMPLES_MERGE_SETTINGS_FILENAME_PATTERN, SearchOption.TopDirectoryOnly);

            // Files are applied in the order the listing returns them, and a later file overrides
            // an earlier one for the same name.
            foreach (FileInfo fileInfo in allMergeFilesInFolder)
            {
                List<SoundSampleData> mergeList = SerializeHelper.DeserializeFromXMLFile<List<SoundSampleData>>(fileInfo.FullName);

                // Entries from one merge file are applied in sequence, so a name repeated inside
                // it ends with the last copy.
                foreach (SoundSampleData soundSampleData in mergeList)
                {
                    // Here we remove instance of SoundSampleData from SoundSamplesList first, if we found it, and then Add instance from some merge file.
                    // So, sample data from merge file has higher priority than same one from SoundSamplesList, since it was found and merged later.
                    SoundSampleData soundToDelete = SoundSamplesList.FirstOrDefault(ssd => ssd.ShortFileName.Equals(soundSampleData.ShortFileName, StringComparison.InvariantCultureIgnoreCase));
                    if (soundToDelete != null)
                    {
                        // The replaced entry is removed and the new one appended, so that sample
                        // moves to the end of the list.
                        SoundSamplesList.Remove(soundToDelete);
                    }

                    SoundSamplesList.Add(soundSampleData);
                }
            }
        }
    }
}
