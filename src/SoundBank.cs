/*
 * Loads a native sound bank from a file through the engine's native pointer and registers it with
 * the engine under that pointer, so the engine can find this wrapper from the native destroy
 * callback. If a check or creation fails, the partly built object is disposed and the exception
 * rethrown. Cues are obtained as wrappers bound to the engine, or played directly by name through
 * the native bank without creating a wrapper.
 */
using System;
using Solletix.Audio.Native;

namespace Solletix.Audio
{
	public class SoundBank : AudioObject
	{
		#region Life Cycle

		public unsafe SoundBank(AudioEngine engine, string filename)
		{
			try
			{
				// parameter checks
				if (engine == null)
					throw new ArgumentNullException("engine", StringResources.NullNotAllowed);
				if (string.IsNullOrEmpty(filename))
					throw new ArgumentNullException("filename", StringResources.NullNotAllowed);

				// create the native object
				Solletix.Audio.Native.SoundBank nsb =
					new Solletix.Audio.Native.SoundBank(engine.pEngine, filename);

				nativeObject = nsb;

				// keep track of this object... we'll need it for destroy callback
				AudioEngine.AddAudioInstance(nsb.pObject, this);

				// The engine is assigned last, so if an earlier step throws, Dispose runs with it
				// still unset.
				this.engine = engine;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		#endregion

		#region Properties

		public bool IsInUse
		{
			// Bit 7 of the native state word marks the bank as in use.
			get { return ((((Solletix.Audio.Native.SoundBank)nativeObject).GetStatus() >> 7) & (0x1)) != 0; }
		}

		#endregion

		public Cue GetCue(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name", StringResources.NullNotAllowed);

			Solletix.Audio.Native.Cue nc = ((Solletix.Audio.Native.SoundBank)nativeObject).GetCue(name);
			return new Cue(engine, nc, name);
		}

		public void PlayCue(string name, AudioListener listener, AudioEmitter emitter)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name", StringResources.NullNotAllowed);

			Solletix.Audio.Native.Cue nc = ((Solletix.Audio.Native.SoundBank)nativeObject).GetCue(name);
			Cue c = new Cue(engine, nc, name);
			// 3D must be applied before Play; called in the other order, Cue.Apply3D throws.
			c.Apply3D(listener, emitter);
			c.Play();
		}

		public void PlayCue(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name", StringResources.NullNotAllowed);
			((Solletix.Audio.Native.SoundBank)nativeObject).PlayCue(name);
		}
	}
}
