/*
 * Keeps named songs and sound effects loaded through a ContentManager and plays them through
 * MediaPlayer and SoundEffect, which hold their volume globally. The constructor makes the newest
 * instance the static Instance that other classes use. Assets must be imported before PlayMusic or
 * PlayEffect look them up by name.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace LD39
{
    public class AudioContentManager
    {
        public Dictionary<string, Song> Music;
        public Dictionary<string, SoundEffect> Effects;

        private readonly ContentManager _content;

        private Song _currentSong;

        public bool LoopMusic { get; set; }

        public static AudioContentManager Instance { get; private set; }

        public AudioContentManager(ContentManager contentManager, bool loopMusic = false)
        {
            Music = new Dictionary<string, Song>();
            Effects = new Dictionary<string, SoundEffect>();
            _content = contentManager;
            LoopMusic = loopMusic;
            Instance = this;
        }

        public void Update(float deltaTime)
        {
            if (LoopMusic)
            {
                if (_currentSong != null) { }
            }
        }

        public void ImportSong(string name, string songPath)
        {
            var song = _content.Load<Song>(songPath);

            if (song == null)
            {
                throw new ContentLoadException("Failed to load song file." + songPath);
            }

            // Dictionary.Add throws on a name that has already been imported.
            Music.Add(name, song);
        }

        public void ImportEffect(string name, string effectPath)
        {
            var effect = _content.Load<SoundEffect>(effectPath);

            if (effect == null)
            {
                throw new ContentLoadException("Failed to load sound effect file." + effectPath);
            }

            Effects.Add(name, effect);
        }

        public void PlayMusic(string song)
        {
            // Stopping first lets a new song replace the current one; the new song is set to
            // repeat whatever LoopMusic holds.
            if (MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Stop();
            }

            if (MediaPlayer.State != MediaState.Playing)
            {
                // An unknown name throws KeyNotFoundException, as it also does in PlayEffect.
                MediaPlayer.Play(Music[song]);
                MediaPlayer.IsRepeating = true;
            }
        }

        public void PlayEffect(string effectName)
        {
            Effects[effectName].Play();
        }

        public void Dispose()
        {
            foreach (var song in Music.Values)
            {
                song.Dispose();
            }

            // After clearing, later play calls by name throw because the lookups are empty.
            Music.Clear();

            foreach (var effect in Effects.Values)
            {
                effect.Dispose();
            }

            Effects.Clear();
        }

        public void SetVolume(float level)
        {
            MediaPlayer.Volume = level;

            SoundEffect.MasterVolume = level;
        }

        public void ToggleVolume()
        {
            // Mute state is judged from music volume alone; unmuting restores 0.2, the level Game1
            // sets at start, not any earlier custom level.
            if (MediaPlayer.Volume > 0)
            {
                SoundEffect.MasterVolume = 0;
                MediaPlayer.Volume = 0;
            }
            else
            {
                SoundEffect.MasterVolume = 0.2f;
                MediaPlayer.Volume = 0.2f;
            }
        }
    }
}
