using System;

namespace Solletix.Audio
{
	/// <summary>
	/// Base of the managed wrappers of native XACT objects; registered with the AudioEngine by
	/// their native pointer.
	/// </summary>
	public abstract class AudioObject : IDisposable
	{
		internal AudioEngine engine;
		internal Solletix.Audio.Native.AudioObject nativeObject;

		internal AudioObject()
		{
		}

		internal unsafe AudioObject(AudioEngine engine, Solletix.Audio.Native.AudioObject nativeObject)
		{
			this.engine = engine;
			this.nativeObject = nativeObject;
			AudioEngine.AddAudioInstance(nativeObject.pObject, this);
		}

		/// <summary>
		/// Releases the native object; also called by a constructor that failed, before anything is set.
		/// </summary>
		public unsafe void Dispose()
		{
			if (nativeObject == null)
				return;
			AudioEngine.RemoveAudioInstance(nativeObject.pObject);
			nativeObject.Release();
			nativeObject = null;
		}
	}
}
