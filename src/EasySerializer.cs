/*
 * Turns a serializable object graph into a Base64 string with BinaryFormatter and back; a null or
 * empty string deserializes to null.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class EasySerializer {
	public static string SerializeObjectToBase64(object obj) {
		using (var stream = new MemoryStream()) {
			new BinaryFormatter().Serialize(stream, obj);
			return Convert.ToBase64String(stream.ToArray());
		}
	}

	public static object DeserializeObjectFromBase64(string data) {
		if (string.IsNullOrEmpty(data)) return null;
		using (var stream = new MemoryStream(Convert.FromBase64String(data))) {
			return new BinaryFormatter().Deserialize(stream);
		}
	}
}
