/*
 * Keeps the listener's position, orientation and velocity in the native listener struct, and
 * supplies the Vector3 conversions that AudioEmitter also uses. Forward starts at -Z and Up at +Y.
 */
using Microsoft.Xna.Framework;

namespace Solletix.Audio
{
	/// <summary>
	/// Position and orientation of the listener, for 3D sound.
	/// </summary>
	public class AudioListener
	{
		internal X3DAUDIO_LISTENER listenerData;

		public AudioListener()
		{
			Forward = new Vector3(0, 0, -1);
			Up = new Vector3(0, 1, 0);
		}

		public Vector3 Position
		{
			get { return ToVector3(listenerData.Position); }
			set { listenerData.Position = ToNative(value); }
		}

		public Vector3 Forward
		{
			get { return ToVector3(listenerData.OrientFront); }
			set { listenerData.OrientFront = ToNative(value); }
		}

		public Vector3 Up
		{
			get { return ToVector3(listenerData.OrientTop); }
			set { listenerData.OrientTop = ToNative(value); }
		}

		/// <summary>
		/// The listener has no Doppler scaler of its own; X3DAudioCalculate scales the listener's
		/// speed by the emitter's DopplerScaler as well.
		/// </summary>
		public Vector3 Velocity
		{
			get { return ToVector3(listenerData.Velocity); }
			set { listenerData.Velocity = ToNative(value); }
		}

		internal static Vector3 ToVector3(X3DAUDIO_VECTOR vector)
		{
			return new Vector3(vector.x, vector.y, vector.z);
		}

		/// <summary>
		/// Copies each component, so a round trip through ToVector3 gives back the same floats.
		/// </summary>
		internal static X3DAUDIO_VECTOR ToNative(Vector3 vector)
		{
			X3DAUDIO_VECTOR result;
			result.x = vector.X;
			result.y = vector.Y;
			result.z = vector.Z;
			return result;
		}
	}
}
