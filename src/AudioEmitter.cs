/*
 * Holds an emitter's position, orientation, velocity and Doppler scale directly in the native
 * emitter struct. Each property converts on the way in and out through AudioListener's helpers, so
 * no value is kept twice.
 */
using System;
using Microsoft.Xna.Framework;

namespace Solletix.Audio
{
	/// <summary>
	/// Position, orientation and Doppler scale of a sound's emitter, for 3D sound.
	/// </summary>
	public class AudioEmitter
	{
		internal X3DAUDIO_EMITTER emitterData;

		public AudioEmitter()
		{
			// A zeroed struct would have no orientation and a Doppler scaler of 0.
			// X3DAudioCalculate multiplies both speeds by that scaler, so 0 would remove any
			// Doppler shift.
			Forward = new Vector3(0, 0, -1);
			Up = new Vector3(0, 1, 0);
			emitterData.DopplerScaler = 1;
		}

		public Vector3 Position
		{
			get { return AudioListener.ToVector3(emitterData.Position); }
			set { emitterData.Position = AudioListener.ToNative(value); }
		}

		public Vector3 Forward
		{
			get { return AudioListener.ToVector3(emitterData.OrientFront); }
			set { emitterData.OrientFront = AudioListener.ToNative(value); }
		}

		public Vector3 Up
		{
			get { return AudioListener.ToVector3(emitterData.OrientTop); }
			set { emitterData.OrientTop = AudioListener.ToNative(value); }
		}

		public Vector3 Velocity
		{
			get { return AudioListener.ToVector3(emitterData.Velocity); }
			set { emitterData.Velocity = AudioListener.ToNative(value); }
		}

		/// <summary>
		/// Scales the Doppler effect; non-negative
		/// </summary>
		public float DopplerScale
		{
			get { return emitterData.DopplerScaler; }
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("value", StringResources.InvalidEmitterDopplerScale);
				emitterData.DopplerScaler = value;
			}
		}
	}
}
