/*
 * Checks sound in a running game through the LevelTest helpers. It follows which music plays as
 * the player moves between the main menu, a level and the behaviour editor. It also checks how
 * one-shot effects and voices are played, and how mixer volumes are limited and kept across a
 * restart. Sound, mixer and voice services come from the project container; game speed and ambient
 * come from the scene. Music is judged only by the AudioSources that are live at the moment of
 * checking, through Playing.
 */
using System.Linq;
using Game.Tests.Level;
using Host;
using LORNEREX.Runtime.Data.Mixer;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Services.BattleSpeed;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.Services.Base;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Music.Elements;
using LORNEREX.Runtime.Music.Mixers;
using LORNEREX.Runtime.Music.Providers;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.Windows.MainMenu;
using LORNEREX.Runtime.UI.HUD;
using LORNEREX.Runtime.BehaviourEditor;
using UnityEngine;
using Zenject;
using Xunit;

namespace Game.Tests.Sound
{
    public class SoundTests : LevelTest
    {
        /// <summary>
        /// The project-wide container, which persists across scene loads; the ResetWorld test still
        /// resolves the mixer again after its restart.
        /// </summary>
        private static DiContainer Project => ProjectContext.Instance.Container;

        /// <summary>Whether a source plays the sound's clip at the sound's own volume (a crossfade has ended).</summary>
        private static bool Playing(SoundsID id)
        {
            var sound = Project.Resolve<ISoundsProvider>().Get(id);
            // Every AudioSource is searched on each call, so Playing is meant for polling inside
            // RunUntil.
            return Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip == sound.AudioClip
                                                                    && Mathf.Approximately(a.volume, sound.Volume));
        }

        [Fact]
        public void The_theme_follows_menu_level_and_editor_and_the_level_plays_its_ambient()
        {
            BackendStandIn.EnsureStarted();
            GameHost.Start(AssetName.Scene.MainMenu);
            GameLobbyWindow lobby = null;
            // lobby is assigned inside the predicate, so the wait ends holding the window it
            // found.
            WaitUntil(() => (lobby = Object.FindObjectOfType<GameLobbyWindow>()) != null);
            Assert.True(RunUntil(() => Playing(SoundsID.MainMenu), 5));
            Assert.False(Playing(SoundsID.Level));

            // Selects the first bear, counting inactive children too, then starts the first level
            // through its button's click event.
            lobby.GetComponentsInChildren<ButtonBearSelect>(true).First().Toggle.isOn = true;
            lobby.GetComponentsInChildren<LevelButton>(true)[0].Button.onClick.Invoke();
            WaitForBattle();

            Assert.True(RunUntil(() => Playing(SoundsID.Level), 5));
            Assert.False(Playing(SoundsID.MainMenu));
            // The ambient sound depends on the level number, so the test asks the scene's provider
            // rather than naming one.
            SoundsID ambient = Scene.Resolve<IAmbientSceneProvider>().GetSceneAmbientSoundByLevel(Battle.LevelNumber);
            Assert.True(Playing(ambient));

            // A player past the tutorial opens the editor from the unit's panel straight away.
            FinishTutorial(Scene);
            CloseTutorials();
            var cell = new Vector2Int(7, 2);
            BuyUnit(cell);
            Tap(cell);
            Click(Hud.GetComponentInChildren<SelectionUnitPanel>(true), "_editorButton");
            Assert.True(RunUntil(() => Playing(SoundsID.Editor), 5));
            // In the editor, both the level theme and the ambient are expected to stop.
            Assert.False(Playing(SoundsID.Level) || Playing(ambient));

            Click(Windows.Get<WindowBehaviourEditor>(), "_backButton");
            Assert.True(RunUntil(() => Playing(SoundsID.Level) && Playing(ambient), 5));
            Assert.False(Playing(SoundsID.Editor));
        }

        [Fact]
        public void Effects_come_from_the_pool_with_the_pitch_of_the_game_speed_and_voices_replace_each_other()
        {
            StartLevel();
            var click = Project.Resolve<ISoundsProvider>().Get(SoundsID.UIButtonClick).AudioClip;
            // At double speed the effect's pitch is expected to be 2.
            Scene.Resolve<IGameSpeedService>().SetSpeed(SpeedType.Double);
            Project.Resolve<ISoundService>().PlayShotSound(SoundsID.UIButtonClick);

            // Single means exactly one source is playing the click. Its parent holds an
            // SfxContainer, which shows the source came from the pool.
            var source = Object.FindObjectsOfType<AudioSource>().Single(a => a.isPlaying && a.clip == click);
            Assert.Equal(2f, source.pitch);
            Assert.NotNull(source.GetComponentInParent<SfxContainer>());

            var voices = Project.Resolve<VoiceService>();
            // Two one-second mono clips made in memory: 44100 samples at 44100 Hz.
            AudioClip first = AudioClip.Create("first", 44100, 1, 44100, false), second = AudioClip.Create("second", 44100, 1, 44100, false);
            voices.Play(first);
            voices.Play(second);
            // Playing the second voice stops the first, so no source is still playing it.
            Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip == first);
            var voice = Object.FindObjectsOfType<AudioSource>().Single(a => a.isPlaying && a.clip == second);
            // Voices keep pitch 1 even though the game speed is still doubled.
            Assert.Equal(1f, voice.pitch);
        }

        [Fact]
        public void Mixer_volumes_are_kept_in_limits_saved_and_restored()
        {
            StartLevel();
            var mixer = Project.Resolve<IMixerService>();
            var settings = Resources.Load<MixerSettings>("Settings/Sounds/MixerSettings");
            mixer.SetMusicVolume(0f);
            mixer.SetSFXVolume(0.5f);
            // 3 lies outside the range. The checks below expect 0 to map to -80 on the music
            // parameter and 3 to give 0 on the voice parameter.
            mixer.SetVoiceVolume(3f);

            settings.AudioMixer.GetFloat(settings.MusicVolumeName, out var music);
            settings.AudioMixer.GetFloat(settings.VoiceVolumeName, out var voice);
            Assert.Equal(-80f, music, 3);
            Assert.Equal(0f, voice, 3);

            // The world is rebuilt and the mixer resolved again. The new service is expected to
            // read back the saved music and effects volumes, with master, never set, at 1.
            ResetWorld();
            StartLevel();
            mixer = Project.Resolve<IMixerService>();
            Assert.Equal(0f, mixer.MusicVolume);
            Assert.Equal(0.5f, mixer.SFXVolume);
            Assert.Equal(1f, mixer.MasterVolume);
        }
    }
}
