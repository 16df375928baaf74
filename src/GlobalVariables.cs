using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using System.Threading;

namespace Cylinder
{
    /// <summary>
    /// Handles values that need to be kept across multiple screens, otherwise a state manager would
    /// also have been created.  The variables are just global, but because of the flow and logic between
    /// the screens, it is just easier to have more static values.  Also has all of the save data logic because
    /// it is easier when we need to save using all 3 game modes.
    /// </summary>
    public static class GlobalVariables
    {
        /// <summary>
        /// Only sound, music and the two volumes are saved and loaded here. The slide, motion, rest
        /// angle and sensitivity values start at false or zero each run and are never written to
        /// storage.
        /// </summary>
        private static bool bSoundOn;
        private static bool bMusicOn;
        private static bool bSlideToRotateOn;
        private static bool bRotateByMotionOn;
        private static float SoundVolume;
        private static float MusicVolume;
        private static float RestAngle;
        private static float SensativityAngle;
        private static int LastEndlessLevelReached;
        private static int LastPuzzleReached;

        //endless info
        private static int[] EndlessLevels = new int[10];
        /// <summary>
        /// EndlessPlayers, EndlessLevels and EndlessScores are parallel arrays. Index i in all
        /// three is one board entry, ordered from highest score at 0 to lowest at 9.
        /// </summary>
        private static int[] EndlessScores = new int[10];
        private static string[] EndlessPlayers = new string[10];

        //storage
        private static StorageDevice playerDevice = null;
        /// <summary>
        /// Stays null between operations. Each load or save opens the container, uses it, and
        /// disposes it again, holding storageLock from open to close, so the selector's load and a
        /// save never share it.
        /// </summary>
        private static StorageContainer playerStorage = null;
        private static readonly object storageLock = new object();

        //stuff for relax mode
        private static int[] RelaxScores = new int[10];
        /// <summary>
        /// RelaxPlayers and RelaxScores are parallel arrays ordered like the endless board, with no
        /// level column.
        /// </summary>
        private static string[] RelaxPlayers = new string[10];

        /// <summary>
        /// Passed as the selector's state object but never read back in GetDevice.
        /// </summary>
        private static object stateobj;

        /// <summary>
        /// Asks the player for a storage device, then loads saved values
        /// </summary>
        public static void InitializeValues(PlayerIndex player)
        {
            // Only the first call with no device shows the selector. Later calls do nothing once a
            // device is held.
            try
            {
                //if this is null, then we need to ask the player for storage.  Only need to ask once.
                //Only show storage message if not currently showing xbox dialog.
                if ((playerDevice == null) && (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible))
                {
                    stateobj = "Get device for active player";
                    StorageDevice.BeginShowSelector(GetDevice, stateobj);
                }
            }
            catch (Exception)
            {
                // Clearing the device lets the next InitializeValues call ask again. Saves are
                // skipped until then because every save checks for a device first.
                playerDevice = null;
                CloseSaveDataContainer();
                StateManager.SetMode(StateManager.States.MESSAGE);
            }
        }

        /// <summary>
        /// Gets a device to use to store data, which is the "Result" passed in.
        /// </summary>
        /// <param name="result"></param>
        private static void GetDevice(IAsyncResult result)
        {
            // Runs as the selector's callback once the player has chosen. Any failure while
            // reading drops the device and switches to the message state.
            try
            {
                // If the player cancels, no device comes back, so opening the container fails and
                // the catch below runs.
                playerDevice = StorageDevice.EndShowSelector(result);

                OpenSaveDataContainer();

                //if the file exists, read from it.  else, just load some default values
                if (playerStorage.FileExists("options.txt"))
                {
                    Stream inFile = playerStorage.OpenFile("options.txt", FileMode.Open);
                    StreamReader reader = new StreamReader(inFile);
                    string line = reader.ReadLine();
                    // The fields are sound_music_soundVolume_musicVolume, in the order
                    // SaveOptionData writes them, e.g. "True_True_0.66_0.33".
                    string[] values = line.Split('_');
                    bSoundOn = Convert.ToBoolean(values[0]);
                    bMusicOn = Convert.ToBoolean(values[1]);
                    SoundVolume = (float)Convert.ToDouble(values[2]);
                    MusicVolume = (float)Convert.ToDouble(values[3]);
                    reader.Close();
                    inFile.Close();
                }
                else
                {
                    bSoundOn = true;
                    bMusicOn = true;
                    SoundVolume = .66f;
                    MusicVolume = .33f;
                }

                //if the file exists, read from it.  else, just load some default values
                if (playerStorage.FileExists("endlessScores.txt"))
                {
                    Stream inFile = playerStorage.OpenFile("endlessScores.txt", FileMode.Open);
                    StreamReader reader = new StreamReader(inFile);
                    string line = reader.ReadLine();
                    // Three fields per entry, name_level_score, for 30 fields in all, e.g.
                    // "Anonymous_1_10000_Anonymous_1_9000_...". Entry i uses fields 3i, 3i+1 and
                    // 3i+2.
                    string[] values = line.Split('_');
                    for (int i = 0; i < 10; i++)
                    {
                        EndlessPlayers[i] = values[i * 3];
                        EndlessLevels[i] = Convert.ToInt32(values[i * 3 + 1]);
                        EndlessScores[i] = Convert.ToInt32(values[i * 3 + 2]);
                    }
                    reader.Close();
                    inFile.Close();
                }
                else
                {
                    // The default board counts down by 1000, giving 10000, 9000, … 1000, so any
                    // new score of at least 1000 gets a place.
                    int num = 10000;
                    for (int i = 0; i < 10; i++)
                    {
                        EndlessPlayers[i] = "Anonymous";
                        EndlessLevels[i] = 1;
                        EndlessScores[i] = num;
                        num -= 1000;
                    }
                }

                //if the file exists, read from it.  else, just load some default values
                if (playerStorage.FileExists("endlessData.txt"))
                {
                    Stream inFile = playerStorage.OpenFile("endlessData.txt", FileMode.Open);
                    StreamReader reader = new StreamReader(inFile);
                    string line = reader.ReadLine();
                    // The file holds a single integer, as SaveEndlessData writes it.
                    LastEndlessLevelReached = Convert.ToInt32(line);
                    reader.Close();
                    inFile.Close();
                }
                else
                {
                    LastEndlessLevelReached = 1;
                }

                //if the file exists, read from it.  else, just load some default values
                if (playerStorage.FileExists("puzzleData.txt"))
                {
                    Stream inFile = playerStorage.OpenFile("puzzleData.txt", FileMode.Open);
                    StreamReader reader = new StreamReader(inFile);
                    string line = reader.ReadLine();
                    LastPuzzleReached = Convert.ToInt32(line);
                    reader.Close();
                    inFile.Close();
                }
                else
                {
                    LastPuzzleReached = 1;
                }

                // RELAX MODE
                if (playerStorage.FileExists("relaxScores.txt"))
                {
                    Stream inFile = playerStorage.OpenFile("relaxScores.txt", FileMode.Open);
                    StreamReader reader = new StreamReader(inFile);
                    string line = reader.ReadLine();
                    // Two fields per entry, name_score, for 20 fields. Entry i uses fields 2i and
                    // 2i+1.
                    string[] values = line.Split('_');
                    for (int i = 0; i < 10; i++)
                    {
                        RelaxPlayers[i] = values[i * 2];
                        RelaxScores[i] = Convert.ToInt32(values[i * 2 + 1]);
                    }
                    reader.Close();
                    inFile.Close();
                }
                else
                {
                    int num = 10000;
                    for (int i = 0; i < 10; i++)
                    {
                        RelaxPlayers[i] = "Anonymous";
                        RelaxScores[i] = num;
                        num -= 1000;
                    }
                }

                // Achievements
                if (playerStorage.FileExists("achievements.txt"))
                {
                    // There is no default branch here. With no file, the achievements keep
                    // whatever values Achievements.achieved already holds.
                    Stream inFile = playerStorage.OpenFile("achievements.txt", FileMode.Open);
                    StreamReader reader = new StreamReader(inFile);
                    string line = reader.ReadLine();
                    string[] values = line.Split('_');
                    // The number of values read is taken from the length of Achievements.achieved,
                    // the same count SaveAchievements writes.
                    for (int i = 0; i < Achievements.achieved.Length; i++)
                    {                        
                        Achievements.achieved[i] = Convert.ToBoolean(values[i]);
                    }

                    reader.Close();
                    inFile.Close();
                }

                // The container is closed after loading, so each save reopens it.
                CloseSaveDataContainer();
            }
            catch (Exception)
            {
                playerDevice = null;
                CloseSaveDataContainer();
                StateManager.SetMode(StateManager.States.MESSAGE);
            }

        }

        /// <summary>
        /// Creates the save container
        /// </summary>
        private static void OpenSaveDataContainer()
        {
            Monitor.Enter(storageLock);
            if(playerStorage == null)
            {
                // A single container named "SaveData" holds every file this class reads and
                // writes.
                IAsyncResult result = playerDevice.BeginOpenContainer("SaveData", null, null);
                // Blocks until the container is open, so the callers can use it straight away.
                result.AsyncWaitHandle.WaitOne();
                playerStorage = playerDevice.EndOpenContainer(result);
            }
        }

        /// <summary>
        /// Closes the save container since they only open up for a few seconds
        /// </summary>
        private static void CloseSaveDataContainer()
        {
            // Setting the reference to null afterwards makes the next OpenSaveDataContainer open a
            // fresh container instead of reusing a disposed one.
            if (playerStorage != null) 
                playerStorage.Dispose();
            playerStorage = null;
            if (Monitor.IsEntered(storageLock))
                Monitor.Exit(storageLock);
        }

        /// <summary>
        /// Gets the value of the sound setting
        /// </summary>
        /// <returns></returns>
        public static bool GetSound()
        {
            return bSoundOn;
        }

        /// <summary>
        /// Sets the value of the sound setting
        /// </summary>
        /// <param name="bSound"></param>
        public static void SetSound(bool bSound)
        {
            bSoundOn = bSound;
        }

        /// <summary>
        /// Gets the value of the music setting
        /// </summary>
        /// <returns></returns>
        public static bool GetMusic()
        {
            return bMusicOn;
        }

        /// <summary>
        /// Sets the value of the music setting
        /// </summary>
        /// <param name="bMusic"></param>
        public static void SetMusic(bool bMusic)
        {
            bMusicOn = bMusic;
        }

        /// <summary>
        /// Gets the value of the sound volume setting
        /// </summary>
        /// <returns></returns>
        public static float GetSoundVolume()
        {
            return SoundVolume;
        }

        /// <summary>
        /// Sets the value of the sound volume setting
        /// </summary>
        /// <param name="fVolume"></param>
        public static void SetSoundVolume(float fVolume)
        {
            SoundVolume = fVolume;
        }

        /// <summary>
        /// Gets the value of the music volume setting
        /// </summary>
        /// <returns></returns>
        public static float GetMusicVolume()
        {
            return MusicVolume;
        }

        /// <summary>
        /// Sets the value of the music volume setting
        /// </summary>
        /// <param name="fVolume"></param>
        public static void SetMusicVolume(float fVolume)
        {
            MusicVolume = fVolume;
        }


        /// <summary>
        /// Gets the value of the slide rotate setting
        /// </summary>
        /// <returns></returns>
        public static bool GetSlideToRotate()
        {
            return bSlideToRotateOn;
        }

        /// <summary>
        /// Sets the value of the slide rotate setting
        /// </summary>
        /// <param name="bSlide"></param>
        public static void SetSlideToRotate(bool bSlide)
        {
            bSlideToRotateOn = bSlide;
        }


        /// <summary>
        /// Gets the value of the rotate by motion setting
        /// </summary>
        /// <returns></returns>
        public static bool GetRotateByMotion()
        {
            return bRotateByMotionOn;
        }

        /// <summary>
        /// Sets the value of the rotate by motion setting
        /// </summary>
        /// <param name="bRotate"></param>
        public static void SetRotateByMotion(bool bRotate)
        {
            bRotateByMotionOn = bRotate;
        }

        /// <summary>
        /// Gets the value of the default / reset angle
        /// </summary>
        /// <returns></returns>
        public static float GetRestAngle()
        {
            // Returns the stored value, which SetRestAngle has already divided by 180. For
            // example, setting 90 gives 0.5 here.
            return RestAngle;
        }

        /// <summary>
        /// Sets the value of the default /reset angle
        /// </summary>
        /// <param name="angle"></param>
        public static void SetRestAngle(float angle)
        {
            //by dividing by 180 because of the usage of the angle being in different values on the slide and
            //rotation methods
            RestAngle = angle / 180.0f;
        }

        /// <summary>
        /// Unlike the rest angle, this value is stored and returned unscaled.
        /// </summary>
        public static float GetSensativity()
        {
            return SensativityAngle;
        }

        public static void SetSensativity(float angle)
        {
            SensativityAngle = angle;
        }

        /// <summary>
        /// Saves all of the option values currently set
        /// </summary>
        public static void SaveOptionData()
        {
            // Without a connected device the options stay only in memory.
            if (playerDevice == null || !playerDevice.IsConnected)
                return;

            OpenSaveDataContainer();

            Stream outFile = playerStorage.OpenFile("options.txt", FileMode.Create);
            StreamWriter writer = new StreamWriter(outFile);
            // The field order and the '_' separator must match what GetDevice splits and converts.
            writer.WriteLine(bSoundOn + "_" + bMusicOn + "_" + SoundVolume + "_" + MusicVolume);
            writer.Close();
            outFile.Close();

            CloseSaveDataContainer();
        }

        /// <summary>
        /// Sets the last endless mode level reached.  
        /// </summary>
        /// <param name="lastReached"></param>
        public static void SetLastEndlessLevelReached(int lastReached)
        {
            // The value only ever rises. A lower or equal level changes nothing and writes
            // nothing.
            if (lastReached > LastEndlessLevelReached)
            {
                LastEndlessLevelReached = lastReached;
                SaveEndlessData();
            }
        }

        /// <summary>
        /// Gets the last endless mode level reached
        /// </summary>
        /// <returns></returns>
        public static int GetLastEndlessLevelReached()
        {
            return LastEndlessLevelReached;
        }

        /// <summary>
        /// Adds the endless mode score to the list
        /// </summary>
        /// <param name="scoreToAdd"></param>
        /// <param name="level"></param>
        public static void AddEndlessScore(int scoreToAdd, int level)
        {
            for (int i = 0; i < 10; i++)
            {
                // Uses >= so a score that ties an existing entry is placed above it. A score lower
                // than all ten changes nothing and is not saved.
                if (scoreToAdd >= EndlessScores[i])
                {
                    // Shifts entries i..8 down one place, so the old tenth entry drops off. Going
                    // from 8 downward copies each entry before it is overwritten. For example,
                    // with i = 7, entry 8 moves to 9, then 7 to 8.
                    for (int j = 8; j >= i; j--)
                    {
                        EndlessPlayers[j + 1] = EndlessPlayers[j];
                        EndlessScores[j + 1] = EndlessScores[j];
                        EndlessLevels[j + 1] = EndlessLevels[j];
                    }
                    EndlessScores[i] = scoreToAdd;
                    EndlessLevels[i] = level;

                    // The name comes from the first controlling player's signed-in profile, or
                    // "Anonymous" when that player is not signed in.
                    if (Gamer.SignedInGamers[StateManager.controllingPlayers[0]] != null)
                        EndlessPlayers[i] = Gamer.SignedInGamers[StateManager.controllingPlayers[0]].Gamertag;

                    else
                        EndlessPlayers[i] = "Anonymous";

                    // Saves only when the board changed, once, and then stops the search.
                    SaveEndlessScores();
                    break;
                }
            }
        }

        /// <summary>
        /// Gets the player's name who is in the "which" spot on the high scores board
        /// </summary>
        /// <param name="which"></param>
        /// <returns></returns>
        public static string GetEndlessPlayer(int which)
        {
            // which must be 0–9, the board positions.
            return EndlessPlayers[which];
        }

        /// <summary>
        /// Gets the score from the "which" spot on the high scores board
        /// </summary>
        /// <param name="which"></param>
        /// <returns></returns>
        public static int GetEndlessScore(int which)
        {
            return EndlessScores[which];
        }

        /// <summary>
        /// Gets the level reached from the "which" spot on the high scores board
        /// </summary>
        /// <param name="which"></param>
        /// <returns></returns>
        public static int GetEndlessLevel(int which)
        {
            return EndlessLevels[which];
        }

        /// <summary>
        /// Saves the current high scores board
        /// </summary>
        public static void SaveEndlessScores()
        {
            // When the device has been removed, the board stays only in memory and nothing is
            // written.
            if (playerDevice != null && playerDevice.IsConnected)
            {
                OpenSaveDataContainer();

                Stream outFile = playerStorage.OpenFile("endlessScores.txt", FileMode.Create);
                StreamWriter writer = new StreamWriter(outFile);
                // The last entry gets no trailing '_', so splitting the line gives exactly 30
                // fields.
                string toSave = "";
                for (int i = 0; i < 10; i++)
                {
                    if (i < 9)
                        toSave += EndlessPlayers[i] + "_" + EndlessLevels[i] + "_" + EndlessScores[i] + "_";
                    else
                        toSave += EndlessPlayers[i] + "_" + EndlessLevels[i] + "_" + EndlessScores[i];
                }
                writer.WriteLine(toSave);
                writer.Close();

                outFile.Close();

                CloseSaveDataContainer();
            }
        }

        /// <summary>
        /// The furthest endless mode level reached
        /// </summary>
        public static void SaveEndlessData()
        {
            if (playerDevice != null && playerDevice.IsConnected)
            {
                OpenSaveDataContainer();

                Stream outFile = playerStorage.OpenFile("endlessData.txt", FileMode.Create);
                StreamWriter writer = new StreamWriter(outFile);
                // Writes the integer as plain text, matching the Convert.ToInt32 on read.
                writer.WriteLine(""+LastEndlessLevelReached);
                writer.Close();
                outFile.Close();

                CloseSaveDataContainer();
            }
        }

        /// <summary>
        /// The furthest puzzle mode level reached
        /// </summary>
        /// <param name="lastReached"></param>
        public static void SetLastPuzzleReached(int lastReached)
        {
            // Same rule as the endless level: only a higher value is kept and saved.
            if (lastReached > LastPuzzleReached)
            {
                LastPuzzleReached = lastReached;
                SavePuzzleData();
            }
        }

        /// <summary>
        /// Gets the furthest puzzle mode level reached
        /// </summary>
        /// <returns></returns>
        public static int GetLastPuzzleReached()
        {
            return LastPuzzleReached;
        }

        /// <summary>
        /// Saves the puzzle data information
        /// </summary>
        public static void SavePuzzleData()
        {
            if (playerDevice != null && playerDevice.IsConnected)
            {                
                OpenSaveDataContainer();

                Stream outFile = playerStorage.OpenFile("puzzleData.txt", FileMode.Create);
                StreamWriter writer = new StreamWriter(outFile);
                writer.WriteLine("" + LastPuzzleReached);
                writer.Close();
                outFile.Close();

                CloseSaveDataContainer();
            }
        }

        /// <summary>
        /// Adds the relax mode score to the high scores board
        /// </summary>
        /// <param name="scoreToAdd"></param>
        public static void AddRelaxScore(int scoreToAdd)
        {
            for (int i = 0; i < 10; i++)
            {
                // Same insertion rule as AddEndlessScore. Ties go above, and a score below all ten
                // is dropped without saving.
                if (scoreToAdd >= RelaxScores[i])
                {
                    // Moving downward from index 8 keeps each entry intact until it has been
                    // copied. The old tenth entry is lost.
                    for (int j = 8; j >= i; j--)
                    {
                        RelaxScores[j + 1] = RelaxScores[j];
                        RelaxPlayers[j + 1] = RelaxPlayers[j];
                    }
                    RelaxScores[i] = scoreToAdd;

                    if (Gamer.SignedInGamers[StateManager.controllingPlayers[0]] != null)
                        RelaxPlayers[i] = Gamer.SignedInGamers[StateManager.controllingPlayers[0]].Gamertag;
                    else
                        RelaxPlayers[i] = "Anonymous";

                    SaveRelaxScores();
                    break;
                }
            }
        }

        /// <summary>
        /// See GetEndlessPlayer, this follows the same logic and ways to access values
        /// </summary>
        /// <param name="which"></param>
        /// <returns></returns>
        public static string GetRelaxPlayer(int which)
        {
            // which must be 0–9.
            return RelaxPlayers[which];
        }

        /// <summary>
        /// See GetEndlessScore, this follows the same logic and ways to access values
        /// </summary>
        /// <param name="which"></param>
        /// <returns></returns>
        public static int GetRelaxScoreAt(int which)
        {
            return RelaxScores[which];
        }

        /// <summary>
        /// Saves the relax mode high scores board
        /// </summary>
        public static void SaveRelaxScores()
        {
            if (playerDevice != null && playerDevice.IsConnected)
            {
                OpenSaveDataContainer();

                Stream outFile = playerStorage.OpenFile("relaxScores.txt", FileMode.Create);
                StreamWriter writer = new StreamWriter(outFile);
                string toSave = "";
                for (int i = 0; i < 10; i++)
                {
                    if (i < 9)
                        toSave += RelaxPlayers[i] + "_" + RelaxScores[i] + "_";
                    else
                        toSave += RelaxPlayers[i] + "_" + RelaxScores[i];
                }
                writer.WriteLine(toSave);
                writer.Close();

                outFile.Close();

                CloseSaveDataContainer();
            }
        }

        /// <summary>
        /// Writes one True/False per achievement, separated by '_', in the order of
        /// Achievements.achieved.
        /// </summary>
        public static void SaveAchievements()
        {
            if (playerDevice != null && playerDevice.IsConnected)
            {
                OpenSaveDataContainer();

                Stream outFile = playerStorage.OpenFile("achievements.txt", FileMode.Create);
                StreamWriter writer = new StreamWriter(outFile);
                string toSave = "";
                for (int i = 0; i < Achievements.achieved.Length; i++)
                {
                    if (i < Achievements.achieved.Length - 1)
                        toSave += Achievements.achieved[i].ToString() + "_";
                    else
                        toSave += Achievements.achieved[i].ToString();
                }
                writer.WriteLine(toSave);
                writer.Close();

                outFile.Close();

                CloseSaveDataContainer();
            }
        }
    }
}
