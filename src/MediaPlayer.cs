/*
 * Plays one sound file from the application's folder on a background thread and reports progress
 * as event strings to a single PlayerListener. start creates and starts a thread running Play,
 * which announces STARTED, plays synchronously, then announces END_OF_MEDIA. stop halts the
 * process's sounds, aborts that thread and announces STOPPED. setLevel sets the output volume for
 * both channels.
 */
using System;
using System.Threading;
using System.Reflection;
using System.IO;

namespace Bionic
{
    public class MediaPlayer {
        //Midi Media Player
        const int SND_SCOPE_PROCESS = 0x00000001;

        /// <summary>
        /// Of these event names, this class raises only STARTED, END_OF_MEDIA and STOPPED.
        /// </summary>
        public static String STARTED = "STARTED";
        public static String END_OF_MEDIA = "END_OF_MEDIA";
        public static String STOPPED = "STOPPED";
        public static String CLOSED = "CLOSED";
        public static String DEVICE_UNAVAILABLE = "DEVICE_UNAVAILABLE";
        public static String ERROR = "ERROR";
        public static String VOLUME_CHANGED = "VOLUME_CHANGED";
        public static String BUFFERING_STARTED = "BUFFERING_STARTED";
        public static String BUFFERING_STOPPED = "BUFFERING_STOPPED";
        public static String DEVICE_AVAILABLE = "DEVICE_AVAILABLE";
        public static String DURATION_UPDATED = "DURATION_UPDATED";
        public static String RECORD_ERROR = "RECORD_ERROR";
        public static String RECORD_STARTED = "RECORD_STARTED";
        public static String RECORD_STOPPED = "RECORD_STOPPED";
        public static String SIZE_CHANGED = "SIZE_CHANGED";
        public static String STOPPED_AT_TIME = "STOPPED_AT_TIME";

        private String applicationDirectory;

        private String soundFileName;

        // The phone's sound API, here the stand-in in stubs/.
        private static uint SndPlaySync(String hSound, uint dwFlags) { return PhoneSound.SndPlaySync(hSound, dwFlags); }

        private static uint SndStop(int SoundScope, IntPtr hSound) { return PhoneSound.SndStop(SoundScope, hSound); }

        private static int waveOutSetVolume(IntPtr device, uint volume) { return PhoneSound.waveOutSetVolume(device, volume); }

        public ThreadStart midiThreadStart;
        public Thread midiThread;

        public String exceptionStr = "";

        public MediaPlayer(String soundFileName) {
            Assembly app = Assembly.GetExecutingAssembly();
            // The first module's full path gives the executable's location, so a name such as
            // music.mid resolves next to the executable. A backslash is added if the directory
            // does not already end with one.
            String applicationExe = app.GetModules()[0].FullyQualifiedName;

            this.applicationDirectory = Path.GetDirectoryName(applicationExe);

            if (!applicationDirectory.EndsWith("\\")) {
                applicationDirectory = applicationDirectory + "\\";
            }

            this.soundFileName = applicationDirectory + soundFileName;

            listeners = null;
        }

        private void Play() {
            updateListeners(STARTED);

            // Blocks this thread until playback finishes, which is why Play runs on midiThread and
            // END_OF_MEDIA comes only afterwards.
            SndPlaySync(soundFileName, 0);
            updateListeners(END_OF_MEDIA);
        }

        /// <summary>
        /// Set the volume of the sounds to the new level
        /// </summary>
        /// <param name="volume">the new level MIN_VOLUME 0 to MAX_VOLUME 100</param>
        public void setLevel(uint volume) {
            // Volume 100 gives 0xFFFF in both the low (left) and high (right) words.
            uint level = volume * 0xFFFF / 100;
            // For volume 50, level is 50 * 65535 / 100 = 32767 (0x7FFF) by integer division, and
            // the packed value is 0x7FFF7FFF.
            waveOutSetVolume(IntPtr.Zero, level | (level << 16));
        }

        public void start() {
            // Each call makes a new thread and overwrites midiThread, so stop only reaches the
            // latest one.
            midiThreadStart = new ThreadStart(Play);
            midiThread = new Thread(midiThreadStart);
            midiThread.Start();
        }

        public void stop()
        {
            // SND_SCOPE_PROCESS with no handle stops sounds for this process. STOPPED is then
            // reported on the caller's thread, while STARTED and END_OF_MEDIA come from
            // midiThread.
            SndStop(SND_SCOPE_PROCESS, IntPtr.Zero);
            if (midiThread != null)
            {
                try
                {
                    midiThread.Abort();
                }
                catch (Exception)
                {
                }
            }
            updateListeners(STOPPED);
        }

        private PlayerListener[] listeners = null;

        public void addPlayerListener(PlayerListener listener) {
            // Only the first listener is kept; later calls are ignored once one is set.
            if (listeners == null) {
                listeners = new PlayerListener[1];
                listeners[0] = listener;
            }
        }

        /// <summary>
        /// Does nothing until a listener is added.
        /// </summary>
        private void updateListeners(String playerEvent) {
            for (int i = 0; (listeners != null && i < listeners.Length); ++i) {
                // playerUpdate runs on whichever thread raised the event.
                listeners[i].playerUpdate(this, playerEvent);
            }
        }
    }
}
