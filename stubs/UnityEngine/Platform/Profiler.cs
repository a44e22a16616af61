// Stands in for the engine's Profiler: memory sizes read from the managed heap.
using System;

namespace UnityEngine
{
	public sealed class Profiler
	{
		public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }

		/// <summary>Engine objects hold no native memory here; pixel and sample data are counted where kept.</summary>
		public static int GetRuntimeMemorySize(Object o)
		{
			Texture2D texture = o as Texture2D;
			if (texture != null)
			{
				return texture.width * texture.height * 4;
			}
			return 0;
		}

		public static uint GetTotalAllocatedMemory() { return usedHeapSize; }
		public static uint GetTotalReservedMemory() { return (uint)Math.Min(GC.GetGCMemoryInfo().HeapSizeBytes, uint.MaxValue); }
		public static uint GetMonoUsedSize() { return usedHeapSize; }
		public static uint GetMonoHeapSize() { return GetTotalReservedMemory(); }
	}
}
