/*
 * Plays an audio file through NAudio on a thread-pool task, reached through one shared instance.
 * Each pass opens a new reader and output device, and failures are logged rather than thrown.
 */
using NAudio.Wave;
using System;
using System.IO;
using System.Threading.Tasks;

namespace CommonUtility
{
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class SoundPlayerUtility
    {
        public static SoundPlayerUtility SounePlayer { get; } = new SoundPlayerUtility();

        /// <summary>Plays a sound file (mp3 or wav; path relative to the program folder) without blocking.</summary>
        public void PlayWavAsync(string path, bool loop = false)
        {
            Task.Run(() =>
            {
                try
                {
                    // Backslashes become the platform separator, and the path is joined to the
                    // program folder.
                    var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.Replace('\\', Path.DirectorySeparatorChar));
                    // With loop set, the file replays endlessly, because nothing here clears the
                    // flag.
                    do
                    {
                        using (var reader = new AudioFileReader(file))
                        using (var output = new WaveOut())
                        {
                            output.Init(reader);
                            // Play returns at once; the polling loop below waits in 100 ms steps
                            // so the using block does not dispose the device mid-sound.
                            output.Play();
                            while (output.PlaybackState == PlaybackState.Playing) Task.Delay(100).Wait();
                        }
                    } while (loop);
                }
                catch (Exception e)
                {
                    LogUtility.Error("PlayWavAsync", e);
                }
            });
        }
    }
}
