/*
 * Base for the native wrappers: each holds raw pointers to the XACT engine, to the wrapped XACT
 * object and to an optional data block, and turns failing HRESULTs from XACT calls into managed
 * exceptions. Derived classes set these pointers through one of the constructors and free their
 * native resources in Release.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using static XACT3;

namespace Solletix.Audio.Native
{
    /// <summary>
    /// Base class for wrapping XACT API objects.
    /// </summary>
    unsafe abstract class AudioObject
    {
        internal IXACT3Engine* pEngine;
        internal void* pObject;
        internal void* pData;


        public abstract void Release();

        /// <summary>
        /// Throws for a failing HRESULT, with the message of the XACT failure.
        /// </summary>
        internal static void ThrowOnFailure(int hr)
        {
            // Any non-negative HRESULT is success and returns quietly; the listed XACT error codes
            // each map to their own message, and every other negative code falls to the generic
            // unexpected-error message.
            switch (hr)
            {
                case >= 0: return;
                // A missing audio device gets its own exception type, so callers can catch it
                // apart from the other failures.
                case XACTENGINE_E_NOAUDIODEVICE: throw new NoAudioHardwareException();
                case XACTENGINE_E_INVALIDDATA: throw new InvalidOperationException(StringResources.InvalidData);
                case XACTENGINE_E_INVALIDCATEGORY: throw new InvalidOperationException(StringResources.InvalidCategory);
                case XACTENGINE_E_INVALIDCUEINDEX: throw new InvalidOperationException(StringResources.InvalidCue);
                case XACTENGINE_E_INVALIDVARIABLEINDEX: throw new InvalidOperationException(StringResources.InvalidVariableIndex);
                case XACTENGINE_E_NOWAVEBANK: throw new InvalidOperationException(StringResources.NoWaveBank);
                default: throw new InvalidOperationException(StringResources.UnexpectedError);
            }
        }

        internal AudioObject(IXACT3Engine* engine, void* xactObject, void* data)
        {
            this.pEngine = engine;
            this.pObject = xactObject;
            this.pData = data;
        }


        internal AudioObject(IXACT3Engine*  engine, void* xactObject)
        {
            this.pEngine = engine;
            this.pObject = xactObject;
            this.pData = null;
        }


        /// <summary>
        /// Leaves every pointer null, for derived classes that set them themselves, as the engine
        /// does.
        /// </summary>
        internal AudioObject()
        {
            pEngine = null;
            pObject = null;
            pData = null;
        }
    }
}
