// Stands in for Unity's UnityEngine.TextAsset (engine stand-in).
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		readonly byte[] data;

		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		public TextAsset(byte[] bytes) { data = (byte[])bytes.Clone(); }

		public byte[] bytes => (byte[])data.Clone();
		public string text => Encoding.UTF8.GetString(data);
	}
}
