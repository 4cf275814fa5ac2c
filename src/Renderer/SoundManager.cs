using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Renderer;

/// <summary>
/// Loads sound effects from "&lt;contentRoot&gt;/&lt;name&gt;.wav" once and plays queued sounds after
/// their delay. Declared outside any namespace so every caller sees it unqualified.
/// </summary>
public static class SoundManager
{
    class QueuedSound
    {
        public SoundEffect Effect;
        public float Volume;
        public float Pitch;
        public int DelayMs;
    }

    static string m_contentRoot;
    static Dictionary<string, SoundEffect> m_effects = new Dictionary<string, SoundEffect>();
    static List<QueuedSound> m_queue = new List<QueuedSound>();

    /// <summary>Sets the folder the sound names are relative to.</summary>
    public static void Initialize(string contentRoot)
    {
        m_contentRoot = contentRoot;
    }

    /// <summary>The sound named (without extension), loaded on first use.</summary>
    public static SoundEffect GetSoundEffect(string name)
    {
        if (!m_effects.ContainsKey(name))
        {
            using (Stream stream = File.OpenRead(Path.Combine(m_contentRoot, name + ".wav")))
            {
                m_effects[name] = SoundEffect.FromStream(stream);
            }
        }
        return m_effects[name];
    }

    /// <summary>Plays the sound on the next Update.</summary>
    public static void AddSoundToPlay(SoundEffect sfx, float volume)
    {
        AddSoundToPlay(sfx, volume, 0, 0);
    }

    /// <summary>
    /// Plays the sound once delayMs have passed. Volume is clamped to 0..1 and pitch to -1..1.
    /// </summary>
    public static void AddSoundToPlay(SoundEffect sfx, float volume, float pitch, int delayMs)
    {
        QueuedSound sound = new QueuedSound();
        sound.Effect = sfx;
        sound.Volume = MathHelper.Clamp(volume, 0, 1);
        sound.Pitch = MathHelper.Clamp(pitch, -1, 1);
        sound.DelayMs = delayMs;
        m_queue.Add(sound);
    }

    /// <summary>Counts down the queued sounds and plays those whose delay has passed.</summary>
    public static void Update(TimeTracker gameTime)
    {
        for (int i = 0; i < m_queue.Count; i++)
        {
            QueuedSound sound = m_queue[i];
            sound.DelayMs -= gameTime.ElapsedMilli;
            if (sound.DelayMs <= 0)
            {
                sound.Effect.Play(sound.Volume, sound.Pitch, 0);
                m_queue.RemoveAt(i);
                i--;
            }
        }
    }
}
