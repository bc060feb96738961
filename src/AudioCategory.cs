using System;

namespace Solletix.Audio
{
	/// <summary>
	/// Categories defined in an XACT project
	/// </summary>
	public class AudioCategory : IEquatable<AudioCategory>
	{
        public AudioEngine engine;
        public string name;
        public ushort category;

		internal AudioCategory(AudioEngine engine, string name)
		{
			this.engine = engine;
			this.name = name;
			category = 0;

			if (engine == null)
				throw new ArgumentNullException("engine", StringResources.NullNotAllowed);

			// Both a null and an empty name are rejected with ArgumentNullException.
			if (String.IsNullOrEmpty(name))
				throw new ArgumentNullException("name", StringResources.NullNotAllowed);

			// Ask XACT for the category ID
			category = engine.engine.GetCategory(name);
		}

		
		/// <summary>
		/// Name of the category
		/// </summary>
        public string Name {
            get {
                return name;
            }
        }


		/// <summary>
		/// Pause the sounds in this category
		/// </summary>
		public void Pause()
		{
			// The second argument is the pause flag: 1 pauses the category, and Resume passes 0 to
			// undo it.
			engine.engine.Pause(category, 1);
		}


		/// <summary>
		/// Resume any paused sounds in this category
		/// </summary>
		public void Resume()
		{
			engine.engine.Pause(category, 0);
		}


		/// <summary>
		/// Stop sounds in this category
		/// </summary>
		/// <param name="options">Stop behavior</param>
		public void Stop(AudioStopOptions options)
		{
			// The option's numeric value is passed unchanged to the native stop call.
			engine.engine.Stop(category, (uint)options);
		}


		/// <summary>
		/// Set the volume level of this category
		/// </summary>
		/// <param name="volume">Volume in decibels</param>
		public void SetVolume(float volume)
		{
			engine.engine.SetVolume(category, volume);
		}


		/// <summary>
		/// Determines whether the specified Object is equal to the this AudioCategory
		/// </summary>
		/// <param name="other">The Object to compare with this AudioCategory</param>
		/// <returns>true if value is equal to this AudioCategory; otherwise, false</returns>
		public override bool Equals(object other)
		{
			// A null or non-category object is never equal.
			if (other is AudioCategory)
				return Equals((AudioCategory)other);
			return false;
		}


		/// <summary>
		/// Determines whether this AudioCategory is equal to the specified AudioCategory
		/// </summary>
		/// <param name="other">The AudioCategory to compare with this AudioCategory</param>
		/// <returns>True if this AudioCategory is equal to the specified AudioCategory; otherwise, false</returns>
		public virtual bool Equals(AudioCategory other)
		{
			// Equality uses only the engine and category ID and ignores the name, so two instances
			// looked up with the same name compare equal. Null is never equal.
			return !ReferenceEquals(other, null) && engine == other.engine && category == other.category;
		}


		/// <summary>
		/// Provides a hash function for AudioCategory using the XACT engine and category ID
		/// </summary>
		/// <returns>Hash code for this AudioCategory</returns>
		public override int GetHashCode()
		{
			// Uses the same two fields Equals compares, so equal categories hash alike; a null
			// engine adds 0.
			return category.GetHashCode() ^ (engine != null ? engine.GetHashCode() : 0);
		}


		/// <summary>
		/// Check if two AudioCategories are equal
		/// </summary>
		/// <param name="a">The first AudioCategory</param>
		/// <param name="b">The second AudioCategory</param>
		/// <returns>True if 'a' is equal to 'b'</returns>
        public static bool operator ==(AudioCategory a, AudioCategory b)
		{
			// Must stay consistent with Equals and with operator !=; null equals only null.
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return ReferenceEquals(a, b);
			return a.engine == b.engine && a.category == b.category;
		}


		/// <summary>
		/// Check if two AudioCategories are not equal
		/// </summary>
		/// <param name="a">The first AudioCategory</param>
		/// <param name="b">The second AudioCategory</param>
		/// <returns>True if 'a' is not equal to 'b'</returns>
        public static bool operator !=(AudioCategory a, AudioCategory b)
		{
			return !(a == b);
		}
	}

}
