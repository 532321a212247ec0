/*
 * Opens the lobby intro and runs frames at 60 per second. The clip must still be playing 10 frames
 * before its length ends, and the player must be gone 10 frames after that, with no "[Intro]" log
 * line.
 */
using System.Linq;
using LORNEREX.Runtime.UI.Windows.MainMenu;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests.Menu
{
    public class IntroTests : MenuTest
    {
        [Fact]
        public void The_lobby_intro_button_plays_the_languages_clip_for_its_length_and_then_closes()
        {
            Boot();
            CloseWelcome();

            Click(Lobby, "IntroButton");
            VideoPlayer video = Object.FindObjectOfType<IntroPlayer>().GetComponent<VideoPlayer>();
            Assert.Equal("intro_ru", video.clip.name);
            Frames((int)(video.clip.length * 60) - 10);
            Assert.True(video.isPlaying);
            Frames(20);

            Assert.Null(Object.FindObjectOfType<IntroPlayer>());
            Assert.DoesNotContain(Log.ToArray(), line => line.Contains("[Intro]"));
        }
    }
}
