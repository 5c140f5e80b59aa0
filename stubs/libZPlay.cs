// Stand-in for the audio library libZPlay (a sound device; not available here). It opens and
// checks the file and keeps the player's state, but plays no sound.
using System.IO;

namespace libZPlay
{
    public enum TStreamFormat
    {
        sfUnknown,
        sfMp3,
        sfOgg,
        sfWav,
        sfPCM,
        sfFLAC,
        sfFLACOgg,
        sfAC3,
        sfAacADTS,
        sfWaveIn,
        sfAutodetect
    }

    public class ZPlay
    {
        private string file;
        private bool playing;
        private int left;
        private int right;

        /// <summary>Fails for a file that is missing or cannot be read.</summary>
        public bool OpenFile(string fileName, TStreamFormat format)
        {
            playing = false;
            file = null;
            try
            {
                using (FileStream stream = File.OpenRead(fileName))
                {
                    if (stream.Length == 0)
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
            file = fileName;
            return true;
        }

        public bool SetPlayerVolume(int leftVolume, int rightVolume)
        {
            left = leftVolume;
            right = rightVolume;
            return true;
        }

        public bool StartPlayback()
        {
            playing = file != null;
            return playing;
        }

        public bool StopPlayback()
        {
            playing = false;
            return true;
        }

        public bool SetWaveOutFile(string fileName, TStreamFormat format, bool outputToSoundcard)
        {
            return false;
        }
    }
}
