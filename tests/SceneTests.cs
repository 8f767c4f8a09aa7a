/*
 * Checks scene flow and three hub components. The splash screen moves on to the title either by a
 * timer between 230 and 245 frames or at once on Space. The title waits for Fire1 and then loads
 * the hub with its player. The music singleton plays the hub theme on loop at half volume and
 * handles its volume, mute, pause, stop and clip-change calls. A sprite mask takes the sprite from
 * its SpriteRenderer, and a sign rotates over frames.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SceneTests : HubTest
    {
        [Fact]
        public void SplashMovesOnByTimerOrKeyAndTheTitleLoadsTheHub()
        {
            Host.LoadScene(Scenes.Splash);
            Host.Frames(230);
            Assert.Equal(Scenes.Splash, Host.ActiveScene);
            Host.Frames(15);
            Assert.Equal(Scenes.Title, Host.ActiveScene);

            Host.LoadScene(Scenes.Splash);
            Press("Space");
            // Space moves to the title within Press's two frames, and the title then waits through
            // 300 frames without input.
            Assert.Equal(Scenes.Title, Host.ActiveScene);
            Host.Frames(300);
            Assert.Equal(Scenes.Title, Host.ActiveScene);
            Press("Fire1");
            Assert.Equal(Scenes.Hub, Host.ActiveScene);
            Assert.NotNull(Find("Player"));
        }

        [Fact]
        public void MusicLoopsAtItsVolumeAndAnswersItsControls()
        {
            LoadHub();
            var music = SoundSingletonPlayer.Instance;
            var source = Get<AudioSource>("Music");
            Assert.Same(Get<SoundSingletonPlayer>("Music"), music);
            Assert.True(source.isPlaying);
            Assert.True(source.loop);
            Assert.Equal("HubTheme", source.clip.name);
            Assert.Equal(0.5f, source.volume);

            // A volume of 1.5 is held at 1. Muting forces the output to 0, a volume set while
            // muted stays silent, and unmuting applies the 0.3 set meanwhile.
            music.SetVolume(1.5f);
            Assert.Equal(1f, source.volume);
            music.ToggleMute();
            Assert.Equal(0f, source.volume);
            music.SetVolume(0.3f);
            Assert.Equal(0f, source.volume);
            music.ToggleMute();
            Assert.Equal(0.3f, source.volume);

            music.PauseBackgroundMusic();
            Assert.False(music.IsPlaying());
            music.ResumeBackgroundMusic();
            Assert.True(music.IsPlaying());
            music.StopBackgroundMusic();
            Assert.False(music.IsPlaying());
            var next = new AudioClip("Boss");
            // Changing the clip starts playback again even after StopBackgroundMusic.
            music.ChangeBackgroundMusic(next);
            Assert.Same(next, source.clip);
            Assert.True(music.IsPlaying());
        }

        [Fact]
        public void SpriteMaskTakesItsSpriteAndTheSignTurns()
        {
            LoadHub();
            Assert.Same(Get<SpriteRenderer>("MaskedSprite").sprite, Get<SpriteMask>("MaskedSprite").sprite);
            Assert.NotNull(Get<SpriteMask>("MaskedSprite").sprite);

            var sign = Find("RotatingSign").transform;
            // The quaternion's y component grows over 10 frames, which shows the sign turning
            // about the y axis.
            float before = sign.rotation.y;
            Host.Frames(10);
            Assert.True(sign.rotation.y > before);
        }
    }
}
