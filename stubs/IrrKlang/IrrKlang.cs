// Stand-in for the irrKlang sound engine: the real one is no package here and drives a sound
// device. It plays by the clock: a sound's position runs with real time from Play2D, stands
// still while paused, and at the source's length (read from the file with TagLibSharp) the sound
// finishes and its receiver is told so from the stand-in's own timer thread. No sound is made.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace IrrKlang
{
    public enum StopEventCause { SoundStoppedByUser, SoundFinishedPlaying }

    public interface ISoundStopEventReceiver
    {
        void OnSoundStopped(ISound sound, StopEventCause reason, object userData);
    }

    public class ISoundSource
    {
        internal readonly uint length;

        internal ISoundSource(string path)
        {
            Name = path;
            using (TagLib.File file = TagLib.File.Create(path))
            {
                length = (uint)file.Properties.Duration.TotalMilliseconds;
            }
        }

        public string Name { get; }
    }

    public class ISoundEngine
    {
        public float SoundVolume { get; set; } = 1.0f;

        // The sources the engine holds, by name, until they are removed.
        private readonly Dictionary<string, ISoundSource> sources = new Dictionary<string, ISoundSource>();

        public ISoundSource GetSoundSource(string path, bool preload)
        {
            if (!sources.TryGetValue(path, out ISoundSource source)) sources[path] = source = new ISoundSource(path);
            return source;
        }

        public void RemoveSoundSource(string name)
        {
            sources.Remove(name);
        }

        public ISound Play2D(ISoundSource source, bool loop, bool startPaused, bool enableSoundEffects)
        {
            return new ISound(source.length, startPaused);
        }
    }

    public class ISound : IDisposable
    {
        private readonly uint length;
        private readonly Stopwatch clock = new Stopwatch();
        private readonly Timer timer;
        private readonly object gate = new object();
        private uint startPosition;
        private bool paused;
        private ISoundStopEventReceiver receiver;

        internal ISound(uint length, bool startPaused)
        {
            this.length = length;
            Paused = startPaused;
            timer = new Timer(tick, null, 10, 10);
        }

        public bool Finished { get; private set; }

        public bool Paused
        {
            get { return paused; }
            set { lock (gate) { paused = value; if (value) clock.Stop(); else if (!Finished) clock.Start(); } }
        }

        public uint PlayPosition
        {
            get { lock (gate) { return Math.Min(length, startPosition + (uint)clock.ElapsedMilliseconds); } }
            set { lock (gate) { startPosition = value; if (clock.IsRunning) clock.Restart(); else clock.Reset(); } }
        }

        public void setSoundStopEventReceiver(ISoundStopEventReceiver receiver)
        {
            this.receiver = receiver;
        }

        public void Stop()
        {
            if (end()) receiver?.OnSoundStopped(this, StopEventCause.SoundStoppedByUser, null);
        }

        public void Dispose()
        {
            end();
        }

        private void tick(object state)
        {
            if (PlayPosition >= length && end()) receiver?.OnSoundStopped(this, StopEventCause.SoundFinishedPlaying, null);
        }

        // Ends the sound once; tells whether this call was the one that ended it.
        private bool end()
        {
            lock (gate)
            {
                if (Finished) return false;
                Finished = true;
                clock.Stop();
                timer.Dispose();
                return true;
            }
        }
    }
}
