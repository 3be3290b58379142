// Stands in for Unity's UnityEngine.TextAsset (engine stand-in).
namespace UnityEngine {
	public class TextAsset : Object {
		readonly byte[] data;

		public TextAsset(byte[] bytes) { data = (byte[])bytes.Clone(); }

		public byte[] bytes => (byte[])data.Clone();
	}
}
