// Stands in for Unity's UnityEngine.QualitySettings and SystemInfo (engine stand-in): a capable machine.
namespace UnityEngine {
	public static class QualitySettings {
		public static int GetQualityLevel() => 5;
	}

	public static class SystemInfo {
		public static int processorCount => System.Environment.ProcessorCount;
	}
}
