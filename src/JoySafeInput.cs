/*
 * Equality comparers for JoyNum, JoyAxis, JoyButton, JoyKey and KeyCode that compare with == and
 * hash by the value cast to int, for passing to dictionaries or sets keyed by these types.
 */
using System.Collections.Generic;

using UnityEngine;

public struct JoyNumComparer : IEqualityComparer<JoyNum>
{
	public bool Equals(JoyNum x, JoyNum y) {
		return x == y;
	}

	public int GetHashCode(JoyNum obj) {
		return (int)obj;
	}
}

public struct JoyAxisComparer : IEqualityComparer<JoyAxis>
{
	public bool Equals(JoyAxis x, JoyAxis y) {
		return x == y;
	}

	public int GetHashCode(JoyAxis obj) {
		return (int)obj;
	}
}

public struct JoyButtonComparer : IEqualityComparer<JoyButton>
{
	public bool Equals(JoyButton x, JoyButton y) {
		return x == y;
	}

	public int GetHashCode(JoyButton obj) {
		return (int)obj;
	}
}

public struct JoyKeyComparer : IEqualityComparer<JoyKey>
{
	public bool Equals(JoyKey x, JoyKey y) {
		return x == y;
	}

	public int GetHashCode(JoyKey obj) {
		return (int)obj;
	}
}

public struct KeyCodeComparer : IEqualityComparer<KeyCode>
{
	public bool Equals(KeyCode x, KeyCode y) {
		return x == y;
	}

	public int GetHashCode(KeyCode obj) {
		// KeyCode is Unity's key enum, so each key hashes to its own numeric code.
		return (int)obj;
	}
}
