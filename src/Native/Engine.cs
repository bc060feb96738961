using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace Solletix.Audio.Native
{
    unsafe class Engine : AudioObject
    {
        /// <summary>
        /// Static, so one handler list is shared by every Engine instance.
        /// </summary>
        static CueDestroyedEventHandler _CueDestroyed;

        internal static event CueDestroyedEventHandler CueDestroyed
        {
            add
            {
                _CueDestroyed = (CueDestroyedEventHandler)System.Delegate.Combine(_CueDestroyed, value);
            }
            remove
            {
                _CueDestroyed = (CueDestroyedEventHandler)System.Delegate.Remove(_CueDestroyed, value);
            }
        }

        internal static void raise_CueDestroyed(IntPtr ptrCue)
        {
            // The delegate is null while no handler is subscribed, so it is checked before
            // invoking.
            if (_CueDestroyed != null)
            {
                _CueDestroyed(ptrCue);
            }
        }

        /// <summary>
        /// One lock object shared by all instances.
        /// </summary>
        internal static object syncRoot = new Object();
        private uint destinationChannelCount;

        private X3DAUDIO_DSP_SETTINGS* pDsp;
        private float* pDelayTimes;
        private float* pMatrixCoefficients;
        private byte* p3DAudioData;
    }
}
