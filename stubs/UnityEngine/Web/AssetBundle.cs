// Stands in for the engine's AssetBundle and AssetBundleRequest: real bundles can't be read here, so a bundle keeps its bytes and the assets put in it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		AssetBundle(byte[] bytes)
		{
			this.bytes = bytes ?? new byte[0];
			name = string.Empty;
		}

		/// <summary>The bundle's raw bytes.</summary>
		public byte[] bytes { get; private set; }

		public Object mainAsset { get; set; }

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			return new AssetBundle(binary);
		}

		/// <summary>Puts an asset in the bundle under its name (a host or test fills bundles this way).</summary>
		public void Add(string assetName, Object asset)
		{
			assets[assetName] = asset;
		}

		public Object Load(string name)
		{
			Object asset;
			return assets.TryGetValue(name, out asset) ? asset : null;
		}

		public Object Load(string name, Type type)
		{
			Object asset = Load(name);
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			return new AssetBundleRequest(Load(name, type));
		}

		public Object[] LoadAll()
		{
			return new List<Object>(assets.Values).ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object asset in assets.Values)
				{
					if (asset != null)
					{
						DestroyImmediate(asset, true);
					}
				}
			}
			assets.Clear();
			mainAsset = null;
		}
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest(Object asset)
		{
			this.asset = asset;
			m_IsDone = true;
		}

		public Object asset { get; private set; }
	}
}
