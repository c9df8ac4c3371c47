// Stand-in for the phone's sound device: aygshell.dll's SndPlaySync and SndStop and coredll.dll's
// waveOutSetVolume, which exist only on the phone. It makes no sound: a play blocks for the
// length of the sound file (read with NAudio.Midi), or until SndStop; the volume is kept.
using System;
using System.IO;
using System.Threading;
using NAudio.Midi;

namespace Bionic
{
    static class PhoneSound
    {
        // A play lasts at least this long, so a looping song cannot spin.
        const int MIN_MS = 250;

        static readonly object gate = new object();
        static int stops;

        public static uint volume;

        public static uint SndPlaySync(string path, uint flags)
        {
            int ms = Math.Max(MIN_MS, length(path.Replace('\\', Path.DirectorySeparatorChar)));
            DateTime end = DateTime.UtcNow.AddMilliseconds(ms);
            lock (gate)
            {
                int seen = stops;
                int left;
                while (stops == seen && (left = (int)(end - DateTime.UtcNow).TotalMilliseconds) > 0)
                {
                    Monitor.Wait(gate, left);
                }
            }
            return 0;
        }

        public static uint SndStop(int scope, IntPtr sound)
        {
            lock (gate)
            {
                stops++;
                Monitor.PulseAll(gate);
            }
            return 0;
        }

        public static int waveOutSetVolume(IntPtr device, uint level)
        {
            volume = level;
            return 0;
        }

        /// <summary>
        /// The file's playing time in milliseconds, following its tempo changes; 0 when it can't
        /// be read.
        /// </summary>
        static int length(string path)
        {
            try
            {
                MidiFile file = new MidiFile(path, false);
                double ms = 0;
                long last = 0;
                int tempo = 500000;
                foreach (MidiEvent e in file.Events[0])
                {
                    ms += (e.AbsoluteTime - last) * (double)tempo / file.DeltaTicksPerQuarterNote / 1000;
                    last = e.AbsoluteTime;
                    if (e is TempoEvent)
                    {
                        tempo = ((TempoEvent)e).MicrosecondsPerQuarterNote;
                    }
                }
                return (int)ms;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
