using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solletix.Audio
{
	/// <summary>
	/// The XACT engine, created from a global settings file; the way in to categories, banks and
	/// cues.
	/// </summary>
	public class AudioEngine : IDisposable
	{
		/// <summary>
		/// Managed objects by their native pointer, for the destroy callback.
		/// </summary>
		static Dictionary<IntPtr, AudioObject> instances = new Dictionary<IntPtr, AudioObject>();

		internal Solletix.Audio.Native.Engine engine;
		internal unsafe IXACT3Engine* pEngine;

		public unsafe AudioEngine(string settingsFile)
		{
			if (string.IsNullOrEmpty(settingsFile))
				throw new ArgumentNullException("settingsFile", StringResources.NullNotAllowed);

			engine = new Solletix.Audio.Native.Engine(settingsFile);
			pEngine = engine.pEngine;
			Solletix.Audio.Native.Engine.CueDestroyed += OnCueDestroyed;
		}

		/// <summary>
		/// Output renderers of the engine
		/// </summary>
		public ReadOnlyCollection<RendererDetail> RendererDetails
		{
			get
			{
				List<RendererDetail> details = new List<RendererDetail>();
				foreach (KeyValuePair<string, Guid> renderer in engine.GetRendererDetails())
					details.Add(new RendererDetail(renderer.Key, renderer.Value));
				return details.AsReadOnly();
			}
		}

		/// <summary>
		/// Get a category defined in the global settings file
		/// </summary>
		public AudioCategory GetCategory(string name)
		{
			return new AudioCategory(this, name);
		}

		internal static unsafe void AddAudioInstance(void* pObject, AudioObject instance)
		{
			lock (Solletix.Audio.Native.Engine.syncRoot)
				instances[(IntPtr)pObject] = instance;
		}

		internal static unsafe void RemoveAudioInstance(void* pObject)
		{
			lock (Solletix.Audio.Native.Engine.syncRoot)
				instances.Remove((IntPtr)pObject);
		}

		/// <summary>
		/// A registered cue whose native cue was destroyed has nothing left to destroy.
		/// </summary>
		unsafe void OnCueDestroyed(IntPtr ptrCue)
		{
			lock (Solletix.Audio.Native.Engine.syncRoot)
			{
				AudioObject instance;
				if (instances.Remove(ptrCue, out instance))
					instance.nativeObject.pObject = null;
			}
		}

		public void Dispose()
		{
			if (engine == null)
				return;
			List<AudioObject> owned;
			lock (Solletix.Audio.Native.Engine.syncRoot)
				owned = new List<AudioObject>(instances.Values).FindAll(instance => instance.engine == this);
			foreach (AudioObject instance in owned)
				instance.Dispose();
			Solletix.Audio.Native.Engine.CueDestroyed -= OnCueDestroyed;
			engine.Release();
			engine = null;
		}
	}
}
