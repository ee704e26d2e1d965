// Stand-in for the Unity engine's audio and its WWW loader. There is no sound device: a playing
// AudioSource moves its time on with the game's scaled time (pitch counts) and stops at the
// clip's end; GetSpectrumData is the magnitude spectrum of the clip's samples that end at the
// play position, read at the mixer's output rate. WWW reads a local file at once; GetAudioClip
// decodes 16-bit PCM WAV.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum FFTWindow
    {
        Rectangular
    }

    public class AudioClip : Object
    {
        // One array a channel; null for silence.
        float[][] data;

        public int samples { get; private set; }

        public int channels { get; private set; }

        public int frequency { get; private set; }

        public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }

        // A clip of silence.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }

        internal float Sample(int channel, int index)
        {
            float[] channelData = data == null ? null : data[Math.Min(channel, channels - 1)];
            return channelData != null && index >= 0 && index < samples ? channelData[index] : 0;
        }

        internal static AudioClip FromWav(string name, byte[] bytes)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
            if (Tag(reader) != "RIFF" || reader.ReadInt32() < 0 || Tag(reader) != "WAVE")
                throw new FormatException(name + " is not a WAV file");
            int format = 0, channels = 0, frequency = 0, bits = 0;
            while (reader.BaseStream.Position + 8 <= bytes.Length)
            {
                string id = Tag(reader);
                int size = reader.ReadInt32();
                long next = reader.BaseStream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    format = reader.ReadInt16();
                    channels = reader.ReadInt16();
                    frequency = reader.ReadInt32();
                    reader.ReadBytes(6);
                    bits = reader.ReadInt16();
                }
                else if (id == "data")
                {
                    if (format != 1 || bits != 16 || channels < 1 || channels > 2)
                        throw new FormatException(name + " is not 16-bit PCM, mono or stereo");
                    int frames = (int)Math.Min(size, bytes.Length - reader.BaseStream.Position) / (2 * channels);
                    float[][] data = new float[channels][];
                    for (int c = 0; c < channels; c++)
                        data[c] = new float[frames];
                    for (int f = 0; f < frames; f++)
                        for (int c = 0; c < channels; c++)
                            data[c][f] = reader.ReadInt16() / 32768f;
                    return new AudioClip { name = name, data = data, samples = frames, channels = channels, frequency = frequency };
                }
                reader.BaseStream.Position = next;
            }
            throw new FormatException(name + " has no sound data");
        }

        static string Tag(BinaryReader reader) { return Encoding.ASCII.GetString(reader.ReadBytes(4)); }
    }

    public class AudioSource : Component
    {
        AudioClip current;
        bool paused;
        // The play position, kept in double so that it follows the engine's clock without drift.
        double position;
        public float time { get { return (float)position; } }
        public float pitch = 1;
        public float volume = 1;
        public bool playOnAwake;
        // The host's view of the last one-shot sound.
        public AudioClip lastOneShot;

        public bool isPlaying { get; private set; }

        // Another clip stops the source and rewinds it.
        public AudioClip clip
        {
            get { return current; }
            set
            {
                if (ReferenceEquals(value, current))
                    return;
                current = value;
                isPlaying = paused = false;
                position = 0;
            }
        }

        // Resumes a paused source, else plays from the start.
        public void Play()
        {
            if (!paused)
                position = 0;
            paused = false;
            isPlaying = current != null && current.length > 0;
        }

        public void Pause()
        {
            paused = isPlaying;
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }

        internal void Advance(double deltaTime)
        {
            if (!isPlaying)
                return;
            position += deltaTime * pitch;
            if (position >= current.length)
            {
                isPlaying = false;
                position = 0;
            }
        }

        // The mixer's output rate: a source is heard, and its spectrum taken, at this rate
        // whatever the clip's own.
        const int OutputRate = 44100;

        // samples.Length bins of an FFT over twice as many output samples that end at the play
        // position, each the clip's sample at its instant, scaled by 2/N so that a steady tone
        // reads the same in a spectrum of any size.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples, 0, samples.Length);
            if (!isPlaying)
                return;
            int n = samples.Length * 2;
            double[] re = new double[n], im = new double[n];
            for (int i = 0; i < n; i++)
                re[i] = current.Sample(channel, (int)Math.Floor((time - (double)(n - i) / OutputRate) * current.frequency));
            Fft(re, im);
            for (int k = 0; k < samples.Length; k++)
                samples[k] = (float)(2 * Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / n);
        }

        // In place, radix 2.
        static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                    j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    double t = re[i]; re[i] = re[j]; re[j] = t;
                    t = im[i]; im[i] = im[j]; im[j] = t;
                }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double angle = -2 * Math.PI / len;
                for (int k = 0; k < len / 2; k++)
                {
                    double wr = Math.Cos(angle * k), wi = Math.Sin(angle * k);
                    for (int i = 0; i < n; i += len)
                    {
                        int a = i + k, b = a + len / 2;
                        double tr = re[b] * wr - im[b] * wi, ti = re[b] * wi + im[b] * wr;
                        re[b] = re[a] - tr;
                        im[b] = im[a] - ti;
                        re[a] += tr;
                        im[a] += ti;
                    }
                }
            }
        }
    }

    public class WWW
    {
        readonly AudioClip clip;

        public WWW(string url)
        {
            try
            {
                clip = AudioClip.FromWav(url, File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url));
            }
            catch (Exception e)
            {
                error = e.Message;
                clip = AudioClip.Create(url, 0, 1, 44100, false, false);
            }
        }

        public string error { get; private set; }

        public AudioClip GetAudioClip(bool threeD, bool stream) { return clip; }
    }
}
