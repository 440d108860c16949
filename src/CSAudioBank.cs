/*
 * Builds every sound effect in code as a mono clip at 22050 samples per second and plays them
 * through one AudioSource. Awake fills a table keyed by CSSfxId. Play looks a clip up in that
 * table and plays it as a one-shot, first filling the table if it is still empty. Each builder
 * computes one float per sample from that sample's time. It multiplies one or more sine waves, or
 * seeded noise, by an envelope and copies the array into a new clip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CapybaraServicePrototype
{
    [RequireComponent(typeof(AudioSource))]
    public class CSAudioBank : MonoBehaviour
    {
        private AudioSource source;
        private readonly Dictionary<CSSfxId, AudioClip> clips = new Dictionary<CSSfxId, AudioClip>();
        /// <summary>
        /// This rate sets both the sample count and each sample's time, so sample i sits at i /
        /// 22050 seconds.
        /// </summary>
        private const int SampleRate = 22050;

        void Awake()
        {
            source = GetComponent<AudioSource>();
            // With playOnAwake off, the source stays silent until Play is called. A spatialBlend
            // of 0 makes it fully 2D, so loudness ignores the listener's position.
            source.playOnAwake = false;
            source.spatialBlend = 0f;
            GenerateAll();
        }

        public void Play(CSSfxId id, float volume = .75f)
        {
            if (source == null) source = GetComponent<AudioSource>();
            // This fills the table when Play runs before Awake. Once the table holds any clip,
            // GenerateAll returns at once, so an id still absent stays absent and nothing plays
            // for it.
            if (!clips.ContainsKey(id)) GenerateAll();
            AudioClip clip;
            if (clips.TryGetValue(id, out clip) && clip != null)
            {
                // PlayOneShot lets several clips overlap on the same source, and volume scales
                // only this clip.
                source.PlayOneShot(clip, volume);
            }
        }

        void GenerateAll()
        {
            // A non-empty table means generation already ran, so later calls rebuild nothing.
            if (clips.Count > 0) return;
            clips[CSSfxId.BenchRotate] = Tone("sfx_bench_rotate", 180f, .12f, .18f, true);
            clips[CSSfxId.BenchAlignSuccess] = Bell("sfx_bench_align_success", 650f, .22f);
            clips[CSSfxId.FaithBlockedPuff] = Puff("sfx_faith_blocked_puff", .22f);
            clips[CSSfxId.OathReady] = Bell("sfx_oath_ready", 420f, .28f);
            clips[CSSfxId.OathFulfilled] = Bell("sfx_oath_fulfilled", 760f, .36f);
            clips[CSSfxId.RitualStart] = Sweep("sfx_ritual_start", 180f, 520f, .45f);
            clips[CSSfxId.FaithWaveStep] = Bell("sfx_faith_wave_step", 580f, .18f);
            clips[CSSfxId.BridgeActive] = Tone("sfx_bridge_active", 110f, .45f, .22f, false);
            clips[CSSfxId.BridgeFading] = Sweep("sfx_bridge_fading", 180f, 70f, .45f);
            clips[CSSfxId.DoorOpen] = DoorScrape("sfx_door_open", .55f);
            clips[CSSfxId.RitualSuccessMmm] = Mmm("sfx_ritual_success_mmm", .75f);
            clips[CSSfxId.RitualErrorSoft] = Tone("sfx_ritual_error_soft", 95f, .25f, .25f, false);
        }

        AudioClip Tone(string name, float frequency, float seconds, float volume, bool decay)
        {
            // The sample count rounds up: 0.25 seconds gives 22050 × 0.25 = 5512.5, so 5513
            // samples.
            int length = Mathf.CeilToInt(SampleRate * seconds);
            float[] data = new float[length];
            for (int i = 0; i < length; i++)
            {
                float t = i / (float)SampleRate;
                // With decay, the amplitude falls as e^(-6t/seconds) and ends near 0.0025 of full.
                // Without it, a half-sine hump rises from 0 to full at mid-clip and back to 0, so
                // the clip starts and ends silent.
                float env = decay ? Mathf.Exp(-6f * t / seconds) : Mathf.Sin(Mathf.PI * Mathf.Clamp01(t / seconds));
                data[i] = Mathf.Sin(Mathf.PI * 2f * frequency * t) * volume * env;
            }
            // The clip has one channel and is not streamed, and SetData copies the whole array in
            // from sample 0.
            AudioClip clip = AudioClip.Create(name, length, 1, SampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        AudioClip Bell(string name, float frequency, float seconds)
        {
            int length = Mathf.CeilToInt(SampleRate * seconds);
            float[] data = new float[length];
            for (int i = 0; i < length; i++)
            {
                float t = i / (float)SampleRate;
                float env = Mathf.Exp(-5.5f * t / seconds);
                float value = Mathf.Sin(Mathf.PI * 2f * frequency * t) * .22f;
                // Two quieter overtones sit at 2.01 and 3.02 times the base frequency. Before the
                // decay, the peak sum is at most 0.22 + 0.07 + 0.035 = 0.325.
                value += Mathf.Sin(Mathf.PI * 2f * frequency * 2.01f * t) * .07f;
                value += Mathf.Sin(Mathf.PI * 2f * frequency * 3.02f * t) * .035f;
                data[i] = value * env;
            }
            AudioClip clip = AudioClip.Create(name, length, 1, SampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        AudioClip Sweep(string name, float from, float to, float seconds)
        {
            int length = Mathf.CeilToInt(SampleRate * seconds);
            float[] data = new float[length];
            float phase = 0f;
            for (int i = 0; i < length; i++)
            {
                float p = Mathf.Clamp01(i / (float)SampleRate / seconds);
                float frequency = Mathf.Lerp(from, to, p);
                // Phase is summed per sample instead of computed as sin(2π·f·t), because only the
                // running sum keeps the wave continuous while the frequency changes. At 180 Hz
                // each step adds about 0.0513 radians.
                phase += Mathf.PI * 2f * frequency / SampleRate;
                // p runs from 0 to 1 over the clip, so this half-sine envelope starts and ends at
                // zero.
                float env = Mathf.Sin(Mathf.PI * p);
                data[i] = Mathf.Sin(phase) * .22f * env;
            }
            AudioClip clip = AudioClip.Create(name, length, 1, SampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        AudioClip Puff(string name, float seconds)
        {
            int length = Mathf.CeilToInt(SampleRate * seconds);
            float[] data = new float[length];
            // The fixed seed gives the same noise every time the clip is built.
            System.Random rnd = new System.Random(17);
            for (int i = 0; i < length; i++)
            {
                float t = i / (float)SampleRate;
                float p = Mathf.Clamp01(t / seconds);
                float noise = (float)(rnd.NextDouble() * 2.0 - 1.0);
                float env = Mathf.Exp(-5f * p);
                float low = Mathf.Sin(Mathf.PI * 2f * 72f * t);
                // Noise in [-1, 1) at 0.10 is mixed with a 72 Hz sine at 0.22, and both fade as
                // e^(-5p).
                data[i] = (noise * .10f + low * .22f) * env;
            }
            AudioClip clip = AudioClip.Create(name, length, 1, SampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        AudioClip DoorScrape(string name, float seconds)
        {
            int length = Mathf.CeilToInt(SampleRate * seconds);
            float[] data = new float[length];
            System.Random rnd = new System.Random(42);
            for (int i = 0; i < length; i++)
            {
                float t = i / (float)SampleRate;
                float p = Mathf.Clamp01(t / seconds);
                // Noise swells and fades along a half-sine, while the 330 Hz tone starts at 0.12
                // and decays as e^(-3p); the two are summed.
                float noise = (float)(rnd.NextDouble() * 2.0 - 1.0) * .08f * Mathf.Sin(Mathf.PI * p);
                float chime = Mathf.Sin(Mathf.PI * 2f * 330f * t) * .12f * Mathf.Exp(-3f * p);
                data[i] = noise + chime;
            }
            AudioClip clip = AudioClip.Create(name, length, 1, SampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        AudioClip Mmm(string name, float seconds)
        {
            int length = Mathf.CeilToInt(SampleRate * seconds);
            float[] data = new float[length];
            for (int i = 0; i < length; i++)
            {
                float t = i / (float)SampleRate;
                float p = Mathf.Clamp01(t / seconds);
                float env = Mathf.Sin(Mathf.PI * p);
                // 130, 195 and 260 Hz are 2, 3 and 4 times 65 Hz, so the three sines form one
                // harmonic tone under a half-sine envelope.
                float value = Mathf.Sin(Mathf.PI * 2f * 130f * t) * .11f;
                value += Mathf.Sin(Mathf.PI * 2f * 195f * t) * .06f;
                value += Mathf.Sin(Mathf.PI * 2f * 260f * t) * .04f;
                data[i] = value * env;
            }
            AudioClip clip = AudioClip.Create(name, length, 1, SampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }
    }
}
