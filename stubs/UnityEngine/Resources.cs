// Stands in for Unity's UnityEngine.Resources (engine stand-in): textures are PNG files in a Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;

namespace UnityEngine {
	public static class Resources {
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static string Folder { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object {
			// Only Texture2D loads, from a PNG file; asking for any other type gives null here,
			// while Unity loads any asset type.
			if (typeof(T) != typeof(Texture2D)) return null;
			string file = Path.Combine(Folder, path + ".png");
			if (loaded.TryGetValue(file, out var cached) && cached) return (T)cached;
			if (!File.Exists(file)) return null;
			var img = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha);
			var pixels = new Color32[img.Width * img.Height];
			for (int y = 0; y < img.Height; y++)
				for (int x = 0; x < img.Width; x++) {
					int s = ((img.Height - 1 - y) * img.Width + x) * 4;
					pixels[y * img.Width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
				}
			var tex = new Texture2D(img.Width, img.Height) { name = Path.GetFileName(path) };
			tex.SetPixels32(pixels);
			loaded[file] = tex;
			return (T)(Object)tex;
		}

		public static void UnloadAsset(Object assetToUnload) {
			foreach (var p in loaded)
				if (ReferenceEquals(p.Value, assetToUnload)) {
					loaded.Remove(p.Key);
					break;
				}
		}
	}
}
