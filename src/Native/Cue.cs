/*
 * Exposes a native cue interface through the stored object pointer: each call reinterprets the
 * pointer, invokes the interface, and turns a failing result code into an exception through
 * ThrowOnFailure. Variables are addressed by name, resolved to an index again on every get or set.
 */
using System;
using System.Runtime.InteropServices;
using Solletix.Native.Helpers;

namespace Solletix.Audio.Native
{
	unsafe class Cue : AudioObject
	{
		public unsafe Cue(IXACT3Engine* pEngine, void* pObject) : base(pEngine,pObject)
		{
		}

		IXACT3Cue* pCue
		{
			get { return (IXACT3Cue*)pObject; }
		}

		/// <summary>
		/// A cue the engine reported destroyed has no object left to destroy.
		/// </summary>
		public override void Release()
		{
			if (pObject != null)
				pCue->Destroy();
		}

		internal uint GetStatus()
		{
			uint state;
			ThrowOnFailure(pCue->GetState(&state));
			return state;
		}

		ushort GetVariableIndex(string name)
		{
			// The name is copied into native memory and freed right after the lookup, so only the
			// index outlives this call.
			sbyte* pName = StringConverter.ToNativeString(name);
			// The lookup returns an index rather than a result code, so it is not passed to
			// ThrowOnFailure.
			ushort index = pCue->GetVariableIndex(pName);
			Marshal.FreeHGlobal((IntPtr)pName);
			return index;
		}

		internal float GetVariable(string name)
		{
			float value;
			ThrowOnFailure(pCue->GetVariable(GetVariableIndex(name), &value));
			return value;
		}

		internal void SetVariable(string name, float value)
		{
			ThrowOnFailure(pCue->SetVariable(GetVariableIndex(name), value));
		}

		internal void Play()
		{
			ThrowOnFailure(pCue->Play());
		}

		internal void Pause(int pause)
		{
			ThrowOnFailure(pCue->Pause(pause));
		}

		internal void Stop(uint flags)
		{
			ThrowOnFailure(pCue->Stop(flags));
		}
	}
}
