using UnityEngine;
using System.IO;
using System;

public class ReadAssetFile {
	private static AndroidJavaObject _jo;

	/// <summary>
	/// When false, the obb is read through a WWW jar:file URL instead of the plugin.
	/// </summary>
	public static bool isLoadFromFile = true; // if you want to use downloadLoad mode, set false;

	/// <summary>
	/// Bundles are stored under the MD5 of assetName plus ".bytes". It tries the app's assets
	/// first. When dataPath is an .obb expansion file, the obb lookup runs as well, and its result
	/// is what gets returned when it has one.
	/// </summary>
	public static AssetBundle GetRawFromStreamingAssets(string assetName) {
		AssetBundle ret = null;
		byte[] data = null;
		string hash = GLib.GUtMd5.GetMD5Hash (assetName);
		if (Debug.isDebugBuild) {
			Debug.Log ("GetRawFromStreamingAssets -> " + assetName + " hash " + hash);
		}
		hash += ".bytes";

		// load from compressed file
		if (_jo == null) {
			// The plugin object is created once and reused by later calls.
			_jo = new AndroidJavaObject ("com.QualeZa.Tools.ReadAssetFile");
		}
		if (_jo == null) {
			Debug.LogError ("failed to load ReadAssetFile plugin.");
			return null;
		}

		if (_jo.Call<bool> ("IsExist", hash) == true) {
			if (Debug.isDebugBuild) {
				Debug.Log ("-> File exist, LoadFromAsset : " + assetName + " hash " + hash);
			}
			data = _jo.Call<byte[]> ("Load", hash);

			if (Debug.isDebugBuild) {
				Debug.Log ("-> data length = " + (data == null ? 0 : data.Length));
			}

			if (data == null || data.Length == 0) {
				if (Debug.isDebugBuild) {
					Debug.LogWarning ("Failed to load streaming asset => " + assetName + " hash " + hash);
				}
				return null;
			}

			ret = AssetBundle.CreateFromMemoryImmediate (data);
		}

		if (Application.dataPath.Contains (".obb") == true) {
			if (Debug.isDebugBuild) {
				Debug.Log ("LoadFromObb -> " + assetName + " hash " + hash);
			}

			if (isLoadFromFile == true) {
				data = _jo.Call<byte[]> ("LoadFromObb", Application.dataPath, hash);
			} else {
				Debug.Log("file Path: jar:file://" + Application.dataPath + "!/assets/" + hash);
				WWW downloadFile = new WWW("jar:file://" + Application.dataPath + "!/assets/" + hash);
				// Spins on the calling thread until the read finishes, so the frame blocks for the
				// whole load.
				while(!downloadFile.isDone) {}

				if(string.IsNullOrEmpty(downloadFile.error)) {
					Debug.Log("Download Asset Successfully");
					if (ret != null) {
						ret.Unload (false);
					}
					return AssetBundle.CreateFromMemoryImmediate(downloadFile.bytes);
				} else {
					Debug.LogError("Unable to open the asset bundle : " + downloadFile.error);
					return ret;
				}
			}

			if (Debug.isDebugBuild) {
				Debug.Log ("-> data length = " + (data == null ? 0 : data.Length));
			}

			if (data == null || data.Length == 0) {
				if (Debug.isDebugBuild) {
					Debug.LogWarning ("Failed to load streaming asset => " + assetName + " hash " + hash);
				}
				return ret;
			}

			if (ret != null) {
				ret.Unload (false);
			}
			ret = AssetBundle.CreateFromMemoryImmediate (data);
		}

		return ret;
	}
}
