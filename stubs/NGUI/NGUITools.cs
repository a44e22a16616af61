// Stands in for NGUI's NGUITools.
using System.Collections.Generic;
using UnityEngine;

// Adding children under a parent, activating hierarchies, widget colliders and small helpers.
public static class NGUITools
{
	// A new empty child at the parent's origin, on the parent's layer.
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	// A copy of the prefab as a child at the parent's origin, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null)
			Attach(parent, go);
		return go;
	}

	// A new child carrying a component of type T, named after the type (without a leading "UI").
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		string name = typeof(T).Name;
		if (name.StartsWith("UI") && name.Length > 2)
			name = name.Substring(2);
		go.name = name;
		return go.AddComponent<T>();
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null)
			return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	// A new UI hierarchy: a root with UIRoot and UIPanel, and a child camera with UICamera. Returns the panel.
	public static UIPanel CreateUI(bool advanced3D)
	{
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		UIPanel panel = root.AddComponent<UIPanel>();
		GameObject camGo = AddChild(root);
		camGo.name = "Camera";
		Camera cam = camGo.AddComponent<Camera>();
		cam.orthographic = !advanced3D;
		camGo.AddComponent<UICamera>();
		return panel;
	}

	// Adds (or resizes) a box collider that covers the widgets of the object.
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null)
			return null;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null)
		{
			if (go.GetComponent<Collider>() != null)
				return null;
			box = go.AddComponent<BoxCollider>();
		}
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
		return box;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
			go.SetActive(state);
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i)
			SetActive(t.GetChild(i).gameObject, state);
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}

	public static T[] FindActive<T>() where T : Component
	{
		List<T> list = new List<T>();
		foreach (Object o in Object.FindObjectsOfType(typeof(T)))
		{
			T comp = o as T;
			if (comp != null)
				list.Add(comp);
		}
		return list.ToArray();
	}

	// Colour from hex digits at the offset: "RRGGBB" (opaque).
	public static Color ParseColor(string text, int offset)
	{
		int r = (HexToDecimal(text[offset]) << 4) | HexToDecimal(text[offset + 1]);
		int g = (HexToDecimal(text[offset + 2]) << 4) | HexToDecimal(text[offset + 3]);
		int b = (HexToDecimal(text[offset + 4]) << 4) | HexToDecimal(text[offset + 5]);
		const float f = 1f / 255f;
		return new Color(f * r, f * g, f * b);
	}

	static int HexToDecimal(char ch)
	{
		if (ch >= '0' && ch <= '9') return ch - '0';
		if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
		if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
		return 0xF;
	}

	static AudioListener mListener;

	// Plays a clip once through an audio source on the scene's listener (made on the main camera if none exists).
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		if (clip == null || volume <= 0.01f)
			return null;
		if (mListener == null || !mListener.enabled || !mListener.gameObject.activeInHierarchy)
		{
			mListener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
			if (mListener == null)
			{
				Camera cam = Camera.main;
				if (cam == null)
					return null;
				mListener = cam.gameObject.AddComponent<AudioListener>();
			}
		}
		AudioSource source = mListener.GetComponent<AudioSource>();
		if (source == null)
			source = mListener.gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		return source;
	}

	// A random integer in [min, max], both bounds included.
	public static int RandomRange(int min, int max)
	{
		if (min == max)
			return min;
		return Random.Range(min, max + 1);
	}
}
