// Stand-in for Microsoft's XACT3 audio engine and X3DAudio, which these machines lack. It renders no
// sound: it keeps the engine's categories, variables, banks and cues, and does the 3D arithmetic,
// from a text form of the global settings, sound bank and wave bank files (see README.md).
#pragma warning disable CS0649 // each handle is written through its pointer by XACT3.New
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

internal struct X3DAUDIO_VECTOR
{
	public float x, y, z;
}

internal struct X3DAUDIO_LISTENER
{
	public X3DAUDIO_VECTOR OrientFront, OrientTop, Position, Velocity;
}

internal struct X3DAUDIO_EMITTER
{
	public X3DAUDIO_VECTOR OrientFront, OrientTop, Position, Velocity;
	public float DopplerScaler;
}

internal unsafe struct X3DAUDIO_DSP_SETTINGS
{
	public float* pMatrixCoefficients;
	public float* pDelayTimes;
	public uint SrcChannelCount, DstChannelCount;
	public float DopplerFactor, EmitterToListenerAngle, EmitterToListenerDistance;
}

internal unsafe struct XACT_RENDERER_DETAILS
{
	public Guid rendererID;
	public fixed char displayName[256];
}

internal struct WAVEFORMATEXTENSIBLE
{
	public ushort nChannels;
	public uint dwChannelMask;
}

internal unsafe struct XACT_NOTIFICATION
{
	public byte type;
	public IXACT3Cue* pCue;
}

internal struct XACT_NOTIFICATION_DESCRIPTION
{
	public byte type;
}

internal unsafe struct XACT_RUNTIME_PARAMETERS
{
	public void* pGlobalSettingsBuffer;
	public uint globalSettingsBufferSize;
	public delegate*<XACT_NOTIFICATION*, void> fnNotificationCallback;
}

internal unsafe struct XACT_WAVEBANK_STREAMING_PARAMETERS
{
	public void* file;
	public uint offset;
	public ushort packetSize;
}

/// <summary>
/// XACT3's and X3DAudio's constants and free functions.
/// </summary>
internal static unsafe class XACT3
{
	public const uint XACT_CUESTATE_CREATED = 0x1, XACT_CUESTATE_PREPARING = 0x2, XACT_CUESTATE_PREPARED = 0x4,
		XACT_CUESTATE_PLAYING = 0x8, XACT_CUESTATE_STOPPING = 0x10, XACT_CUESTATE_STOPPED = 0x20,
		XACT_CUESTATE_PAUSED = 0x40;
	public const uint XACT_STATE_PREPARED = 0x4, XACT_STATE_INUSE = 0x80;
	public const uint XACT_FLAG_STOP_IMMEDIATE = 1;
	public const ushort XACTINDEX_INVALID = 0xFFFF;
	public const byte XACTNOTIFICATIONTYPE_CUEDESTROYED = 4;
	public const int XACTENGINE_E_NOAUDIODEVICE = -1, XACTENGINE_E_INVALIDDATA = -2, XACTENGINE_E_INVALIDCATEGORY = -3,
		XACTENGINE_E_INVALIDCUEINDEX = -4, XACTENGINE_E_INVALIDVARIABLEINDEX = -5, XACTENGINE_E_NOWAVEBANK = -6;
	public const int X3DAUDIO_HANDLE_BYTESIZE = 8;
	public const float X3DAUDIO_SPEED_OF_SOUND = 343.5f;
	public const uint SPEAKER_STEREO = 0x3;

	/// <summary>
	/// Unmanaged memory holding a GCHandle to the object's managed state.
	/// </summary>
	internal static T* New<T>(object state) where T : unmanaged
	{
		IntPtr* p = (IntPtr*)Marshal.AllocHGlobal(IntPtr.Size);
		*p = GCHandle.ToIntPtr(GCHandle.Alloc(state));
		return (T*)p;
	}

	internal static object State(IntPtr handle)
	{
		return GCHandle.FromIntPtr(handle).Target;
	}

	internal static void Free(void* p)
	{
		GCHandle.FromIntPtr(*(IntPtr*)p).Free();
		Marshal.FreeHGlobal((IntPtr)p);
	}

	/// <summary>
	/// The text form's non-blank lines, each split into its words.
	/// </summary>
	internal static List<string[]> Lines(byte[] data)
	{
		List<string[]> lines = new List<string[]>();
		foreach (string line in Encoding.UTF8.GetString(data).Split('\n'))
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length > 0)
				lines.Add(words);
		}
		return lines;
	}

	internal static byte[] Bytes(void* buffer, uint size)
	{
		return new ReadOnlySpan<byte>(buffer, (int)size).ToArray();
	}

	public static int XACT3CreateEngine(IXACT3Engine** ppEngine)
	{
		*ppEngine = New<IXACT3Engine>(new EngineState());
		return 0;
	}

	/// <summary>
	/// Writes the channel mask and speed of sound into the instance's first eight bytes, which
	/// X3DAudioCalculate reads back. Real X3DAudio instead fills an opaque handle whose layout
	/// callers must not rely on.
	/// </summary>
	public static void X3DAudioInitialize(uint speakerChannelMask, float speedOfSound, byte* instance)
	{
		*(uint*)instance = speakerChannelMask;
		*(float*)(instance + 4) = speedOfSound;
	}

	static float Dot(X3DAUDIO_VECTOR a, X3DAUDIO_VECTOR b)
	{
		return a.x * b.x + a.y * b.y + a.z * b.z;
	}

	static X3DAUDIO_VECTOR Scale(X3DAUDIO_VECTOR v, float s)
	{
		return new X3DAUDIO_VECTOR { x = v.x * s, y = v.y * s, z = v.z * s };
	}

	static X3DAUDIO_VECTOR Normalize(X3DAUDIO_VECTOR v)
	{
		float length = MathF.Sqrt(Dot(v, v));
		return length > 0 ? Scale(v, 1 / length) : v;
	}

	/// <summary>
	/// Distance, Doppler factor, emitter angle and a stereo pan from a listener and an emitter.
	/// </summary>
	public static void X3DAudioCalculate(byte* instance, X3DAUDIO_LISTENER* pListener, X3DAUDIO_EMITTER* pEmitter,
		X3DAUDIO_DSP_SETTINGS* pDSPSettings)
	{
		// This stub has no flags parameter, always fills every output, and builds a fixed
		// equal-power stereo pan for one source channel. Real X3DAudioCalculate computes only what
		// its flags ask for and shapes the matrix with distance curves and the emitter's channel
		// layout.
		float speedOfSound = *(float*)(instance + 4);
		X3DAUDIO_VECTOR toListener = new X3DAUDIO_VECTOR
		{
			x = pListener->Position.x - pEmitter->Position.x,
			y = pListener->Position.y - pEmitter->Position.y,
			z = pListener->Position.z - pEmitter->Position.z
		};
		pDSPSettings->EmitterToListenerDistance = MathF.Sqrt(Dot(toListener, toListener));
		X3DAUDIO_VECTOR direction = Normalize(toListener);

		// Speeds along the line from emitter to listener, held below the speed of sound.
		float listenerSpeed = MathF.Min(Dot(pListener->Velocity, direction) * pEmitter->DopplerScaler, speedOfSound / 2);
		float emitterSpeed = MathF.Min(Dot(pEmitter->Velocity, direction) * pEmitter->DopplerScaler, speedOfSound / 2);
		pDSPSettings->DopplerFactor = (speedOfSound - listenerSpeed) / (speedOfSound - emitterSpeed);

		float cosine = Dot(Normalize(pEmitter->OrientFront), direction);
		pDSPSettings->EmitterToListenerAngle = MathF.Acos(Math.Clamp(cosine, -1f, 1f));

		// Pan by where the emitter lies on the listener's right (front x top), equal power.
		X3DAUDIO_VECTOR front = pListener->OrientFront, top = pListener->OrientTop;
		X3DAUDIO_VECTOR right = Normalize(new X3DAUDIO_VECTOR
		{
			x = front.y * top.z - front.z * top.y,
			y = front.z * top.x - front.x * top.z,
			z = front.x * top.y - front.y * top.x
		});
		float pan = (1 - Dot(direction, right)) * MathF.PI / 4;
		for (uint i = 0; i < pDSPSettings->DstChannelCount; i++)
			pDSPSettings->pMatrixCoefficients[i] = i == 0 ? MathF.Cos(pan) : i == 1 ? MathF.Sin(pan) : 0;
	}

	/// <summary>
	/// Hands the matrix to the cue and sets its Distance, DopplerPitchScalar and OrientationAngle
	/// variables where the settings declare them.
	/// </summary>
	public static int XACT3DApply(X3DAUDIO_DSP_SETTINGS* pDSPSettings, IXACT3Cue* pCue)
	{
		int hr = pCue->SetMatrixCoefficients(pDSPSettings->SrcChannelCount, pDSPSettings->DstChannelCount,
			pDSPSettings->pMatrixCoefficients);
		CueState cue = pCue->State;
		string[] names = { "Distance", "DopplerPitchScalar", "OrientationAngle" };
		float[] values = { pDSPSettings->EmitterToListenerDistance, pDSPSettings->DopplerFactor,
			pDSPSettings->EmitterToListenerAngle * 180 / MathF.PI };
		for (int i = 0; i < names.Length && hr >= 0; i++)
		{
			int index = cue.Engine.Variables.IndexOf(names[i]);
			if (index >= 0)
				hr = pCue->SetVariable((ushort)index, values[i]);
		}
		return hr;
	}
}

class EngineState
{
	public List<string> Categories = new List<string>();
	public List<string> Variables = new List<string>();
	public List<float> Volumes = new List<float>();
	public List<CueState> Cues = new List<CueState>();
	public List<string> WaveBanks = new List<string>();
	public unsafe delegate*<XACT_NOTIFICATION*, void> Callback;
	public bool NotifyCueDestroyed;
}

class SoundBankState
{
	public EngineState Engine;
	public List<string[]> Cues = new List<string[]>();
}

class WaveBankState
{
	public EngineState Engine;
	public string Name;
}

class CueState
{
	public IntPtr Self;
	public EngineState Engine;
	public SoundBankState Bank;
	public string[] Definition;
	public uint State = XACT3.XACT_CUESTATE_PREPARED;
	public float[] Values;
	public float[] Matrix;
	public bool FireAndForget;

	public bool Active
	{
		get { return (State & (XACT3.XACT_CUESTATE_PLAYING | XACT3.XACT_CUESTATE_PAUSED)) != 0; }
	}
}

internal unsafe struct IXACT3Engine
{
	IntPtr handle;

	EngineState State
	{
		get { return (EngineState)XACT3.State(handle); }
	}

	/// <summary>
	/// Reads the global settings: lines "category NAME" and "variable NAME".
	/// </summary>
	public int Initialize(XACT_RUNTIME_PARAMETERS* pParams)
	{
		EngineState engine = State;
		foreach (string[] line in XACT3.Lines(XACT3.Bytes(pParams->pGlobalSettingsBuffer, pParams->globalSettingsBufferSize)))
		{
			if (line.Length == 2 && line[0] == "category")
			{
				engine.Categories.Add(line[1]);
				engine.Volumes.Add(0);
			}
			else if (line.Length == 2 && line[0] == "variable")
				engine.Variables.Add(line[1]);
			else
				return XACT3.XACTENGINE_E_INVALIDDATA;
		}
		engine.Callback = pParams->fnNotificationCallback;
		return 0;
	}

	public int ShutDown()
	{
		fixed (IXACT3Engine* self = &this)
			XACT3.Free(self);
		return 0;
	}

	public int RegisterNotification(XACT_NOTIFICATION_DESCRIPTION* pNotificationDesc)
	{
		if (pNotificationDesc->type == XACT3.XACTNOTIFICATIONTYPE_CUEDESTROYED)
			State.NotifyCueDestroyed = true;
		return 0;
	}

	/// <summary>
	/// This stub always reports one renderer, whereas real XACT3 reports the number of audio
	/// devices it finds.
	/// </summary>
	public int GetRendererCount(ushort* pnRendererCount)
	{
		*pnRendererCount = 1;
		return 0;
	}

	public int GetRendererDetails(ushort nRendererIndex, XACT_RENDERER_DETAILS* pRendererDetails)
	{
		// This stub ignores nRendererIndex and always returns the same ID and name, whereas real
		// XACT3 describes the renderer at that index.
		pRendererDetails->rendererID = new Guid("5e1c7a2d-0b3f-4c61-9a8e-2f4d6b7c8e90");
		string name = "Stand-in stereo output";
		for (int i = 0; i <= name.Length; i++)
			pRendererDetails->displayName[i] = i < name.Length ? name[i] : '\0';
		return 0;
	}

	public int GetFinalMixFormat(WAVEFORMATEXTENSIBLE* pFinalMixFormat)
	{
		// This stub always reports stereo, whereas real XACT3 reports the format of the device's
		// final mix.
		pFinalMixFormat->nChannels = 2;
		pFinalMixFormat->dwChannelMask = XACT3.SPEAKER_STEREO;
		return 0;
	}

	public ushort GetCategory(sbyte* szFriendlyName)
	{
		int index = State.Categories.IndexOf(new string(szFriendlyName));
		return index < 0 ? XACT3.XACTINDEX_INVALID : (ushort)index;
	}

	/// <summary>
	/// The category's live cues, or null for an invalid category.
	/// </summary>
	List<CueState> CuesOf(ushort nCategory)
	{
		EngineState engine = State;
		if (nCategory >= engine.Categories.Count)
			return null;
		return engine.Cues.FindAll(cue => cue.Definition[2] == engine.Categories[nCategory]);
	}

	public int Pause(ushort nCategory, int fPause)
	{
		List<CueState> cues = CuesOf(nCategory);
		if (cues == null)
			return XACT3.XACTENGINE_E_INVALIDCATEGORY;
		foreach (CueState cue in cues)
			((IXACT3Cue*)cue.Self)->Pause(fPause);
		return 0;
	}

	public int Stop(ushort nCategory, uint dwFlags)
	{
		List<CueState> cues = CuesOf(nCategory);
		if (cues == null)
			return XACT3.XACTENGINE_E_INVALIDCATEGORY;
		foreach (CueState cue in cues)
			((IXACT3Cue*)cue.Self)->Stop(dwFlags);
		return 0;
	}

	public int SetVolume(ushort nCategory, float volume)
	{
		if (CuesOf(nCategory) == null)
			return XACT3.XACTENGINE_E_INVALIDCATEGORY;
		// This stub only records the volume, and no cue reads it; in real XACT3 the category's
		// volume changes what its sounds play at.
		State.Volumes[nCategory] = volume;
		return 0;
	}

	/// <summary>
	/// Reads a sound bank: lines "cue NAME CATEGORY WAVEBANK".
	/// </summary>
	public int CreateSoundBank(void* pvBuffer, uint dwSize, IXACT3SoundBank** ppSoundBank)
	{
		SoundBankState bank = new SoundBankState { Engine = State };
		foreach (string[] line in XACT3.Lines(XACT3.Bytes(pvBuffer, dwSize)))
		{
			if (line.Length != 4 || line[0] != "cue" || !bank.Engine.Categories.Contains(line[2]))
				return XACT3.XACTENGINE_E_INVALIDDATA;
			bank.Cues.Add(line);
		}
		*ppSoundBank = XACT3.New<IXACT3SoundBank>(bank);
		return 0;
	}

	public int CreateInMemoryWaveBank(void* pvBuffer, uint dwSize, IXACT3WaveBank** ppWaveBank)
	{
		return CreateWaveBank(XACT3.Bytes(pvBuffer, dwSize), ppWaveBank);
	}

	public int CreateStreamingWaveBank(XACT_WAVEBANK_STREAMING_PARAMETERS* pParms, IXACT3WaveBank** ppWaveBank)
	{
		SafeFileHandle file = new SafeFileHandle((IntPtr)pParms->file, false);
		// This stub reads the whole rest of the file at once and ignores packetSize. Real XACT3
		// streams the file in packets, so its streaming wave bank is not prepared right away,
		// while this stub's GetState reports it prepared at once.
		byte[] data = new byte[Math.Max(0, RandomAccess.GetLength(file) - pParms->offset)];
		RandomAccess.Read(file, data, pParms->offset);
		return CreateWaveBank(data, ppWaveBank);
	}

	/// <summary>
	/// Reads a wave bank: one line "wavebank NAME".
	/// </summary>
	int CreateWaveBank(byte[] data, IXACT3WaveBank** ppWaveBank)
	{
		List<string[]> lines = XACT3.Lines(data);
		if (lines.Count != 1 || lines[0].Length != 2 || lines[0][0] != "wavebank")
			return XACT3.XACTENGINE_E_INVALIDDATA;
		State.WaveBanks.Add(lines[0][1]);
		*ppWaveBank = XACT3.New<IXACT3WaveBank>(new WaveBankState { Engine = State, Name = lines[0][1] });
		return 0;
	}
}

internal unsafe struct IXACT3SoundBank
{
	IntPtr handle;

	SoundBankState State
	{
		get { return (SoundBankState)XACT3.State(handle); }
	}

	public ushort GetCueIndex(sbyte* szFriendlyName)
	{
		string name = new string(szFriendlyName);
		int index = State.Cues.FindIndex(cue => cue[1] == name);
		return index < 0 ? XACT3.XACTINDEX_INVALID : (ushort)index;
	}

	public int Prepare(ushort nCueIndex, IXACT3Cue** ppCue)
	{
		SoundBankState bank = State;
		if (nCueIndex >= bank.Cues.Count)
			return XACT3.XACTENGINE_E_INVALIDCUEINDEX;
		CueState cue = new CueState
		{
			Engine = bank.Engine,
			Bank = bank,
			Definition = bank.Cues[nCueIndex],
			Values = new float[bank.Engine.Variables.Count]
		};
		*ppCue = XACT3.New<IXACT3Cue>(cue);
		cue.Self = (IntPtr)(*ppCue);
		bank.Engine.Cues.Add(cue);
		return 0;
	}

	/// <summary>
	/// Plays a cue that nobody holds; it is destroyed when it stops.
	/// </summary>
	public int Play(ushort nCueIndex)
	{
		IXACT3Cue* pCue;
		int hr = Prepare(nCueIndex, &pCue);
		if (hr < 0)
			return hr;
		pCue->State.FireAndForget = true;
		hr = pCue->Play();
		if (hr < 0)
			pCue->Destroy();
		return hr;
	}

	public int GetState(uint* pdwState)
	{
		SoundBankState bank = State;
		*pdwState = bank.Engine.Cues.Exists(cue => cue.Bank == bank && cue.Active) ? XACT3.XACT_STATE_INUSE : 0;
		return 0;
	}

	public int Destroy()
	{
		SoundBankState bank = State;
		foreach (CueState cue in bank.Engine.Cues.FindAll(cue => cue.Bank == bank))
			((IXACT3Cue*)cue.Self)->Destroy();
		fixed (IXACT3SoundBank* self = &this)
			XACT3.Free(self);
		return 0;
	}
}

internal unsafe struct IXACT3WaveBank
{
	IntPtr handle;

	WaveBankState State
	{
		get { return (WaveBankState)XACT3.State(handle); }
	}

	public int GetState(uint* pdwState)
	{
		WaveBankState bank = State;
		bool inUse = bank.Engine.Cues.Exists(cue => cue.Definition[3] == bank.Name && cue.Active);
		*pdwState = XACT3.XACT_STATE_PREPARED | (inUse ? XACT3.XACT_STATE_INUSE : 0);
		return 0;
	}

	public int Destroy()
	{
		State.Engine.WaveBanks.Remove(State.Name);
		fixed (IXACT3WaveBank* self = &this)
			XACT3.Free(self);
		return 0;
	}
}

internal unsafe struct IXACT3Cue
{
	IntPtr handle;

	internal CueState State
	{
		get { return (CueState)XACT3.State(handle); }
	}

	public int Play()
	{
		CueState cue = State;
		if (!cue.Engine.WaveBanks.Contains(cue.Definition[3]))
			return XACT3.XACTENGINE_E_NOWAVEBANK;
		cue.State = XACT3.XACT_CUESTATE_PLAYING;
		return 0;
	}

	public int Pause(int fPause)
	{
		CueState cue = State;
		cue.State = fPause != 0 ? cue.State | XACT3.XACT_CUESTATE_PAUSED : cue.State & ~XACT3.XACT_CUESTATE_PAUSED;
		return 0;
	}

	/// <summary>
	/// With no release tail and no clock, a stop as authored stays STOPPING.
	/// </summary>
	public int Stop(uint dwFlags)
	{
		CueState cue = State;
		cue.State = (dwFlags & XACT3.XACT_FLAG_STOP_IMMEDIATE) != 0 ? XACT3.XACT_CUESTATE_STOPPED : XACT3.XACT_CUESTATE_STOPPING;
		return cue.FireAndForget ? Destroy() : 0;
	}

	public int GetState(uint* pdwState)
	{
		*pdwState = State.State;
		return 0;
	}

	public ushort GetVariableIndex(sbyte* szFriendlyName)
	{
		int index = State.Engine.Variables.IndexOf(new string(szFriendlyName));
		return index < 0 ? XACT3.XACTINDEX_INVALID : (ushort)index;
	}

	public int SetVariable(ushort nIndex, float nValue)
	{
		CueState cue = State;
		if (nIndex >= cue.Values.Length)
			return XACT3.XACTENGINE_E_INVALIDVARIABLEINDEX;
		cue.Values[nIndex] = nValue;
		return 0;
	}

	public int GetVariable(ushort nIndex, float* nValue)
	{
		CueState cue = State;
		if (nIndex >= cue.Values.Length)
			return XACT3.XACTENGINE_E_INVALIDVARIABLEINDEX;
		*nValue = cue.Values[nIndex];
		return 0;
	}

	public int SetMatrixCoefficients(uint uSrcChannelCount, uint uDstChannelCount, float* pMatrixCoefficients)
	{
		State.Matrix = new ReadOnlySpan<float>(pMatrixCoefficients, (int)(uSrcChannelCount * uDstChannelCount)).ToArray();
		return 0;
	}

	/// <summary>
	/// Frees the cue, first telling the engine's callback when the cue-destroyed notification is
	/// registered.
	/// </summary>
	public int Destroy()
	{
		CueState cue = State;
		cue.Engine.Cues.Remove(cue);
		if (cue.Engine.NotifyCueDestroyed)
		{
			XACT_NOTIFICATION notification = new XACT_NOTIFICATION
			{
				type = XACT3.XACTNOTIFICATIONTYPE_CUEDESTROYED,
				pCue = (IXACT3Cue*)cue.Self
			};
			cue.Engine.Callback(&notification);
		}
		XACT3.Free((void*)cue.Self);
		return 0;
	}
}
