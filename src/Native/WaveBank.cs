namespace Solletix.Audio.Native
{
	class WaveBank : AudioObject
	{
		/// <summary>
		/// Handle to the open streaming file, kept separate from the bank object.
		/// </summary>
		unsafe void* hStreamingWaveBankFile;
	}
}
