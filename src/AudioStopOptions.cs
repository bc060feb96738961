/*
 * Stop modes for a cue, cast unchanged to native stop flags.
 */
namespace Solletix.Audio
{
	public enum AudioStopOptions : int
	{
		AsAuthored = 0,
		Immediate,
	}
}
