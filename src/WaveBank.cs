/*
 * Loads a wave bank for the engine, either streaming from a file at an offset with a packet size,
 * or read whole into memory. Both constructors check their arguments, create the native bank,
 * register it with the engine under its native pointer for the destroy callback, and only then
 * store the engine. Any failure disposes the partly built object and rethrows. The two properties
 * read the native state word on each access and test a single bit.
 */
using System;
using Solletix.Audio.Native;
using System.IO;

namespace Solletix.Audio
{
	public class WaveBank : AudioObject
	{
		private FileStream stream;

		#region Life Cycle

		public unsafe WaveBank(
			AudioEngine engine,
			string streamingWaveBankFilename,
			int offset,
			int packetSize
		)
		{
			try
			{
				// parameter checks
				if (engine == null)
					throw new ArgumentNullException("engine", StringResources.NullNotAllowed);
				if (string.IsNullOrEmpty(streamingWaveBankFilename))
					throw new ArgumentNullException("streamingWaveBankFilename", StringResources.NullNotAllowed);

				// create the native object
				Solletix.Audio.Native.WaveBank nwb =
					new Solletix.Audio.Native.WaveBank(
						engine.pEngine,
						streamingWaveBankFilename,
						(uint)offset,
						(short)packetSize
					);

				nativeObject = nwb;

				// keep track of this object... we'll need it for destroy callback
				AudioEngine.AddAudioInstance(nwb.pObject, this);

				this.engine = engine;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		public unsafe WaveBank(
			AudioEngine engine,
			string nonStreamingWaveBankFilename
		)
		{
			try
			{
				// parameter checks
				if (engine == null)
					throw new ArgumentNullException("engine", StringResources.NullNotAllowed);
				if (string.IsNullOrEmpty(nonStreamingWaveBankFilename))
					throw new ArgumentNullException("nonStreamingWaveBankFilename", StringResources.NullNotAllowed);

				// create the native object
				Solletix.Audio.Native.WaveBank nwb =
					new Solletix.Audio.Native.WaveBank(
						engine.pEngine,
						nonStreamingWaveBankFilename
					);

				nativeObject = nwb;

				// keep track of this object... we'll need it for destroy callback
				AudioEngine.AddAudioInstance(nwb.pObject, this);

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

		public bool IsPrepared
		{
			// Bit 2 of the native state word marks the bank as prepared.
			get { return ((((Solletix.Audio.Native.WaveBank)nativeObject).GetStatus() >> 2) & (0x1)) != 0; }
		}

		public bool IsInUse
		{
			// Bit 7 marks the bank as in use, the same bit SoundBank.IsInUse reads.
			get { return ((((Solletix.Audio.Native.WaveBank)nativeObject).GetStatus() >> 7) & (0x1)) != 0; }
		}

		#endregion
	}
}
