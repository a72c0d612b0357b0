// Stand-in for the Unity engine (not Unity's code): web requests (with the WEB_MIRROR folder), audio clips
// (WAV, and MP3 through NLayer), audio sources on game time, the listener's spectrum, the microphone
// (fed from the MICROPHONE_FILE setting) and the video player (length from the MP4's mvhd box).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum AudioType { MPEG }
    public enum AudioRolloffMode { Linear }
    public enum FFTWindow { Rectangular }

    public class AudioClip : Object
    {
        internal float[] m_Samples = new float[0];   // mono; may be shorter than the clip, the rest is silence
        internal int m_Frequency = 44100;
        internal int m_Length = -1;                   // samples, when longer than m_Samples

        public float length => m_Frequency == 0 ? 0 : (float)Math.Max(m_Length, m_Samples.Length) / m_Frequency;

        internal float SampleAt(double seconds)
        {
            long i = (long)(seconds * m_Frequency);
            return i >= 0 && i < m_Samples.Length ? m_Samples[i] : 0;
        }

        internal static AudioClip Decode(byte[] data, string name)
        {
            var clip = new AudioClip { name = name };
            if (data.Length >= 12 && data[0] == 'R' && data[1] == 'I' && data[2] == 'F' && data[3] == 'F') ReadWav(data, clip);
            else ReadMp3(data, clip);
            return clip;
        }

        private static void ReadWav(byte[] d, AudioClip clip)
        {
            int channels = 1, bits = 16, format = 1, pos = 12;
            while (pos + 8 <= d.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(d, pos, 4);
                int size = BitConverter.ToInt32(d, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    format = BitConverter.ToInt16(d, body);
                    channels = BitConverter.ToInt16(d, body + 2);
                    clip.m_Frequency = BitConverter.ToInt32(d, body + 4);
                    bits = BitConverter.ToInt16(d, body + 14);
                }
                else if (id == "data")
                {
                    size = Math.Min(size, d.Length - body);
                    int bytes = bits / 8, frames = size / (bytes * channels);
                    clip.m_Samples = new float[frames];
                    for (int f = 0; f < frames; f++)
                    {
                        float sum = 0;
                        for (int c = 0; c < channels; c++)
                        {
                            int at = body + (f * channels + c) * bytes;
                            sum += format == 3 ? BitConverter.ToSingle(d, at)
                                : bits == 8 ? (d[at] - 128) / 128f
                                : bits == 16 ? BitConverter.ToInt16(d, at) / 32768f
                                : bits == 24 ? ((d[at] << 8 | d[at + 1] << 16 | d[at + 2] << 24) >> 8) / 8388608f
                                : BitConverter.ToInt32(d, at) / 2147483648f;
                        }
                        clip.m_Samples[f] = sum / channels;
                    }
                }
                pos = body + size + (size & 1);
            }
        }

        private static void ReadMp3(byte[] data, AudioClip clip)
        {
            try
            {
                using var mp3 = new NLayer.MpegFile(new MemoryStream(data));
                int channels = mp3.Channels;
                clip.m_Frequency = mp3.SampleRate;
                var all = new List<float>();
                var buffer = new float[4096 * channels];
                int n;
                while ((n = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0)
                    for (int i = 0; i + channels <= n; i += channels)
                    {
                        float s = 0;
                        for (int c = 0; c < channels; c++) s += buffer[i + c];
                        all.Add(s / channels);
                    }
                clip.m_Samples = all.ToArray();
            }
            catch (Exception e) { Debug.LogError("AudioClip: cannot decode '" + clip.name + "': " + e.Message); }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, spatialBlend, reverbZoneMix = 1, minDistance = 1, maxDistance = 500;
        public bool loop, mute, playOnAwake = true, bypassEffects, bypassListenerEffects;
        public int priority = 128;
        public AudioRolloffMode rolloffMode;
        internal bool m_Playing;
        private float m_Time;

        public float time
        {
            get => m_Time;
            set => m_Time = clip == null ? 0 : Mathf.Clamp(value, 0, clip.length);
        }

        public bool isPlaying => m_Playing;

        public void Play() { if (clip != null) m_Playing = true; }
        public void Pause() => m_Playing = false;
        public void Stop() { m_Playing = false; m_Time = 0; }

        internal override void EngineTick(float deltaTime)
        {
            if (!m_Playing || clip == null) return;
            m_Time += deltaTime * pitch;
            if (m_Time < clip.length) return;
            if (loop && clip.length > 0) m_Time %= clip.length;
            else Stop();
        }
    }

    public class AudioListener : Behaviour
    {
        private const int c_Rate = 48000;

        /// <summary>Magnitudes of an FFT of the last 2n samples the listener hears, so bin i is i * 24000 / n Hz.</summary>
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            int n = samples.Length, size = 2 * n;
            var re = new double[size];
            var im = new double[size];
            foreach (var src in PlayerLoop.Components.OfType<AudioSource>())
            {
                if (!src.m_Playing || src.mute || src.clip == null || !src.enabled || !src.gameObject.activeInHierarchy) continue;
                for (int k = 0; k < size; k++)
                    re[k] += src.volume * src.clip.SampleAt(src.time - (double)(size - k) / c_Rate * src.pitch);
            }
            Fft(re, im);
            for (int i = 0; i < n; i++) samples[i] = (float)(Math.Sqrt(re[i] * re[i] + im[i] * im[i]) / n);
        }

        private static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j) { (re[i], re[j]) = (re[j], re[i]); (im[i], im[j]) = (im[j], im[i]); }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double ang = -2 * Math.PI / len;
                for (int i = 0; i < n; i += len)
                    for (int k = 0; k < len / 2; k++)
                    {
                        double wr = Math.Cos(ang * k), wi = Math.Sin(ang * k);
                        int a = i + k, b = i + k + len / 2;
                        double xr = re[b] * wr - im[b] * wi, xi = re[b] * wi + im[b] * wr;
                        re[b] = re[a] - xr; im[b] = im[a] - xi;
                        re[a] += xr; im[a] += xi;
                    }
            }
        }
    }

    /// <summary>A device stand-in: one device when the setting MICROPHONE_FILE names a WAV or MP3 file.</summary>
    public static class Microphone
    {
        private static readonly Stopwatch s_Clock = new Stopwatch();
        private static int s_Frequency, s_LengthSamples;
        private static bool s_Loop;
        private static string File => Environment.GetEnvironmentVariable("MICROPHONE_FILE");

        public static string[] devices => string.IsNullOrEmpty(File) || !System.IO.File.Exists(File) ? new string[0] : new[] { "Microphone (" + Path.GetFileName(File) + ")" };

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            s_Frequency = frequency; s_Loop = loop; s_LengthSamples = lengthSec * frequency;
            var clip = new AudioClip { name = "Microphone", m_Frequency = frequency, m_Length = s_LengthSamples };
            if (devices.Length > 0)
            {
                var source = AudioClip.Decode(System.IO.File.ReadAllBytes(File), "Microphone");
                clip.m_Samples = new float[Math.Min(s_LengthSamples, (int)(source.length * frequency))];
                for (int i = 0; i < clip.m_Samples.Length; i++) clip.m_Samples[i] = source.SampleAt((double)i / frequency);
            }
            s_Clock.Restart();
            return clip;
        }

        public static void End(string deviceName) => s_Clock.Stop();

        /// <summary>Samples recorded so far: real time since Start.</summary>
        public static int GetPosition(string deviceName)
        {
            long pos = (long)(s_Clock.Elapsed.TotalSeconds * s_Frequency);
            if (s_LengthSamples == 0) return 0;
            return (int)(s_Loop ? pos % s_LengthSamples : Math.Min(pos, s_LengthSamples));
        }
    }

    /// <summary>Where a URL's bytes come from: the WEB_MIRROR folder when set (scheme://host/path → WEB_MIRROR/host/path), else HTTP.</summary>
    internal static class WebSource
    {
        internal static string MirrorPath(string url)
        {
            string mirror = Environment.GetEnvironmentVariable("WEB_MIRROR");
            if (string.IsNullOrEmpty(mirror) || !Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.IsFile) return null;
            return Path.Combine(mirror, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
        }

        /// <summary>The local file a URL reads from (its WEB_MIRROR copy, or the path itself), or null for HTTP.</summary>
        internal static string LocalPath(string url) => MirrorPath(url) ?? (File.Exists(url) ? url : null);

        internal static byte[] ReadLocal(string path) => File.Exists(path) ? File.ReadAllBytes(path) : null;

        /// <summary>Bytes of a URL (or file path); null when missing.</summary>
        internal static byte[] ReadNow(string url)
        {
            string path = LocalPath(url);
            if (path != null) return ReadLocal(path);
            try { return Http.GetByteArrayAsync(url).GetAwaiter().GetResult(); } catch { return null; }
        }

        internal static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        internal byte[] m_Data;
        internal bool m_Done;
        public bool isDone => m_Done;
        public byte[] data => m_Data;
        public string text => m_Data == null ? null : System.Text.Encoding.UTF8.GetString(m_Data);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var tex = new Texture2D(2, 2);
            tex.LoadImage(www.downloadHandler.data);
            return tex;
        }
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        public static AudioClip GetContent(UnityWebRequest www) =>
            www.downloadHandler.data == null ? null : AudioClip.Decode(www.downloadHandler.data, Path.GetFileNameWithoutExtension(www.url));
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        public string url { get; }
        public DownloadHandler downloadHandler { get; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone => result != Result.InProgress;
        public float downloadProgress { get; private set; }

        internal UnityWebRequest(string url, DownloadHandler handler) { this.url = url; downloadHandler = handler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandler());

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { m_IsDone = () => isDone };
            string local = WebSource.LocalPath(url);
            if (local != null)
                Finish(WebSource.ReadLocal(local));
            else
                Task.Run(async () =>
                {
                    try
                    {
                        using var resp = await WebSource.Http.GetAsync(url);
                        var body = await resp.Content.ReadAsByteArrayAsync();
                        Finish(resp.IsSuccessStatusCode ? body : null);
                    }
                    catch (Exception) { Finish(null, true); }
                });
            return op;
        }

        private void Finish(byte[] body, bool connectionError = false)
        {
            downloadHandler.m_Data = body ?? new byte[0];
            downloadHandler.m_Done = true;
            downloadProgress = 1;
            result = connectionError ? Result.ConnectionError : body == null ? Result.ProtocolError : Result.Success;
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, new DownloadHandlerAudioClip());
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public class VideoClip : Object
    {
        internal readonly string m_Path;
        public VideoClip(string path) { m_Path = path; }
    }

    public class VideoPlayer : Behaviour
    {
        public VideoSource source;
        public string url;
        public VideoClip clip;
        public float playbackSpeed = 1;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; set; }
        public double length { get; private set; }
        private string m_PreparedFrom;
        private readonly Dictionary<ushort, bool> m_Mute = new Dictionary<ushort, bool>();

        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        /// <summary>Raised when Prepare cannot read the URL or clip.</summary>
        public event ErrorEventHandler errorReceived;

        private string Current => source == VideoSource.Url ? url : clip?.m_Path;

        /// <summary>Prepared when the URL or clip resolves (else errorReceived); the length comes from the MP4's mvhd box.</summary>
        public void Prepare()
        {
            string from = Current;
            if (isPrepared && from == m_PreparedFrom) return;
            isPrepared = false; m_PreparedFrom = from; time = 0;
            var bytes = string.IsNullOrEmpty(from) ? null : WebSource.ReadNow(from);
            if (bytes == null) { Debug.LogError("VideoPlayer: cannot read " + from); errorReceived?.Invoke(this, "cannot read " + from); return; }
            length = MvhdSeconds(bytes);
            isPrepared = true;
        }

        public void Play() { Prepare(); if (isPrepared) isPlaying = true; }
        public void Pause() => isPlaying = false;
        public void Stop() { isPlaying = false; time = 0; isPrepared = false; }
        public void SetDirectAudioMute(ushort trackIndex, bool mute) => m_Mute[trackIndex] = mute;
        public bool GetDirectAudioMute(ushort trackIndex) => m_Mute.TryGetValue(trackIndex, out var m) && m;

        internal override void EngineTick(float deltaTime)
        {
            if (!isPlaying) return;
            time += deltaTime * playbackSpeed;
            if (time >= length) { time = length; isPlaying = false; }
        }

        internal static double MvhdSeconds(byte[] d)
        {
            for (int i = 4; i + 24 < d.Length; i++)
            {
                if (d[i] != 'm' || d[i + 1] != 'v' || d[i + 2] != 'h' || d[i + 3] != 'd') continue;
                int p = i + 4, version = d[p];
                ulong Be(int at, int n) { ulong v = 0; for (int k = 0; k < n; k++) v = v << 8 | d[at + k]; return v; }
                return version == 1
                    ? (double)Be(p + 24, 8) / Math.Max(1, Be(p + 20, 4))
                    : (double)Be(p + 16, 4) / Math.Max(1, Be(p + 12, 4));
            }
            return 0;
        }
    }
}
