using System;
using Solletix.Audio.Native;
using System.Runtime.InteropServices;

namespace Solletix.Audio
{
    /// <summary>
    /// Describes a single output renderer.
    /// </summary>
    public class RendererDetail
    {
        public string friendlyName;
        public Guid guid;

        internal RendererDetail(string friendlyName, Guid guid)
        {
            this.friendlyName = friendlyName;
            this.guid = guid;
        }

        /// <summary>
		/// Renderer's user-defined name.
		/// </summary>
        public string FriendlyName
        {
            get
            {
                return friendlyName;
            }
        }

        /// <summary>
		/// Platform-specific renderer identifier.
		/// </summary>
        public Guid RendererId
        {
            get
            {
                return guid;
            }
        }


        /// <summary>
        /// Check if specified Object is equal to the current Object.
        /// </summary>
        /// <param name="other">Object to compare to the current Object.</param>
        /// <returns>True if the specified Object is equal to the current Object.</returns>
        public override bool Equals(object other)
        {
            // An object that is not a RendererDetail, including null, is never equal; otherwise
            // the == operator decides.
            if (other != null && !ReferenceEquals(other as RendererDetail, null))
                return this == (RendererDetail)other;
            return false;
        }


        /// <summary>
        /// Returns a hash code.
        /// </summary>
        /// <returns>Hash code for current Object.</returns>
        public override int GetHashCode()
        {
            // A null or empty name adds 0, so such a renderer is hashed by its GUID alone; equal
            // details still hash alike.
            return guid.GetHashCode() ^ (!string.IsNullOrEmpty(friendlyName) ? friendlyName.GetHashCode() : 0);
        }


        /// <summary>
        /// Check if two RendererDetail are equal.
        /// </summary>
        /// <param name="a">First RendererDetail.</param>
        /// <param name="b">Second RendererDetail.</param>
        /// <returns>True if 'a' is equal to 'b'.</returns>
        public static bool operator ==(RendererDetail a, RendererDetail b)
        {
            // The name, compared ordinally and case-sensitively, and the GUID must both match;
            // null equals only null.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, b);
            return a.friendlyName == b.friendlyName && a.guid == b.guid;
        }


        /// <summary>
        /// Check if two RendererDetail are not equal.
        /// </summary>
        /// <param name="a">First RendererDetail.</param>
        /// <param name="b">Second RendererDetail.</param>
        /// <returns>True if 'a' is not equal to 'b'.</returns>
        public static bool operator !=(RendererDetail a, RendererDetail b)
        {
            // Defined as the negation of == so the two operators cannot disagree.
            return !(a == b);
        }
    }
}
