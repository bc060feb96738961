namespace Solletix.Audio.Native
{
	/// <summary>
	/// Native-side cue wrapping the engine and object pointers given to the base.
	/// </summary>
	class Cue : AudioObject
	{
		public unsafe Cue(IXACT3Engine* pEngine, void* pObject) : base(pEngine,pObject)
		{
		}
	}
}
