/*
 * Exception derived from ExternalException, offering the four usual constructors, each forwarding
 * to the base, including the one used for serialization.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Solletix.Audio
{
	[Serializable]
	public sealed class NoAudioHardwareException : ExternalException
	{
		public NoAudioHardwareException(string message, Exception inner)
			: base(message, inner)
		{

		}

		public NoAudioHardwareException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}

		public NoAudioHardwareException(string message)
			: base(message)
		{

		}

		public NoAudioHardwareException()
			: base()
		{

		}
	}
}
