using System;
using System.IO;
using System.Runtime.InteropServices;
using Solletix.Native.Helpers;

namespace Solletix.Audio.Native
{
	/// <summary>
	/// Native-side sound bank, created from the bytes of a sound bank file.
	/// </summary>
	unsafe class SoundBank : AudioObject
	{
		internal SoundBank(IXACT3Engine* pEngine, string filename)
		{
			byte[] data = File.ReadAllBytes(filename);
			IXACT3SoundBank* pSoundBank;
			fixed (byte* pData = data)
				ThrowOnFailure(pEngine->CreateSoundBank(pData, (uint)data.Length, &pSoundBank));
			this.pEngine = pEngine;
			this.pObject = pSoundBank;
		}

		IXACT3SoundBank* pSoundBank
		{
			get { return (IXACT3SoundBank*)pObject; }
		}

		public override void Release()
		{
			pSoundBank->Destroy();
		}

		internal uint GetStatus()
		{
			uint state;
			ThrowOnFailure(pSoundBank->GetState(&state));
			return state;
		}

		ushort GetCueIndex(string name)
		{
			sbyte* pName = StringConverter.ToNativeString(name);
			ushort index = pSoundBank->GetCueIndex(pName);
			Marshal.FreeHGlobal((IntPtr)pName);
			return index;
		}

		/// <summary>
		/// Prepares the named cue.
		/// </summary>
		internal Cue GetCue(string name)
		{
			IXACT3Cue* pCue;
			ThrowOnFailure(pSoundBank->Prepare(GetCueIndex(name), &pCue));
			return new Cue(pEngine, pCue);
		}

		/// <summary>
		/// Plays the named cue, fire and forget.
		/// </summary>
		internal void PlayCue(string name)
		{
			ThrowOnFailure(pSoundBank->Play(GetCueIndex(name)));
		}
	}
}
