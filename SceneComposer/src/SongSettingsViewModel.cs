/*
 * Exposes one SongSettingsData object as bindable properties that read and write straight through
 * to it, so that object holds every value. Enabled, MaxNumberOfTweets, MinNumberOfTweets and Name
 * ignore unchanged values and raise change notifications, while DelayBetweenTweets and Loud write
 * through silently. The tweet file names are offered as a LinkedObservableCollection built from
 * the data's list.
 */
using SoundValleyLibrary.SoundSources;

using ViewModelTools;

namespace SceneComposer
{
    public class SongSettingsViewModel : ViewModelBase
    {
        public SongSettingsViewModel(SongSettingsData songSettingsData)
        {
            SongSettingsDataInstance = songSettingsData;
            // The collection is built from the data object's own TweetsShortFileNamesList instead
            // of an empty list.
            TweetsShortFileNamesList = new LinkedObservableCollection<string>(songSettingsData.TweetsShortFileNamesList);
        }

        public double DelayBetweenTweets
        {
            get { return SongSettingsDataInstance.DelayBetweenTweets; }
            // No PropertyChanged is raised here, so a view bound to this property will not refresh
            // when code sets it.
            set { SongSettingsDataInstance.DelayBetweenTweets = value; }
        }

        public virtual bool Enabled
        {
            get { return SongSettingsDataInstance.Enabled; }

            set
            {
                // Returning on an equal value keeps a repeated assignment from raising a redundant
                // PropertyChanged.
                if (SongSettingsDataInstance.Enabled == value)
                {
                    return;
                }
                SongSettingsDataInstance.Enabled = value;
                OnPropertyChanged("Enabled");
            }
        }
        public bool Loud
        {
            get { return SongSettingsDataInstance.Loud; }
            set { SongSettingsDataInstance.Loud = value; }
        }

        public int MaxNumberOfTweets
        {
            get { return SongSettingsDataInstance.MaxNumberOfTweets; }

            set
            {
                if (SongSettingsDataInstance.MaxNumberOfTweets == value)
                {
                    return;
                }
                SongSettingsDataInstance.MaxNumberOfTweets = value;
                OnPropertyChanged("MaxNumberOfTweets");
            }
        }

        public int MinNumberOfTweets
        {
            get { return SongSettingsDataInstance.MinNumberOfTweets; }

            set
            {
                if (SongSettingsDataInstance.MinNumberOfTweets == value)
                {
                    return;
                }
                SongSettingsDataInstance.MinNumberOfTweets = value;
                OnPropertyChanged("MinNumberOfTweets");
            }
        }

        public virtual string Name
        {
            get { return SongSettingsDataInstance.Name; }

            set
            {
                if (SongSettingsDataInstance.Name == value)
                {
                    return;
                }
                SongSettingsDataInstance.Name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// The private setter means the wrapped object is fixed by the constructor for the view
        /// model's lifetime.
        /// </summary>
        public SongSettingsData SongSettingsDataInstance { get; private set; }
        public LinkedObservableCollection<string> TweetsShortFileNamesList { get; private set; }
    }
}
