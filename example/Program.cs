/*
 * Loads the global settings, a wave bank and a sound bank from a Content folder. It then runs one
 * held cue through 3D, a category pause and resume, and a fire-and-forget cue, printing the state
 * each step produces.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Solletix.Audio;

// Plays two cues through the library, once each job; the Content folder may be given as the argument.
string content = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Content");

using (AudioEngine engine = new AudioEngine(Path.Combine(content, "Audio.xgs")))
{
	foreach (RendererDetail renderer in engine.RendererDetails)
		Console.WriteLine($"Renderer: {renderer.FriendlyName} {renderer.RendererId}");

	using WaveBank waveBank = new WaveBank(engine, Path.Combine(content, "Waves.xwb"));
	using SoundBank soundBank = new SoundBank(engine, Path.Combine(content, "Sounds.xsb"));
	Console.WriteLine($"Wave bank prepared: {waveBank.IsPrepared}");

	Cue cue = soundBank.GetCue("Engine");
	AudioListener listener = new AudioListener();
	AudioEmitter emitter = new AudioEmitter();
	emitter.Position = new Vector3(3, 0, -4);
	emitter.Velocity = new Vector3(-3, 0, 4);
	// The emitter is 5 units from the default listener at the origin and moves straight toward it,
	// so Distance reads 5 and DopplerPitchScalar is above 1. Apply3D must come before the cue's
	// first Play.
	cue.Apply3D(listener, emitter);
	cue.Play();
	Console.WriteLine($"{cue.Name}: Distance {cue.GetVariable("Distance")}, DopplerPitchScalar {cue.GetVariable("DopplerPitchScalar")}, playing {cue.IsPlaying}");

	AudioCategory effects = engine.GetCategory("Effects");
	effects.Pause();
	Console.WriteLine($"{effects.Name} paused: cue paused {cue.IsPaused}");
	effects.Resume();
	Console.WriteLine($"{effects.Name} resumed: cue paused {cue.IsPaused}, playing {cue.IsPlaying}");

	// PlayCue returns no Cue, so this one can only be stopped through its category, as the Music
	// stop below does.
	soundBank.PlayCue("Theme");
	Console.WriteLine($"Theme played: sound bank in use {soundBank.IsInUse}, wave bank in use {waveBank.IsInUse}");

	cue.Stop(AudioStopOptions.Immediate);
	engine.GetCategory("Music").Stop(AudioStopOptions.Immediate);
	Console.WriteLine($"Stopped: cue stopped {cue.IsStopped}, sound bank in use {soundBank.IsInUse}");
	cue.Dispose();
}
