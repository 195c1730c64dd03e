/*
 * Lists the buckets MemoryData sorts objects into; the declaration order sets the order of report
 * rows.
 */
namespace GalsaNia.BW.Game.Unity.DebugView
{
	public enum MemoryDataType
	{
		AudioManager,
		Other,
		Animation,
		Audio,
		Components,
		Shader,
		GameObject,
		Materials,
		RenderTexture,
		ScriptableObject,
		Script,
		Texture,
		Mesh,
		AssetBundle,
		Font
	}
}
