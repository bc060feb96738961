/*
 * Wraps one XACT engine: it creates and initializes it from a global settings file, forwards
 * category pause, stop and volume calls, lists renderers, and applies X3DAudio positioning to
 * cues. XACT reports cue destruction through a static native callback, which is relayed to a
 * static managed event with the cue pointer as an IntPtr. The constructor allocates the X3DAudio
 * handle and DSP buffers that Apply3D reuses on every call, and Release shuts the engine down and
 * frees them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Solletix.Native.Helpers;
using static XACT3;

namespace Solletix.Audio.Native
{
    unsafe class Engine : AudioObject
    {
        /// <summary>
        /// Static, so the single native callback can reach handlers without an engine instance.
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

        internal static void RaiseCueDestroyed(IntPtr ptrCue)
        {
            if (_CueDestroyed != null)
            {
                _CueDestroyed(ptrCue);
            }
        }

        internal static object syncRoot = new Object();
        private uint destinationChannelCount;

        private X3DAUDIO_DSP_SETTINGS* pDsp;
        private float* pDelayTimes;
        private float* pMatrixCoefficients;
        private byte* p3DAudioData;

        /// <summary>
        /// Creates the engine from a global settings file and readies X3DAudio for its final mix.
        /// </summary>
        internal Engine(string globalSettingsFile)
        {
            byte[] settings = File.ReadAllBytes(globalSettingsFile);
            IXACT3Engine* engine;
            // The engine pointer is stored only after creation succeeds.
            ThrowOnFailure(XACT3CreateEngine(&engine));
            pEngine = engine;

            int hr;
            fixed (byte* pSettings = settings)
            {
                XACT_RUNTIME_PARAMETERS parameters = new XACT_RUNTIME_PARAMETERS();
                parameters.pGlobalSettingsBuffer = pSettings;
                parameters.globalSettingsBufferSize = (uint)settings.Length;
                // The callback is passed as a function pointer, which is why OnNotification is
                // static.
                parameters.fnNotificationCallback = &OnNotification;
                hr = pEngine->Initialize(&parameters);
            }
            // On a failed Initialize the engine is shut down before the exception is thrown.
            if (hr < 0)
                Release();
            ThrowOnFailure(hr);

            XACT_NOTIFICATION_DESCRIPTION description = new XACT_NOTIFICATION_DESCRIPTION();
            description.type = XACTNOTIFICATIONTYPE_CUEDESTROYED;
            // Only the cue-destroyed notification is registered, matching the single type
            // OnNotification handles.
            ThrowOnFailure(pEngine->RegisterNotification(&description));

            WAVEFORMATEXTENSIBLE format;
            ThrowOnFailure(pEngine->GetFinalMixFormat(&format));
            // The mix channel count sizes the DSP buffers below; for a stereo mix it is 2.
            destinationChannelCount = format.nChannels;

            p3DAudioData = (byte*)Marshal.AllocHGlobal(X3DAUDIO_HANDLE_BYTESIZE);
            X3DAudioInitialize(format.dwChannelMask, X3DAUDIO_SPEED_OF_SOUND, p3DAudioData);

            // With one source channel, X3DAudio writes one delay and one matrix coefficient per
            // destination channel, so a stereo mix needs 2 floats (8 bytes) in each buffer.
            pDelayTimes = (float*)Marshal.AllocHGlobal(sizeof(float) * (int)destinationChannelCount);
            pMatrixCoefficients = (float*)Marshal.AllocHGlobal(sizeof(float) * (int)destinationChannelCount);
            pDsp = (X3DAUDIO_DSP_SETTINGS*)Marshal.AllocHGlobal(sizeof(X3DAUDIO_DSP_SETTINGS));
            *pDsp = new X3DAUDIO_DSP_SETTINGS();
            pDsp->pDelayTimes = pDelayTimes;
            pDsp->pMatrixCoefficients = pMatrixCoefficients;
            // Emitters are treated as mono, so SrcChannelCount is 1 and the matrix holds 1 ×
            // DstChannelCount entries.
            pDsp->SrcChannelCount = 1;
            pDsp->DstChannelCount = destinationChannelCount;
        }

        static void OnNotification(XACT_NOTIFICATION* pNotification)
        {
            if (pNotification->type == XACTNOTIFICATIONTYPE_CUEDESTROYED)
                RaiseCueDestroyed((IntPtr)pNotification->pCue);
        }

        /// <summary>
        /// Shuts the engine down and frees the buffers allocated for it.
        /// </summary>
        public override void Release()
        {
            // The engine is shut down before the buffers are freed, so no XACT call is still using
            // them.
            pEngine->ShutDown();
            Marshal.FreeHGlobal((IntPtr)pDsp);
            Marshal.FreeHGlobal((IntPtr)pMatrixCoefficients);
            Marshal.FreeHGlobal((IntPtr)pDelayTimes);
            Marshal.FreeHGlobal((IntPtr)p3DAudioData);
        }

        /// <summary>
        /// Display name and GUID of each renderer.
        /// </summary>
        internal List<KeyValuePair<string, Guid>> GetRendererDetails()
        {
            ushort count;
            ThrowOnFailure(pEngine->GetRendererCount(&count));
            List<KeyValuePair<string, Guid>> renderers = new List<KeyValuePair<string, Guid>>();
            // Renderers are read by index from 0 to count − 1, keeping XACT's order.
            for (ushort i = 0; i < count; i++)
            {
                XACT_RENDERER_DETAILS details;
                ThrowOnFailure(pEngine->GetRendererDetails(i, &details));
                renderers.Add(new KeyValuePair<string, Guid>(StringConverter.ToString(details.displayName), details.rendererID));
            }
            return renderers;
        }

        internal ushort GetCategory(string name)
        {
            // The name is copied into unmanaged memory for the native call and freed right after,
            // once XACT has returned the category index.
            sbyte* pName = StringConverter.ToNativeString(name);
            ushort category = pEngine->GetCategory(pName);
            Marshal.FreeHGlobal((IntPtr)pName);
            return category;
        }

        internal void Pause(ushort category, int pause)
        {
            // AudioCategory passes 1 to pause and 0 to resume.
            ThrowOnFailure(pEngine->Pause(category, pause));
        }

        internal void Stop(ushort category, uint flags)
        {
            ThrowOnFailure(pEngine->Stop(category, flags));
        }

        internal void SetVolume(ushort category, float volume)
        {
            ThrowOnFailure(pEngine->SetVolume(category, volume));
        }

        /// <summary>
        /// Calculates the 3D settings of a listener and an emitter and applies them to a cue.
        /// </summary>
        internal void Apply3D(IXACT3Cue* pCue, X3DAUDIO_LISTENER listenerData, X3DAUDIO_EMITTER emitterData)
        {
            // Calculate writes into the shared DSP settings and their delay and matrix buffers,
            // and XACT3DApply then reads them into the cue, so the two steps must run in this
            // order; each call overwrites the previous results.
            X3DAudioCalculate(p3DAudioData, &listenerData, &emitterData, pDsp);
            ThrowOnFailure(XACT3DApply(pDsp, pCue));
        }
    }
}
