/*
 * Resolves sound effect names to .wav files in a folder read from the registry, plays them, and
 * lists the available names. Both playing and listing read SoundEffectsPath, which logs an error
 * when it is unset. Each instance reuses one SoundPlayer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Media;

namespace Text2GoLib
{
    public class SoundEffectPlayer
    {
        SoundPlayer _soundPlayer;

        public static string SoundEffectsPath {
            get
            {
                // This is read on every access, so each call with the path unset logs another
                // error.
                string value = RegistryUtilities.getText2GoLocalMachineRegistryString(@"SoundEffectsPath");
                if (string.IsNullOrEmpty(value))
                    EventLogUtilities.logError(EventLogSource.Text2Go, @"Sound effect files were not found." + Environment.NewLine + @"They are installed when you install Text2Go and should be in the following directory:" + Environment.NewLine + @"C:\Program Files (x86)\Text2Go\SoundEffects");
                return value;
            }
        }

        public void playSoundEffect(string soundFilename)
        {
            // Errors such as a missing file are logged here, not thrown to the caller.
            try
            {
                string soundFileLocation = formSoundLocation(soundFilename);
                // The player is created on first use; later calls just point it at a new file.
                if (_soundPlayer == null)
                    _soundPlayer = new SoundPlayer(soundFileLocation);
                else if (_soundPlayer.SoundLocation != soundFileLocation)
                    _soundPlayer.SoundLocation = soundFileLocation;
                _soundPlayer.Play();
            }
            catch (Exception ex)
            {
                EventLogUtilities.logException(EventLogSource.Text2Go, ex);
            }

        }

        private static string formSoundLocation(string soundFilename)
        {
            // A rooted path passes through unchanged; "chime" or "chime.mp3" becomes
            // "<SoundEffectsPath>\chime.wav".
            if (!System.IO.Path.IsPathRooted(soundFilename))
                soundFilename = System.IO.Path.Combine(SoundEffectsPath, System.IO.Path.ChangeExtension(soundFilename, @"wav"));
            return soundFilename;
        }

        public static List<string> SoundEffectFilenames
        {
            get
            {
                List<string> filenameList = new List<string>();
                string soundEffectsPath = SoundEffectsPath;
                // With no folder set, the list is empty rather than null.
                if (string.IsNullOrEmpty(soundEffectsPath))
                    return filenameList;
                string[] soundEffectFilenames = FileUtilities.getFilesInDirectory(soundEffectsPath, @"*.wav");
                if (soundEffectFilenames.Length > 0)
                    foreach (string filename in soundEffectFilenames)
                        filenameList.Add(Path.GetFileNameWithoutExtension(filename));
                return filenameList;
            }
        }
    }
}
