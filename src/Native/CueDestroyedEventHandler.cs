/*
 * Callback signature carrying the raw native pointer of a destroyed cue.
 */
using System;

namespace Solletix.Audio.Native
{
	internal delegate void CueDestroyedEventHandler(IntPtr ptrCue);
}
