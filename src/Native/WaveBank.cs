/*
 * Creates a native wave bank in one of two ways: streaming, where the engine reads from an open
 * file handle at a given offset, or in memory, from a byte array read from the file. Release
 * destroys the native bank if one was created and closes the streaming file handle if one was
 * opened. The object pointer is assigned only after creation succeeds, so a failed creation leaves
 * nothing for Release to destroy.
 */
using System;
using System.IO;
using Microsoft.Win32.SafeHandles;

namespace Solletix.Audio.Native
{
	unsafe class WaveBank : AudioObject
	{
		unsafe void* hStreamingWaveBankFile;

		/// <summary>
		/// Streams the bank from the file, starting at the offset.
		/// </summary>
		internal WaveBank(IXACT3Engine* pEngine, string filename, uint offset, short packetSize)
		{
			this.pEngine = pEngine;
			SafeFileHandle file = File.OpenHandle(filename);
			hStreamingWaveBankFile = (void*)file.DangerousGetHandle();
			// The raw handle is closed by Release.
			file.SetHandleAsInvalid();

			XACT_WAVEBANK_STREAMING_PARAMETERS parameters = new XACT_WAVEBANK_STREAMING_PARAMETERS();
			parameters.file = hStreamingWaveBankFile;
			parameters.offset = offset;
			// The signed size is reinterpreted, so -1 arrives as 65535.
			parameters.packetSize = (ushort)packetSize;
			IXACT3WaveBank* pWaveBank;
			int hr = pEngine->CreateStreamingWaveBank(&parameters, &pWaveBank);
			// pObject is still unset here, so this Release closes only the file handle before
			// ThrowOnFailure throws.
			if (hr < 0)
				Release();
			ThrowOnFailure(hr);
			pObject = pWaveBank;
		}

		/// <summary>
		/// Loads the whole bank into memory.
		/// </summary>
		internal WaveBank(IXACT3Engine* pEngine, string filename)
		{
			byte[] data = File.ReadAllBytes(filename);
			IXACT3WaveBank* pWaveBank;
			// The array stays pinned only for the duration of the create call.
			fixed (byte* pData = data)
				ThrowOnFailure(pEngine->CreateInMemoryWaveBank(pData, (uint)data.Length, &pWaveBank));
			this.pEngine = pEngine;
			pObject = pWaveBank;
		}

		IXACT3WaveBank* pWaveBank
		{
			get { return (IXACT3WaveBank*)pObject; }
		}

		public override void Release()
		{
			if (pObject != null)
				pWaveBank->Destroy();
			if (hStreamingWaveBankFile != null)
				new SafeFileHandle((IntPtr)hStreamingWaveBankFile, true).Dispose();
		}

		internal uint GetStatus()
		{
			uint state;
			ThrowOnFailure(pWaveBank->GetState(&state));
			return state;
		}
	}
}
