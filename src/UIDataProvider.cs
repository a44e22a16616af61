/*
 * Base data provider component whose getData returns null unless a subclass overrides it.
 */
using UnityEngine;

// UIDataProvider
public class UIDataProvider : MonoBehaviour, IDataProvider {
	public virtual object[] getData(params object[] parameters) {
		return null;
	}
}
