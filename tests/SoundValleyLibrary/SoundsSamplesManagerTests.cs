/*
 * Tests for SoundsSamplesManager against copies of the sample sounds: a catalogue of per-file
 * duration, size and normalization is loaded from a sounds folder, extra catalogues named with a
 * merge prefix are folded in, a reread pass checks entries against the files on disk, and the
 * result can be saved and loaded again. Each test builds a fresh SoundFolders copy and writes
 * catalogues through SerializeHelper so the manager reads them as its own. Lookups by file name
 * are exercised in mixed case.
 */
using System.Collections.Generic;
using System.IO;
using Helpers;
using SoundValleyLibrary.SoundsSamples;
using Xunit;

namespace SoundValley.Tests.SoundValleyLibrary
{
    public class SoundsSamplesManagerTests
    {
        private static void WriteCatalogue(string fileName, params SoundSampleData[] samples)
        {
            // The catalogue is an XML list of SoundSampleData, the same shape the manager saves.
            SerializeHelper.SerializeToXMLFile(new List<SoundSampleData>(samples), fileName);
        }

        [Fact]
        public void CatalogueLoadsMergesRereadsAndSaves()
        {
            using (var folders = new SoundFolders())
            {
                // Chirp.ogg has the audio of tweet.ogg, 0.25 s, but no catalogue entry, so it
                // shows how an unknown file is handled with and without a reread.
                File.Copy(Path.Combine(folders.Sounds, "tweet.ogg"), Path.Combine(folders.Sounds, "Chirp.ogg"));
                // This merge file is the only source of wind.ogg's 0.3 normalization, which later
                // checks trace through the merge and the save.
                WriteCatalogue(Path.Combine(folders.Sounds, "_samples_merge_wind.xml"), new SoundSampleData { ShortFileName = "wind.ogg", FileSize = 3821, Duration = 0.5, NormalizationVolume = 0.3 });
                var manager = new SoundsSamplesManager(SoundFolders.Engine());

                // Without a reread the test expects false even though a merge file was folded in.
                Assert.False(manager.LoadSoundsSamplesSettings(folders.Sounds, false));
                // The upper-case name still finds tweet.ogg, so lookups ignore case.
                Assert.Equal(0.25, manager.GetSoundSampleDuration("TWEET.OGG"));
                Assert.Equal(0.3, manager.GetSoundSampleNormalization("wind.ogg"));
                // An uncatalogued file on a load without reread reports duration 0 and
                // normalization 0.9.
                Assert.Equal(0, manager.GetSoundSampleDuration("chirp.ogg"));
                Assert.Equal(0.9, manager.GetSoundSampleNormalization("chirp.ogg"));

                // With reread the new Chirp.ogg is measured and added, and the call is expected to
                // return true.
                Assert.True(manager.LoadSoundsSamplesSettings(folders.Sounds, true));
                // Entries are expected in name order, keeping the casing of the files on disk.
                Assert.Equal(new[] { "Chirp.ogg", "tweet.ogg", "wind.ogg" }, manager.SoundSamplesList.ConvertAll(s => s.ShortFileName));
                Assert.True(manager.SoundSamplesList[0].IsNew);
                Assert.Equal(0.25, manager.GetSoundSampleDuration("chirp.ogg"));

                // The save writes the merged wind.ogg settings into the main catalogue, which is
                // why deleting the merge file below loses nothing.
                manager.SaveSoundsSamplesSettings();
                File.Delete(Path.Combine(folders.Sounds, "_samples_merge_wind.xml"));
                var reloaded = new SoundsSamplesManager(SoundFolders.Engine());
                // Everything already matches the saved catalogue, so this reread is expected to
                // return false.
                Assert.False(reloaded.LoadSoundsSamplesSettings(folders.Sounds, true));
                Assert.Equal(0.3, reloaded.GetSoundSampleNormalization("wind.ogg"));
                Assert.Equal(0.25, reloaded.GetSoundSampleDuration("Chirp.ogg"));
            }
        }

        [Fact]
        public void RereadDropsRemovedFilesAndMeasuresChangedOnes()
        {
            using (var folders = new SoundFolders())
            {
                // The three entries cover a file no longer on disk, one whose size differs from
                // the file and one listed with FileSize 3821.
                WriteCatalogue(Path.Combine(folders.Sounds, SoundsSamplesManager.SOUNDS_SAMPLES_SETTINGS_FILENAME),
                               new SoundSampleData { ShortFileName = "gone.ogg", FileSize = 1, Duration = 9 },
                               new SoundSampleData { ShortFileName = "tweet.ogg", FileSize = 1, Duration = 9, NormalizationVolume = 0.2 },
                               new SoundSampleData { ShortFileName = "wind.ogg", FileSize = 3821, Duration = 7, NormalizationVolume = 0.4 });
                var manager = new SoundsSamplesManager(SoundFolders.Engine());

                Assert.True(manager.LoadSoundsSamplesSettings(folders.Sounds, true));
                // gone.ogg is dropped because no such file exists.
                Assert.Equal(new[] { "tweet.ogg", "wind.ogg" }, manager.SoundSamplesList.ConvertAll(s => s.ShortFileName));
                Assert.Equal(0.25, manager.GetSoundSampleDuration("tweet.ogg"));
                // tweet.ogg, listed with FileSize 1, is measured again to 0.25 and its 0.2
                // normalization falls back to 0.9.
                Assert.Equal(0.9, manager.GetSoundSampleNormalization("tweet.ogg"));
                // wind.ogg keeps its catalogued duration 7 and is not flagged new.
                Assert.Equal(7, manager.GetSoundSampleDuration("wind.ogg"));
                Assert.False(manager.SoundSamplesList[1].IsNew);
            }
        }

        [Fact]
        public void RereadKeepsAnEntryWhoseNameDiffersOnlyInCase()
        {
            using (var folders = new SoundFolders())
            {
                // Ten bytes match the catalogued FileSize 10; a 2.5 s duration cannot come from
                // measuring them, so reading 2.5 back shows the entry was kept, not remeasured.
                File.WriteAllBytes(Path.Combine(folders.Sounds, "bird.ogg"), new byte[10]);
                WriteCatalogue(Path.Combine(folders.Sounds, SoundsSamplesManager.SOUNDS_SAMPLES_SETTINGS_FILENAME),
                               new SoundSampleData { ShortFileName = "Bird.ogg", FileSize = 10, Duration = 2.5, NormalizationVolume = 0.4 });
                var manager = new SoundsSamplesManager(SoundFolders.Engine());

                Assert.True(manager.LoadSoundsSamplesSettings(folders.Sounds, true));
                // The entry keeps the catalogue's casing, Bird.ogg, rather than being replaced by
                // a new bird.ogg entry.
                Assert.False(manager.SoundSamplesList.Find(s => s.ShortFileName == "Bird.ogg").IsNew);
                Assert.Equal(0.4, manager.GetSoundSampleNormalization("bird.ogg"));
                Assert.Equal(2.5, manager.GetSoundSampleDuration("bird.ogg"));
            }
        }

        [Fact]
        public void FolderWithoutCatalogueStartsEmptyAndBlankPathsAreRejected()
        {
            using (var folders = new SoundFolders())
            {
                var manager = new SoundsSamplesManager(SoundFolders.Engine());
                manager.LoadSoundsSamplesSettings(folders.Sounds, false);
                // The Sounds copy holds the shipped catalogue with its two entries.
                Assert.Equal(2, manager.SoundSamplesList.Count);

                // Scenes has no catalogue, so the list is expected to be emptied, not left holding
                // the previous folder's entries.
                manager.LoadSoundsSamplesSettings(folders.Scenes, false);
                Assert.Empty(manager.SoundSamplesList);
                Assert.Throws<System.ArgumentException>(() => manager.LoadSoundsSamplesSettings(" ", false));
                // Either the constructor or the save may throw here; the lambda covers both.
                Assert.Throws<System.ArgumentNullException>(() => new SoundsSamplesManager(null).SaveSoundsSamplesSettings());
            }
        }
    }
}
