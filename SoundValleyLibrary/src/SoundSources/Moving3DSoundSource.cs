/*
 * Plays a looped background sample plus random "songs", which are short sequences of tweet
 * samples, from a 3D position driven by floating values. Initialize stores the engine and samples
 * manager and creates the background player. Update is called each tick with the elapsed time: it
 * advances volume and position, picks a new random song whenever the previous song's
 * TimeEventEmitter has finished, and starts each tweet when the emitter enters that tweet's event.
 * Each tweet player is loaded one step ahead and swapped in at its event. Volume is re-sent every
 * tick, and positions pass through a dead-area adjustment before reaching the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Helpers;
using SoundValleyLibrary.SoundEngineWrapper;
using SoundValleyLibrary.SoundSources.Interfaces;
using SoundValleyLibrary.SoundsSamples;
using SoundValleyLibrary.UpdatableValues;

namespace SoundValleyLibrary.SoundSources
{
    [Serializable]
    [XmlInclude(typeof(FloatingDoubleValue))]
    public sealed class Moving3DSoundSource : Moving3DSoundSourceBase
    {
        /// <summary>
        /// Created only when a background file name is set and the file exists; null otherwise, and
        /// every use checks for null.
        /// </summary>
        private ISoundPlayer _backgroundSoundPlayer;
        private SongSettingsData _currentSongSettingsData;
        /// <summary>
        /// Tweet file names for the current song, in play order; an event index from the emitter
        /// indexes this list.
        /// </summary>
        private List<String> _currentSongTweetsNamesList;
        private ISoundPlayer _currentTweetSoundPlayer;
        private Double _deadAreaRadius;
        /// <summary>
        /// Cached square of _deadAreaRadius, kept in step by the DeadAreaRadius setter, so
        /// ApplyPosition can compare squared distances.
        /// </summary>
        private Double _deadAreaRadiusSqr;

        /// <summary>
        /// Set by StopPlayingAllSounds; volatile so a write from another thread is seen by Update.
        /// Nothing in this class clears it.
        /// </summary>
        private volatile Boolean _doStopPlayingAllSounds;
        private Double _masterVolume = 1.0; // volume from player (in [0..1] linear range)
        private Boolean _mute;
        private Double _muteVolume = 1.0; // gain for mute state (corresponds to _mute field value) - mutes sound source

        /// <summary>
        /// Index of the tweet that should start at the next matching emitter event; it doubles as
        /// the index of the preloaded _nextTweetSoundPlayer.
        /// </summary>
        private Int32 _nextTweetIndex;
        private ISoundPlayer _nextTweetSoundPlayer;
        /// <summary>
        /// Last position sent to the players; Update compares against it so the engine only gets a
        /// new position when a value actually moves.
        /// </summary>
        private Double _oldPositionXValue;
        private Double _oldPositionYValue;
        private Double _oldPositionZValue;
        /// <summary>
        /// Holds the player that was replaced at the last tweet start. It has already been disposed
        /// and is only compared by reference.
        /// </summary>
        private ISoundPlayer _previousTweetSoundPlayer;
        private TimeEventEmitter _songEventEmitter;
        /// <summary>
        /// Position snapshot taken at a song's first tweet when UpdateWhilePlaying is off, so every
        /// tweet of that song plays from one spot.
        /// </summary>
        private Double _storedX;
        private Double _storedY;
        private Double _storedZ;

        public Moving3DSoundSource()
        {
            // Defaults for a new source: enabled, following movement while playing, full volume,
            // and no songs or background.
            Enabled = true;
            UpdateWhilePlaying = true;
            BackgroundSoundSampleShortFileName = String.Empty;
            SongsList = new List<SongSettingsData>();
            PositionX = new FloatingDoubleValue();
            PositionY = new FloatingDoubleValue();
            PositionZ = new FloatingDoubleValue();
            Volume = new FloatingDoubleValue {Value = 1.0};
        }

        [XmlAttribute]
        public override Double DeadAreaRadius
        {
            get { return _deadAreaRadius; }
            set
            {
                // Negative radii are stored as 0, which turns the dead area off in ApplyPosition.
                _deadAreaRadius = value >= 0 ? value : 0;
                _deadAreaRadiusSqr = _deadAreaRadius*_deadAreaRadius;
            }
        }

        [XmlIgnore]
        public override Double MasterVolume
        {
            get { return _masterVolume; }
            // The stored value becomes one factor in ApplyVolume. It is not serialized, so it is a
            // runtime setting only.
            set { _masterVolume = MathHelper.Trim_Double(value, 0.0, 1.0); }
        }

        [XmlIgnore]
        public override Boolean Mute
        {
            get { return _mute; }
            set
            {
                _mute = value;
                // The gain becomes 0 or 1 and is multiplied in by ApplyVolume. Because Update
                // re-applies volume on every tick, muting takes effect on the next Update.
                _muteVolume = _mute ? 0.0 : 1.0;
            }
        }

        public override Moving3DSoundSourceBase Clone()
        {
            // Song settings are cloned one by one, so the copy can be edited without touching this
            // source.
            var songSettingsList = new List<SongSettingsData>();
            SongsList.ForEach(t => songSettingsList.Add(t.Clone()));

            // Only configuration is copied. Master volume, mute, players and song state are not,
            // so the clone starts uninitialized and needs its own Initialize call.
            return new Moving3DSoundSource
                {
                    Name = Name + "_clone",
                    NumberOfClones = NumberOfClones,
                    Enabled = Enabled,
                    UpdateWhilePlaying = UpdateWhilePlaying,
                    PositionX = PositionX.Clone(),
                    PositionY = PositionY.Clone(),
                    PositionZ = PositionZ.Clone(),
                    Volume = Volume.Clone(),
                    BackgroundSoundSampleShortFileName = BackgroundSoundSampleShortFileName,
                    DelayBetweenSongs = DelayBetweenSongs,
                    SongsList = songSettingsList,
                    DeadAreaRadius = _deadAreaRadius
                };
        }

        public override void Initialize(SoundEngineWrapperBase soundEngineWrapper, SoundsSamplesManagerBase soundsSamplesManager)
        {
            // A second Initialize throws. Only one engine and samples manager can ever be bound to
            // a source.
            ExceptionHelper.ThrowIfInitialized(IsInitialized, "Moving3DSoundSource");

            ExceptionHelper.ThrowIfNull(soundEngineWrapper, "soundEngineWrapper");
            ExceptionHelper.ThrowIfNull(soundsSamplesManager, "soundsSamplesManager");

            // A disabled source returns before IsInitialized is set, so Update then does nothing
            // for it.
            if (!Enabled)
            {
                return;
            }

            SoundEngine = soundEngineWrapper;
            SoundsSamplesManager = soundsSamplesManager;

            if (!String.IsNullOrEmpty(BackgroundSoundSampleShortFileName))
                _backgroundSoundPlayer = InitializeSoundPlayerByFileName(BackgroundSoundSampleShortFileName, true);

            // Floating values are initialized before their values are read just below.
            Volume.Initialize();

            PositionX.Initialize();
            PositionY.Initialize();
            PositionZ.Initialize();

            // Seeded from the initialized values so the first Update pushes a position only if
            // something moves.
            _oldPositionXValue = PositionX.Value;
            _oldPositionYValue = PositionY.Value;
            _oldPositionZValue = PositionZ.Value;

            IsInitialized = true;
        }

        public override void StopPlayingAllSounds()
        {
            // Setting the flag first makes Update stop at its first check, so it cannot start a
            // new tweet or restart the background after these stops.
            _doStopPlayingAllSounds = true;

            if (_backgroundSoundPlayer != null)
                _backgroundSoundPlayer.StopSound();

            if (_currentTweetSoundPlayer != null)
                _currentTweetSoundPlayer.StopSound();
        }

        public override void Update(Double deltaTime)
        {
            // Returns until Initialize has run on an enabled source, and permanently after
            // StopPlayingAllSounds.
            if (!IsInitialized || !Enabled || _doStopPlayingAllSounds)
                return;

            Volume.Update(deltaTime);
            PositionX.Update(deltaTime);
            PositionY.Update(deltaTime);
            PositionZ.Update(deltaTime);

            // The background player is looped. It is started whenever it is not playing, which is
            // the first tick and any later tick after it stops, with volume and position set
            // before the start.
            if (_backgroundSoundPlayer != null)
            {
                if (!_backgroundSoundPlayer.IsSoundPlaying())
                {
                    ApplyVolume(_backgroundSoundPlayer, Volume.Value);
                    ApplyPosition(_backgroundSoundPlayer, PositionX.Value, PositionY.Value, PositionZ.Value);
                    _backgroundSoundPlayer.PlaySound();
                }
            }

            // While a loud song is current and loud sounds are not allowed, the current tweet is
            // stopped on every tick.
            if (_currentSongSettingsData != null && _currentSongSettingsData.Loud && !AllowLoudSounds)
            {
                if (_currentTweetSoundPlayer != null)
                    _currentTweetSoundPlayer.StopSound();
            }

            // A new song is chosen on the first tick, after the non-recurrent emitter reports its
            // series over, and on every tick while no eligible song exists, because the emitter
            // stays null then.
            if (_songEventEmitter == null || (_songEventEmitter != null && _songEventEmitter.IsSeriesOver))
            {
                _currentSongSettingsData = GetRandomSongSettings();
                // Tweet names are drawn for the chosen song; the emitter is then built from their
                // sample durations, and its constructor throws if any duration is zero or
                // negative.
                _currentSongTweetsNamesList = GetRandomTweetsNamesList(_currentSongSettingsData);

                var tweetsDurationsList = GetTweetsDurations(_currentSongTweetsNamesList);

                // Built with DelayBetweenSongs as the series delay, so the first tweet waits for
                // DelayBetweenSongs scaled by a random factor. Example: delay 4, factor 0.5, gap
                // 0.5, durations [1, 2] give times [0, 2, 3, 3.5, 5.5]. Tweet 0 starts at 2, tweet
                // 1 starts at 3.5, and the series ends at 5.5.
                _songEventEmitter = _currentSongSettingsData != null
                                        ? InitializeSongEventEmitter(tweetsDurationsList, _currentSongSettingsData.DelayBetweenTweets)
                                        : null;

                // A new song always starts from its first tweet.
                _nextTweetIndex = 0;
                // The next tweet's player is created ahead of its event so starting it later does
                // not wait on loading; one left unplayed by the previous song is released first.
                if (_nextTweetSoundPlayer != null)
                    _nextTweetSoundPlayer.Dispose();
                _nextTweetSoundPlayer = InitializeSoundPlayerByTweetNumber(_currentSongTweetsNamesList, _nextTweetIndex, false);
            }

            if (_songEventEmitter != null)
            {
                _songEventEmitter.Update(deltaTime);
                // Warns when the emitter reports an event beyond the one this source expected
                // next, meaning a tweet event went unhandled.
                TraceHelper.WriteLineIf((_nextTweetIndex < _songEventEmitter.CurrentSetEventIndex),
                                        "_nextTweetIndex < _songEventEmitter.CurrentSetEventIndex", TraceHelper.LogDetalizationLevels.Warning);

                // The emitter reports -1 between events, so nothing starts there. Example:
                // entering event 0 with _nextTweetIndex 0 starts tweet 0 and sets the index to 1.
                // Later ticks inside event 0 fail 0 >= 1, so each tweet starts only once.
                if (_songEventEmitter.CurrentSetEventIndex >= _nextTweetIndex && _currentSongSettingsData != null)
                {
                    if (AllowLoudSounds || !_currentSongSettingsData.Loud)
                    {
                        if (_currentTweetSoundPlayer == null || (_currentTweetSoundPlayer != null && _currentTweetSoundPlayer != _previousTweetSoundPlayer))
                        {
                            // The snapshot is taken only at the song's first tweet; later tweets
                            // in the song reuse it through RestorePosition.
                            if (!UpdateWhilePlaying && _songEventEmitter.CurrentSetEventIndex == 0)
                            {
                                StorePosition(PositionX.Value, PositionY.Value, PositionZ.Value);
                            }

                            // The finished tweet's player is released before the preloaded one
                            // takes its place.
                            if (_currentTweetSoundPlayer != null)
                                _currentTweetSoundPlayer.Dispose();

                            _previousTweetSoundPlayer = _currentTweetSoundPlayer;

                            // May be null if the file was missing or failed to load. ApplyVolume,
                            // ApplyPosition and the play guard below all tolerate that.
                            _currentTweetSoundPlayer = _nextTweetSoundPlayer;

                            ApplyVolume(_currentTweetSoundPlayer, Volume.Value);

                            if (UpdateWhilePlaying)
                            {
                                ApplyPosition(_currentTweetSoundPlayer, PositionX.Value, PositionY.Value, PositionZ.Value);
                            }
                            else
                            {
                                Double savedPosX, savedPosY, savedPosZ;
                                RestorePosition(out savedPosX, out savedPosY, out savedPosZ);
                                ApplyPosition(_currentTweetSoundPlayer, savedPosX, savedPosY, savedPosZ);
                            }

                            // Re-checks the stop flag, because StopPlayingAllSounds can run on
                            // another thread during this Update.
                            if (_currentTweetSoundPlayer != null && !_doStopPlayingAllSounds)
                                _currentTweetSoundPlayer.PlaySound();

                            // Moves the expected index past the event just handled, then preloads
                            // that tweet. Past the song's last tweet this gives null.
                            _nextTweetIndex = _songEventEmitter.CurrentSetEventIndex + 1;
                            _nextTweetSoundPlayer = InitializeSoundPlayerByTweetNumber(_currentSongTweetsNamesList, _nextTweetIndex, false);
                        }
                    }
                }
            }

            // Volume is re-sent on every tick so changes from the Volume curve, master volume and
            // mute all reach the players.
            ApplyVolume(_backgroundSoundPlayer, Volume.Value);
            ApplyVolume(_currentTweetSoundPlayer, Volume.Value);

            var positionValuesChanged =
                !MathHelper.DoublesAreEqual(_oldPositionXValue, PositionX.Value) ||
                !MathHelper.DoublesAreEqual(_oldPositionYValue, PositionY.Value) ||
                !MathHelper.DoublesAreEqual(_oldPositionZValue, PositionZ.Value);

            if (positionValuesChanged)
            {
                ApplyPosition(_backgroundSoundPlayer, PositionX.Value, PositionY.Value, PositionZ.Value);

                // With UpdateWhilePlaying off, the tweet keeps the position it was started with,
                // while the background still follows movement.
                if (UpdateWhilePlaying)
                    ApplyPosition(_currentTweetSoundPlayer, PositionX.Value, PositionY.Value, PositionZ.Value);

                _oldPositionXValue = PositionX.Value;
                _oldPositionYValue = PositionY.Value;
                _oldPositionZValue = PositionZ.Value;
            }
        }

        /// <summary>
        /// Sends a position to the engine, pushing points inside the dead area out to its surface.
        /// Example: radius 2 and (1, 0, 0) gives squared distance 1 and factor sqrt(4/1) = 2, so
        /// (2, 0, 0) is sent.
        /// </summary>
        private void ApplyPosition(ISoundPlayer soundPlayer, Double x, Double y, Double z)
        {
            if (soundPlayer != null)
            {
                Single newX, newY, newZ;

                Double distanceSqr;
                // A per-axis box test comes first. A point outside the box is treated as farther
                // than the radius without computing its distance.
                if (Math.Abs(x) < _deadAreaRadius && Math.Abs(z) < _deadAreaRadius && Math.Abs(y) < _deadAreaRadius)
                {
                    distanceSqr = x*x + y*y + z*z;
                }
                else
                {
                    distanceSqr = _deadAreaRadiusSqr + 1;
                }

                // With no dead area, or a point on or beyond the radius, the coordinates pass
                // through and are only narrowed to Single.
                if (_deadAreaRadius < 0 || MathHelper.DoublesAreEqual(_deadAreaRadius, 0.0) || distanceSqr >= _deadAreaRadiusSqr)
                {
                    newX = (Single) x;
                    newY = (Single) y;
                    newZ = (Single) z;
                }
                else
                {
                    // A point exactly at the origin has no direction to scale along, so no
                    // position is sent and the player keeps its previous one.
                    if (MathHelper.DoublesAreEqual(distanceSqr, 0.0))
                        return;

                    Double factor = Math.Sqrt(_deadAreaRadiusSqr/distanceSqr);
                    newX = (Single) (x*factor);
                    newY = (Single) (y*factor);
                    newZ = (Single) (z*factor);
                }

                soundPlayer.SetSoundPosition(newX, newY, newZ);
            }
        }

        /// <summary>
        /// Final gain is the product of master volume, the sample's normalization from the samples
        /// manager, the source volume and the mute gain. Example: 0.5 × 0.8 × 1.0 × 1 = 0.4, and
        /// muting makes it 0.
        /// </summary>
        private void ApplyVolume(ISoundPlayer soundPlayer, Double volume)
        {
            if (soundPlayer != null)
            {
                soundPlayer.SetSoundVolume((Single) (_masterVolume*SoundsSamplesManager.GetSoundSampleNormalization(soundPlayer.SoundShortFileName)*volume*_muteVolume));
            }
        }

        /// <summary>
        /// Eligible songs are non-null and enabled, have at least one tweet, and are either not
        /// loud or loud while loud sounds are allowed. One is picked at random; with no eligible
        /// song the result is null.
        /// </summary>
        private SongSettingsData GetRandomSongSettings()
        {
            var songsSettingsDataList =
                SongsList.FindAll(
                    songSettings =>
                    songSettings != null && (!songSettings.Loud || songSettings.Loud == AllowLoudSounds) &&
                    songSettings.Enabled &&
                    songSettings.TweetsShortFileNamesList != null && songSettings.TweetsShortFileNamesList.Any());
            return songsSettingsDataList.Any()
                       ? songsSettingsDataList[MathHelper.GetRandomNext_Int(songsSettingsDataList.Count)]
                       : null;
        }

        /// <summary>
        /// The tweet count is MinNumberOfTweets plus a random value bounded by Max − Min + 1. Each
        /// tweet is drawn independently, so the same file can appear more than once. A null song
        /// gives an empty list.
        /// </summary>
        private List<String> GetRandomTweetsNamesList(SongSettingsData songSettingsData)
        {
            var randomTweetNamesList = new List<String>();

            if (songSettingsData != null)
            {
                var numberOfTweets =
                    MathHelper.GetRandomNext_Int(songSettingsData.MaxNumberOfTweets - songSettingsData.MinNumberOfTweets + 1) +
                    songSettingsData.MinNumberOfTweets;

                for (var i = 0; i < numberOfTweets; i++)
                {
                    if (songSettingsData.TweetsShortFileNamesList != null && songSettingsData.TweetsShortFileNamesList.Any())
                    {
                        var tweetName =
                            songSettingsData.TweetsShortFileNamesList[
                                MathHelper.GetRandomNext_Int(songSettingsData.TweetsShortFileNamesList.Count)];

                        randomTweetNamesList.Add(tweetName);
                    }
                }
            }

            return randomTweetNamesList;
        }

        /// <summary>
        /// Durations come from the samples manager in the same order as the names, so each emitter
        /// event index matches its tweet index.
        /// </summary>
        private List<Double> GetTweetsDurations(List<string> tweetsNamesList)
        {
            var res = new List<Double>();
            if (tweetsNamesList != null && tweetsNamesList.Any())
            {
                tweetsNamesList.ForEach(tn => res.Add(SoundsSamplesManager.GetSoundSampleDuration(tn)));
            }
            return res;
        }

        private TimeEventEmitter InitializeSongEventEmitter(List<Double> tweetsDurationsList, Double delayBetweenTweets)
        {
            // Built as non-recurrent, so IsSeriesOver becomes true after the last tweet and Update
            // then chooses a new song.
            return tweetsDurationsList != null
                       ? new TimeEventEmitter(DelayBetweenSongs, delayBetweenTweets, tweetsDurationsList.ToArray(), false)
                       : null;
        }

        /// <summary>
        /// File names are resolved under SoundsSamplesManager.SoundsPath. A missing file or an
        /// exception during Initialize gives null, and the exception is logged rather than
        /// rethrown.
        /// </summary>
        private ISoundPlayer InitializeSoundPlayerByFileName(String soundShortFileName, Boolean looped = false)
        {
            ISoundPlayer res = null;

            var fileName = System.IO.Path.Combine(SoundsSamplesManager.SoundsPath, soundShortFileName);

            if (System.IO.File.Exists(fileName))
            {
                try
                {
                    res = new SoundPlayer();
                    res.Initialize(SoundEngine, fileName, looped);
                }
                catch (Exception e)
                {
                    TraceHelper.WriteLine(e.Message, e.ToString(), TraceHelper.LogDetalizationLevels.Error);
                    res = null;
                }
            }
            return res;
        }

        private ISoundPlayer InitializeSoundPlayerByTweetNumber(IList<string> tweetsNamesList, int tweetNumber, Boolean loop)
        {
            // An index outside the list, which includes the one after the last tweet, gives null
            // instead of throwing.
            return
                tweetsNamesList != null && tweetsNamesList.Any() && tweetNumber >= 0 && tweetNumber < tweetsNamesList.Count
                    ? InitializeSoundPlayerByFileName(tweetsNamesList[tweetNumber], loop)
                    : null;
        }

        private void RestorePosition(out Double x, out Double y, out Double z)
        {
            x = _storedX;
            y = _storedY;
            z = _storedZ;
        }

        private void StorePosition(Double x, Double y, Double z)
        {
            _storedX = x;
            _storedY = y;
            _storedZ = z;
        }
    }
}
