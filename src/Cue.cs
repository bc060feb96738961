/*
 * Wraps a native cue so callers can query its state, drive playback and read or write its
 * variables. Every status property reads the native state word afresh and tests one bit, and every
 * action casts the held native object to the native Cue and forwards to it. Two flags record
 * whether Play or Apply3D has run, so 3D positioning after playback is accepted only if it was
 * also applied before playback.
 */
using System;
using Solletix.Audio.Native;

namespace Solletix.Audio
{
	public class Cue : AudioObject
	{
		private string name;
		private bool played;
		private bool applied3D;

		internal Cue(AudioEngine engine, Solletix.Audio.Native.AudioObject nativeObject, string name) :
			base(engine, nativeObject)
		{
			this.name = name;
		}

		#region Properties

		public bool IsCreated
		{
			// State bits: 0 created, 1 preparing, 2 prepared, 3 playing, 4 stopping, 5 stopped, 6
			// paused; a state of 0x48 sets bits 3 and 6, so the cue is playing and paused.
			get { return (((Solletix.Audio.Native.Cue)nativeObject).GetStatus() & (0x1)) != 0; }
		}

		public bool IsPrepared
		{
			get { return ((((Solletix.Audio.Native.Cue)nativeObject).GetStatus() >> 2) & (0x1)) != 0; }
		}

		public bool IsPreparing
		{
			get { return ((((Solletix.Audio.Native.Cue)nativeObject).GetStatus() >> 1) & (0x1)) != 0; }
		}

		public bool IsPlaying
		{
			get { return ((((Solletix.Audio.Native.Cue)nativeObject).GetStatus() >> 3) & (0x1)) != 0; }
		}

		public bool IsPaused
		{
			get { return ((((Solletix.Audio.Native.Cue)nativeObject).GetStatus() >> 6) & (0x1)) != 0; }
		}

		public bool IsStopped
		{
			get { return ((((Solletix.Audio.Native.Cue)nativeObject).GetStatus() >> 5) & (0x1)) != 0; }
		}

		public bool IsStopping
		{
			get { return ((((Solletix.Audio.Native.Cue)nativeObject).GetStatus() >> 4) & (0x1)) != 0; }
		}

		public string Name
		{
			get { return name; }
		}

		#endregion

		#region Methods

		public unsafe void Apply3D(AudioListener listener, AudioEmitter emitter)
		{
			if (listener == null)
				throw new ArgumentNullException("listener", StringResources.NullNotAllowed);
			if (emitter == null)
				throw new ArgumentNullException("emitter", StringResources.NullNotAllowed);
			// Apply3D then Play then Apply3D passes, but Play then Apply3D throws, because
			// applied3D is still false once played is set.
			if (!applied3D && played)
				throw new InvalidOperationException(StringResources.Apply3DBeforePlaying);

			engine.engine.Apply3D(
				(IXACT3Cue*)nativeObject.pObject,
				listener.listenerData,
				emitter.emitterData
			);
			// Set only after the native call returns, so a failed apply leaves the rule unchanged.
			applied3D = true;
		}

		public float GetVariable(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name", StringResources.NullNotAllowed);
			return ((Solletix.Audio.Native.Cue)nativeObject).GetVariable(name);
		}

		public void SetVariable(string name, float value)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException("name", StringResources.NullNotAllowed);
			((Solletix.Audio.Native.Cue)nativeObject).SetVariable(name, value);
		}

		public void Play()
		{
			((Solletix.Audio.Native.Cue)nativeObject).Play();
			// Set after the native Play succeeds; a throwing Play leaves the cue still open to a
			// first Apply3D.
			played = true;
		}

		public void Pause()
		{
			((Solletix.Audio.Native.Cue)nativeObject).Pause(1);
		}

		public void Resume()
		{
			((Solletix.Audio.Native.Cue)nativeObject).Pause(0);
		}

		public void Stop(AudioStopOptions options)
		{
			((Solletix.Audio.Native.Cue)nativeObject).Stop((uint)options);
		}

		#endregion
	}
}
