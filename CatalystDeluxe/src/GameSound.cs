/*
 * Loads one WAV per SoundEffect value at construction, named after the effect's lowercase name,
 * and plays them on any free mixer channel; Dispose frees the loaded chunks.
 */
using System;
using System.Collections.Generic;
using Tao.Sdl;

#region Sound Player
// plays the sound effects from Layout.AudioPath through SDL_mixer (opened by the session)
public sealed class SoundPlayer : IDisposable
{
    #region Fields
    private Dictionary<SoundEffect, IntPtr> chunks = new Dictionary<SoundEffect, IntPtr>();
    #endregion

    #region Constructors
    public SoundPlayer()
    {
        foreach (SoundEffect effect in Enum.GetValues(typeof(SoundEffect)))
        {
            // A file that fails to load leaves IntPtr.Zero, which PlaySound and Dispose skip.
            chunks[effect] = SdlMixer.Mix_LoadWAV(Layout.AudioPath + string.Format(StringResourceLoader.LoadString(1966445005), effect.ToString().ToLower()));
        }
    }
    #endregion

    #region Methods
    public void PlaySound(SoundEffect effect)
    {
        if (chunks[effect] != IntPtr.Zero)
        {
            // Channel -1 lets SDL_mixer pick the first free channel, and 0 loops means the sound
            // plays once.
            SdlMixer.Mix_PlayChannel(-1, chunks[effect], 0);
        }
    }

    public void Dispose()
    {
        foreach (IntPtr chunk in chunks.Values)
        {
            if (chunk != IntPtr.Zero)
            {
                SdlMixer.Mix_FreeChunk(chunk);
            }
        }

        chunks.Clear();
    }
    #endregion
}
#endregion
