using System.Diagnostics.CodeAnalysis;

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


        /// <summary>
        /// Each subclass decides how its native object is let go.
        /// </summary>
        public abstract void Release();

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
            // Objects created without data see pData as null.
            this.pData = null;
        }


        /// <summary>
        /// Leaves every native pointer null.
        /// </summary>
        internal AudioObject()
        {
            pEngine = null;
            pObject = null;
            pData = null;
        }
    }
}
