/*
 * Tests GAudio's music and effects by playing a half-second WAV that the constructor writes into
 * the scene's own resource folder, then advancing the engine loop by set times. The tests check
 * listener callbacks, fade volumes and how many sources are playing. They read these from the
 * audio sources under the "_GAudioManager" object, taking the first as music and the rest as
 * effects.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GAudioTests : FrameworkScene
	{
		public GAudioTests()
		{
			// A half-second 8 kHz 8-bit mono WAV.
			byte[] wav = new byte[44 + 4000];
			void Put(int at, string s) { for (int i = 0; i < s.Length; i++) wav[at + i] = (byte)s[i]; }
			void Int(int at, int v) { BitConverter.GetBytes(v).CopyTo(wav, at); }
			// The header fields follow the standard WAV layout. The int at 20 packs format 1 (PCM)
			// with 1 channel, and the int at 32 packs a block size of 1 byte with 8 bits per
			// sample. At 8000 samples per second, 4000 data bytes last 0.5 s.
			Put(0, "RIFF"); Int(4, wav.Length - 8); Put(8, "WAVEfmt "); Int(16, 16); Int(20, 1 | 1 << 16);
			Int(24, 8000); Int(28, 8000); Int(32, 1 | 8 << 16); Put(36, "data"); Int(40, 4000);
			WriteResource("Sounds/beep.wav", wav);
		}

		/// <summary>
		/// Relies on the music source being the first AudioSource found among the manager's
		/// children.
		/// </summary>
		static AudioSource Music { get { return GameObject.Find("_GAudioManager").GetComponentsInChildren<AudioSource>()[0]; } }
		/// <summary>
		/// Skip(1) leaves out the music source, so only effect sources are counted.
		/// </summary>
		static int EffectsPlaying { get { return GameObject.Find("_GAudioManager").GetComponentsInChildren<AudioSource>().Skip(1).Count(s => s.isPlaying); } }

		[Fact]
		public void MusicPlayedTwiceCallsItsListenerOnceAfterTheSecondPass()
		{
			Recorder listener = Make<Recorder>("Listener");
			// Two passes of the 0.5 s clip end at 1.0 s. The run of 0.9 s stays short of that, and
			// the further 0.3 s (1.2 s in all) passes it.
			GAudio.playBGM("Sounds/beep", 2, listener.gameObject, "OnDone");
			Assert.True(GAudio.isBGMPlaying("Sounds/beep"));
			EngineLoop.Run(0.9f);
			Assert.Empty(listener.calls);
			Assert.True(GAudio.isBGMPlaying());
			EngineLoop.Run(0.3f);
			Assert.Equal(new[] { "OnDone" }, listener.calls);
			Assert.False(GAudio.isBGMPlaying());
			// A further second shows that the callback does not repeat once the music has stopped.
			EngineLoop.Run(1f);
			Assert.Single(listener.calls);
		}

		[Fact]
		public void FadeStopLowersTheLoopingMusicToSilenceThenStopsIt()
		{
			GAudio.setBGMVolume(0.8f);
			GAudio.playBGM("Sounds/beep");
			GAudio.stopBGM(1f);
			EngineLoop.Run(0.5f);
			// From 0.8 over 1 s, half the fade gives 0.4, so the test expects a linear ramp to
			// zero.
			Assert.Equal(0.4f, Music.volume, 2);
			Assert.True(GAudio.isBGMPlaying("Sounds/beep"));
			// 1.05 s in all passes the 1 s fade.
			EngineLoop.Run(0.55f);
			Assert.False(GAudio.isBGMPlaying());
			Assert.Null(Music.clip);
		}

		[Fact]
		public void MusicStartedDuringAFadeKeepsPlayingAtFullVolume()
		{
			GAudio.playBGM("Sounds/beep");
			GAudio.stopBGM(1f);
			EngineLoop.Run(0.5f);
			// Starting music again mid-fade must cancel the fade: a second later the music is
			// still on at volume 1.
			GAudio.playBGM("Sounds/beep");
			EngineLoop.Run(1f);
			Assert.True(GAudio.isBGMPlaying("Sounds/beep"));
			Assert.Equal(1f, Music.volume);
		}

		[Fact]
		public void MusicStoppedAtOnceNeverCallsItsListener()
		{
			Recorder listener = Make<Recorder>("Listener");
			GAudio.playBGM("Sounds/beep", 2, listener.gameObject, "OnDone");
			EngineLoop.Run(0.2f);
			GAudio.stopBGM();
			EngineLoop.Run(2f);
			Assert.Empty(listener.calls);
		}

		[Fact]
		public void EffectsPlayOnceLoopUntilStoppedAndRespectTheirCooldown()
		{
			GAudio.playSFX("Sounds/beep");
			GAudio.playSFX("Sounds/beep", true);
			// With one one-shot and one looping source, two are playing. After 1 s the 0.5 s
			// one-shot has ended and only the loop remains.
			GAudio.playSFX("Sounds/beep", true);      // a looping key plays once
			Assert.Equal(2, EffectsPlaying);
			EngineLoop.Run(1f);
			Assert.Equal(1, EffectsPlaying);
			GAudio.stopAllLoopSFX();
			Assert.Equal(0, EffectsPlaying);

			GAudio.playSFX("Sounds/beep", 0.3f);
			EngineLoop.Run(0.2f);
			// 0.2 s after the first play, this is inside the 0.3 s cooldown and is refused.
			GAudio.playSFX("Sounds/beep", 0.3f);      // within the cooldown
			Assert.Equal(1, EffectsPlaying);
			EngineLoop.Run(0.2f);
			// At 0.4 s the cooldown has passed, and the first 0.5 s effect is still playing,
			// giving two.
			GAudio.playSFX("Sounds/beep", 0.3f);
			Assert.Equal(2, EffectsPlaying);
			Assert.Empty(errors);
		}
	}
}
