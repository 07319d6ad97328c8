/*
 * Tests for sound settings, level music and UI button sounds, run on a test engine that steps
 * frames, simulates the mouse and records PlayerPrefs, play counts and exceptions. Each test
 * builds objects, wires their fields by name, then steps or runs the engine and checks volumes,
 * saved values and play counts.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests : Issue2Test
{
    [Fact] // Job 10: settings start at 1 when none are saved; a changed sound setting is applied, saved and sampled on release; music applies at once; a next start loads them.
    public void SoundSettingsLoadSaveAndApply()
    {
        // Starting both settings at 0.3 makes the later check prove they are reset to 1 when
        // nothing is saved, not left unchanged.
        GlobalSounds.musicSetting = GlobalSounds.soundSetting = 0.3f;
        AudioSource music = Source("Music");
        music.volume = 0.8f;
        Vars(music);
        GlobalSounds sounds = Make<GlobalSounds>("Sounds");
        AudioSource test = Source("TestSound", sounds.gameObject);
        Set(sounds, "testSoundSource", test);
        AudioSource effect = Source("Effect");
        effect.volume = 0.8f;
        Set(effect.gameObject.AddComponent<VolumeAdjuster>(), "source", effect);
        Engine.Step();
        Assert.Equal(new[] { 1f, 1f }, new[] { GlobalSounds.musicSetting, GlobalSounds.soundSetting });
        // The effect volume is its base 0.8 times the sound setting 1.
        Assert.Equal(0.8f, effect.volume, 4);

        sounds.setMusicSetting(0.5f);
        // The music volume is its base 0.8 times 0.5, applied at once without waiting for a mouse
        // release.
        Assert.Equal(0.4f, music.volume, 4);
        sounds.setSoundSetting(0.25f);
        // Holding the mouse down counts as still dragging, so nothing is saved and the test sound
        // does not play until the release step.
        Input.SetMouse(Vector3.zero, true);
        Engine.Step();
        Assert.False(PlayerPrefs.HasKey("soundSetting") || PlayerPrefs.HasKey("musicSetting"), "nothing saved while held");
        Assert.Equal(0, test.playCount);
        Input.SetMouse(Vector3.zero, false);
        Engine.Step();
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("soundSetting"));
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("musicSetting"));
        Assert.Equal(1, test.playCount);
        // The base 0.8 times the saved 0.25 gives 0.2.
        Assert.Equal(0.2f, effect.volume, 4);

        // Setting both values to 1 before the next GlobalSounds starts shows that it reloads 0.5
        // and 0.25 from PlayerPrefs.
        GlobalSounds.musicSetting = GlobalSounds.soundSetting = 1;
        Make<GlobalSounds>("SoundsOfTheNextStart");
        Engine.Step();
        Assert.Equal(new[] { 0.5f, 0.25f }, new[] { GlobalSounds.musicSetting, GlobalSounds.soundSetting });
        Assert.Equal(0.2f, effect.volume, 4);
        Assert.Empty(Engine.exceptions);
    }

    [Fact] // Job 10: startGameMusik plays levelSounds[scene index % count] once, with the wind, fading in to the volume set from the loaded setting (0.8 × 0.5) at 1 per fadeTime; fadeOut fades to 0.
    public void GameMusicPicksSongBySceneAndFadesIn()
    {
        PlayerPrefs.SetFloat("musicSetting", 0.5f);
        AudioClip[] songs = { new AudioClip(), new AudioClip(), new AudioClip() };
        AudioSource music = null, wind = null;
        GlobalSounds sounds = null;
        FadeInMusic fade = null;
        // The scene is registered under index 7, so with three songs 7 % 3 = 1 picks songs[1].
        Engine.RegisterScene(7, "Level7", () =>
        {
            music = Source("Music");
            music.volume = 0.8f;
            fade = music.gameObject.AddComponent<FadeInMusic>();
            Set(fade, "musicSource", music);
            sounds = Make<GlobalSounds>("Sounds");
            Vars(music);
            wind = Source("Wind", sounds.gameObject);
            Fields(sounds, "backgroundMusicSource", music, "backgroundFadeIn", fade, "windSound", wind, "levelSounds", songs);
        });
        Engine.LoadScene(7);
        Engine.Step();
        sounds.startGameMusik();
        Assert.Same(songs[1], music.clip);
        Assert.True(music.isPlaying && wind.isPlaying);
        Assert.Equal(0f, music.volume);
        Engine.Run(0.5f);
        // The fade rises 0.5 per second here, so after 1.5 seconds it would pass 0.75 but stops at
        // the target 0.4.
        Assert.Equal(0.25f, music.volume, 3);
        Engine.Run(1);
        Assert.Equal(0.4f, music.volume, 3);
        // A second call while the music is playing does not start it again, so playCount stays 1.
        sounds.startGameMusik();
        Assert.Equal(1, music.playCount);
        fade.fadeOut();
        Engine.Run(0.5f);
        // The fade-out falls from 0.4 by 0.25 in half a second to 0.15, then stops at 0 instead of
        // going below it.
        Assert.Equal(0.15f, music.volume, 3);
        Engine.Run(0.5f);
        Assert.Equal(0f, music.volume, 3);
    }

    [Fact] // Job 10: each UI sound button plays its own GlobalSounds source.
    public void UISoundButtonsPlayTheirSources()
    {
        GlobalSounds sounds = Make<GlobalSounds>("Sounds");
        string[] fields = { "normalButtonSound", "upgradeSound", "rewardSound" };
        AudioSource[] sources = fields.Select(f => Source(f, sounds.gameObject)).ToArray();
        for (int i = 0; i < 3; i++) Set(sounds, fields[i], sources[i]);
        PlayUISound ui = Make<PlayUISound>("Button");
        Engine.Step();
        Action[] buttons = { ui.playNormalButtonSound, ui.playUpgradeButtonSound, ui.playRewardButtonSound };
        for (int i = 0; i < 3; i++)
        {
            buttons[i]();
            // After button i, sources 0 to i have each played once and the later sources not at
            // all.
            Assert.Equal(Enumerable.Range(0, 3).Select(j => j <= i ? 1 : 0), sources.Select(s => s.playCount));
        }
    }
}
