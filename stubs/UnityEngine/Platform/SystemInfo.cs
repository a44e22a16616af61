// Stands in for the engine's SystemInfo and DeviceType: facts about this machine.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop,
	}

	public sealed class SystemInfo
	{
		static string uniqueId;

		/// <summary>A hex id, the same on every run on this machine.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (uniqueId == null)
				{
					string seed = Environment.MachineName + "/" + Environment.UserName;
					try
					{
						if (File.Exists("/etc/machine-id"))
						{
							seed = File.ReadAllText("/etc/machine-id").Trim();
						}
					}
					catch (IOException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
					uniqueId = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
				}
				return uniqueId;
			}
		}

		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "PC"; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		/// <summary>
		/// Graphics values here are fixed, with no device queried; Unity reports the real graphics
		/// device.
		/// </summary>
		public static int graphicsMemorySize { get { return 0; } }
		public static string graphicsDeviceName { get { return "None"; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "None"; } }
		public static int graphicsShaderLevel { get { return 0; } }
		public static int graphicsPixelFillrate { get { return -1; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool supportsImageEffects { get { return true; } }
		public static bool supportsVertexPrograms { get { return true; } }

		/// <summary>
		/// Ignores format and answers true; Unity answers for each format the device supports.
		/// </summary>
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
	}
}
