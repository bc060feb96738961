/*
 * Tests the audio classes through their public surface against small text settings, sound bank and
 * wave bank files written per test. They cover category, cue, bank and variable states, the 3D
 * values Apply3D sets, disposal order, and the messages thrown for unknown names and bad data.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace Solletix.Audio.Tests
{
	/// <summary>
	/// Each test gets its own settings, sound bank and wave bank files, an engine and both banks.
	/// </summary>
	public class AudioTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test writes its files into a fresh
		/// temporary folder, and Dispose deletes it recursively.
		/// </summary>
		readonly string folder = Directory.CreateTempSubdirectory().FullName;
		readonly AudioEngine engine;
		readonly WaveBank waveBank;
		readonly SoundBank soundBank;

		public AudioTests()
		{
			// Lines skips the blank line. Music gets index 0 and Effects index 1. Speed is the one
			// variable that Apply3D never writes.
			engine = new AudioEngine(Write("Audio.xgs",
				"category Music\ncategory Effects\n\nvariable Distance\nvariable DopplerPitchScalar\nvariable OrientationAngle\nvariable Speed\n"));
			waveBank = new WaveBank(engine, Write("Waves.xwb", "wavebank Waves\n"));
			// Voice names the Streamed wave bank, which only one test creates, and Silent names
			// Missing, which is never loaded, so playing Silent fails.
			soundBank = new SoundBank(engine, Write("Sounds.xsb",
				"cue Engine Effects Waves\ncue Theme Music Waves\ncue Voice Effects Streamed\ncue Silent Music Missing\n"));
		}

		string Write(string name, string text)
		{
			string path = Path.Combine(folder, name);
			File.WriteAllText(path, text);
			return path;
		}

		public void Dispose()
		{
			engine.Dispose();
			Directory.Delete(folder, true);
		}

		[Fact]
		public void Engine_ReportsItsRenderers()
		{
			// Only one renderer is expected, and repeated lookups must agree through ==, Equals
			// and GetHashCode.
			Assert.Single(engine.RendererDetails);
			RendererDetail renderer = engine.RendererDetails[0];
			Assert.False(string.IsNullOrEmpty(renderer.FriendlyName));
			Assert.True(renderer == engine.RendererDetails[0]);
			Assert.True(renderer.Equals(engine.RendererDetails[0]));
			Assert.Equal(renderer.GetHashCode(), engine.RendererDetails[0].GetHashCode());
			Assert.False(renderer == null);
			Assert.True(renderer != null);
		}

		[Fact]
		public void Categories_CompareByNameAndActOnlyOnTheirOwnCues()
		{
			AudioCategory effects = engine.GetCategory("Effects");
			// Separate GetCategory calls give objects that compare equal by name.
			Assert.True(effects == engine.GetCategory("Effects"));
			Assert.True(effects.Equals(engine.GetCategory("Effects")));
			Assert.Equal(effects.GetHashCode(), engine.GetCategory("Effects").GetHashCode());
			Assert.True(effects != engine.GetCategory("Music"));
			Assert.False(effects == null);
			Assert.True(effects != null);

			Cue engineCue = soundBank.GetCue("Engine");
			Cue theme = soundBank.GetCue("Theme");
			engineCue.Play();
			theme.Play();
			effects.Pause();
			Assert.True(engineCue.IsPaused);
			Assert.False(theme.IsPaused);
			effects.Resume();
			Assert.False(engineCue.IsPaused);
			// An immediate stop on Effects stops the Engine cue but leaves Theme, which is in
			// Music, playing.
			effects.Stop(AudioStopOptions.Immediate);
			Assert.True(engineCue.IsStopped);
			Assert.True(theme.IsPlaying);
		}

		[Fact]
		public void WaveBanks_ArePreparedAndInUseWhileTheirCuePlays()
		{
			string header = "header of another file\n";
			// The offset skips the 23-character header; in UTF-8 this ASCII text has as many bytes
			// as characters, so only the wavebank line is read.
			WaveBank streamed = new WaveBank(engine, Write("Streamed.xwb", header + "wavebank Streamed\n"), header.Length, 64);
			Assert.True(waveBank.IsPrepared);
			Assert.True(streamed.IsPrepared);
			Assert.False(streamed.IsInUse);

			// Voice plays from Streamed, so only that bank reports being in use.
			soundBank.GetCue("Voice").Play();
			Assert.True(streamed.IsInUse);
			Assert.False(waveBank.IsInUse);
		}

		[Fact]
		public void SoundBank_GivesPreparedCuesAndIsInUseWhileOneIsPlayed()
		{
			Cue cue = soundBank.GetCue("Theme");
			Assert.True(cue.IsPrepared);
			Assert.Equal("Theme", cue.Name);
			Assert.False(soundBank.IsInUse);

			soundBank.PlayCue("Theme");
			Assert.True(soundBank.IsInUse);
			// Stopping Music destroys the fire-and-forget Theme cue, so the sound bank has no
			// active cue left.
			engine.GetCategory("Music").Stop(AudioStopOptions.Immediate);
			Assert.False(soundBank.IsInUse);

			soundBank.PlayCue("Engine", new AudioListener(), new AudioEmitter());
			Assert.True(soundBank.IsInUse);
		}

		[Fact]
		public void Cue_StatesFollowPlayPauseResumeAndStop()
		{
			Cue cue = soundBank.GetCue("Engine");
			cue.Play();
			Assert.True(cue.IsPlaying);
			cue.Pause();
			Assert.True(cue.IsPaused);
			cue.Resume();
			Assert.False(cue.IsPaused);
			// An as-authored stop has no release to finish, so the cue stays stopping rather than
			// stopped.
			cue.Stop(AudioStopOptions.AsAuthored);
			Assert.True(cue.IsStopping);
			Assert.False(cue.IsStopped);

			Cue other = soundBank.GetCue("Theme");
			other.Play();
			other.Stop(AudioStopOptions.Immediate);
			Assert.True(other.IsStopped);
			Assert.False(other.IsPlaying);
		}

		[Fact]
		public void Variables_AreKeptPerCue()
		{
			Cue cue = soundBank.GetCue("Engine");
			Cue other = soundBank.GetCue("Engine");
			// Each cue has its own value array, sized to the engine's four variables and starting
			// at zero, so the second cue still reads 0.
			cue.SetVariable("Speed", 2.5f);
			cue.SetVariable("Distance", 7);
			Assert.Equal(2.5f, cue.GetVariable("Speed"));
			Assert.Equal(7, cue.GetVariable("Distance"));
			Assert.Equal(0, other.GetVariable("Speed"));
		}

		[Fact]
		public void Apply3D_SetsDistanceDopplerAndAngle()
		{
			// The emitter is at (3,0,-4) and the listener at the origin, so the distance is 5. Its
			// velocity points along the direction to the listener at speed 5, giving 343.5/338.5,
			// about 1.015. Forward matches that direction, so the angle is 0.
			AudioEmitter emitter = new AudioEmitter();
			emitter.Position = new Vector3(3, 0, -4);
			emitter.Velocity = new Vector3(-3, 0, 4);
			emitter.Forward = new Vector3(-3, 0, 4);
			Cue cue = soundBank.GetCue("Engine");
			cue.Apply3D(new AudioListener(), emitter);
			Assert.Equal(5, cue.GetVariable("Distance"), 4);
			Assert.True(cue.GetVariable("DopplerPitchScalar") > 1);
			Assert.Equal(0, cue.GetVariable("OrientationAngle"), 1);

			// Once 3D has been applied before Play, applying it again while the cue plays is
			// allowed, and the new distance is 2.
			cue.Play();
			emitter.Position = new Vector3(0, 0, -2);
			cue.Apply3D(new AudioListener(), emitter);
			Assert.Equal(2, cue.GetVariable("Distance"), 4);
		}

		[Fact]
		public void Apply3D_AfterPlayingWithoutItThrows()
		{
			Cue cue = soundBank.GetCue("Engine");
			// Playing a cue without 3D first makes any later Apply3D on it throw.
			cue.Play();
			InvalidOperationException e = Assert.Throws<InvalidOperationException>(
				() => cue.Apply3D(new AudioListener(), new AudioEmitter()));
			Assert.Equal("Cue must be playing before it can have 3D applied.", e.Message);
		}

		[Fact]
		public void Dispose_SoundBankBeforeItsCueThenEngine()
		{
			Cue cue = soundBank.GetCue("Engine");
			cue.Play();
			// The sound bank goes before its playing cue, then the wave bank and the engine, and
			// nothing may throw.
			soundBank.Dispose();
			cue.Dispose();
			waveBank.Dispose();
			engine.Dispose();
		}

		[Fact]
		public void UnknownNames_ThrowWithTheirMessage()
		{
			// An unknown category name does not throw here; the error comes when the category is
			// used. An empty name, by contrast, throws ArgumentNullException at once.
			AudioCategory voices = engine.GetCategory("Voices");
			Assert.Equal("Invalid category name.", Assert.Throws<InvalidOperationException>(() => voices.Pause()).Message);
			Assert.Equal("Invalid category name.", Assert.Throws<InvalidOperationException>(() => voices.SetVolume(-6)).Message);
			Assert.Equal("No existing cue.", Assert.Throws<InvalidOperationException>(() => soundBank.GetCue("Wind")).Message);
			Cue cue = soundBank.GetCue("Engine");
			Assert.Equal("Invalid variable index", Assert.Throws<InvalidOperationException>(() => cue.GetVariable("Pitch")).Message);
			Assert.StartsWith("Argument cannot be null", Assert.Throws<ArgumentNullException>(() => engine.GetCategory("")).Message);
		}

		[Fact]
		public void InvalidData_IsRejected()
		{
			string message = "Corrupted data was provided to a method that was expecting initialization data.";
			Assert.Equal(message, Assert.Throws<InvalidOperationException>(
				() => new AudioEngine(Write("Bad.xgs", "category Music\nvolume 3\n"))).Message);
			Assert.Equal(message, Assert.Throws<InvalidOperationException>(
				() => new SoundBank(engine, Write("Bad.xsb", "cue Wind Voices Waves\n"))).Message);
		}

		[Fact]
		public void Play_WithoutItsWaveBankThrows()
		{
			Cue cue = soundBank.GetCue("Silent");
			// Silent's wave bank was never created, so Play throws and the cue stays unplayed.
			Assert.Equal("No wave bank associated with cue.", Assert.Throws<InvalidOperationException>(() => cue.Play()).Message);
			Assert.False(cue.IsPlaying);
		}

		[Fact]
		public void DopplerScale_RejectsNegative()
		{
			ArgumentOutOfRangeException e = Assert.Throws<ArgumentOutOfRangeException>(() => new AudioEmitter().DopplerScale = -1);
			Assert.StartsWith("Doppler scale must be non-negative.", e.Message);
		}
	}
}
