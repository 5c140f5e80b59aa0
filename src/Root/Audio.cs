/*
 * Plays background music and sound effects through two static libZPlay players shared across the
 * program. BGMNAME holds the open music path, so repeating BGM_Play with the same path only
 * adjusts the volume instead of restarting the track. A failed open shows a message box.
 */
using libZPlay;
using System.Windows.Forms;

namespace AVGTOOL.Root
{
    class Audio
    {

        static ZPlay BgmAudio = new ZPlay();
        static ZPlay SeAudio = new ZPlay();
        static string BGMNAME = "";
        //播放背景音乐调整内部音量
        public static void BGM_Play(string path, int volume)
        {


            // Same path: playback goes on from where it is, and only the volume changes.
            if (BGMNAME == path)
            {
                BgmAudio.SetPlayerVolume(volume, volume);
            }
            else
            {
                if (!BgmAudio.OpenFile(path, TStreamFormat.sfAutodetect))
                {
                    MessageBox.Show("音乐文件格式化失败");
                    // Nothing is remembered, so the next call for this path tries the file again.
                    BGMNAME = "";
                    return;
                }

                // The volume is applied equally to left and right channels.
                BgmAudio.SetPlayerVolume(volume, volume);

                BgmAudio.StartPlayback();
            }

            BGMNAME = path;
        }
        //停止播放背景
        public static void BGM_Stop()
        {
            if (BgmAudio == null) return;
            BgmAudio.StopPlayback();
            BGMNAME = "";
        }

        //播放音效调整内部音量
        public static void SE_Play(string path, int volume)
        {
           
           

            // Any sound effect still playing is stopped first, so only one plays at a time.
            SE_Stop();

            if (!SeAudio.OpenFile(path, TStreamFormat.sfAutodetect))
            {
                MessageBox.Show("音乐文件格式化失败");
                return;
            }
            SeAudio.SetPlayerVolume(volume, volume);

            SeAudio.StartPlayback();


        }
        //停止播放音乐
        public static void SE_Stop()
        {
            if (SeAudio == null) return;
            SeAudio.StopPlayback();

        }


        public static void AudioOutPutMp3(string path)
        {


            // Acts on the music player only, calling SetWaveOutFile with the MP3 format.
            BgmAudio.SetWaveOutFile(path, TStreamFormat.sfMp3,true);

        }

    }
}
