/*
 * Unity helpers: a coroutine wrapper that captures a typed result or an exception, GameObject
 * lifetime and scene checks, early-exit iteration over key/value sequences, and camera layer
 * hiding.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace QualeZa.Extensions {
	public static class CommonExt {
		/// <summary>
		/// The wrapper's routine runs on obj; Value holds default(T) until the inner routine yields
		/// a T, and rethrows any exception the inner routine threw.
		/// </summary>
		public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour obj, IEnumerator coroutine) {
			var wrapper = new Coroutine<T>();
			wrapper.coroutine = obj.StartCoroutine(wrapper.InternalRoutine(coroutine));
			return wrapper;
		}

		// usage ref. http://stackoverflow.com/a/1762106

		public static bool IsDestroyed(this GameObject gameObj) {
			// Unity's overloaded bool test is false for destroyed objects, while ReferenceEquals
			// separates those from a real null, so a null reference returns false unless quitting.
			return CDaemon.isQuitting || (!gameObj && !ReferenceEquals(gameObj, null)); // end of last frame or scene changing.
		}

		public static bool IsInScene(this GameObject gameObj) {
			// prefab 상태에서 activate상태를 체크한다거나 transform을 질의하면 오류가 나는 버그 존재
			
			// gameObj.activeInHierarchy returns false when any parent is inactive, but can't test whether the root is active :(
			var root = gameObj.transform.root.gameObject;
			
			// if the active flag is true, we're active. Unity treats GO's as inactive but parents are all active.
			if(root.activeInHierarchy) return true;
			
			// if the root is marked as active but not active in the hierarchy, it's not in the scene.
			if(root.activeSelf) return false;
			
			// if the root is not marked as active, we need to test whether that root is active by temporarily marking it as active  
			root.SetActive(true);
			
			// now it'll read the in-scene status. We have to do this after making it active, because if the root isn't in the scene,
			// it won't recognize its own active-ness!
			var inScene = root.activeInHierarchy;
			
			// restore the flag.
			root.SetActive(false);
			
			// return the result.
			return inScene;
		}

		public static void ForEach<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> dict
		                                         , Func<KeyValuePair<TKey, TValue>, bool> action) {
			if(dict == null || action == null) return;
			
			// Iteration stops at the first false returned by action, or at the end of the
			// sequence.
			using(var e = dict.GetEnumerator()) while(e.MoveNext() && action(e.Current)) continue;
		}

		public static void ForEach<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> dict
		                                         , Action<KeyValuePair<TKey, TValue>> action) {
			if(dict == null || action == null) return;

			// Wrapping the action in a function that always returns true visits every pair.
			dict.ForEach(x => {
				action(x);
				return true;
			});
		}

		// Stops the camera from drawing the named layer.
		public static void LayerCullingHide(this Camera cam, string layerName) {
			int layer = LayerMask.NameToLayer(layerName);
			// NameToLayer gives -1 for an unknown name, which leaves the mask unchanged; for layer
			// 8 the bit 256 is cleared.
			if(layer >= 0) cam.cullingMask &= ~(1 << layer);
		}
	}

	public class Coroutine<T> {
		public T Value {
			get {
				if(this.e != null) throw e;
				return returnVal;
			}
		}

		public UnityEngine.Coroutine coroutine;
		T returnVal;
		Exception e;

		public IEnumerator InternalRoutine(IEnumerator coroutine) {
			while(true) {
				try {if(coroutine.MoveNext() == false) break;}
				catch(Exception e) {
					this.e = e;
					break;
				}
			
				var yielded = coroutine.Current;

				// 콜백의 리턴 : 다른 코루틴을 돌리면, 그것이 닫힌 후에 this를 닫는다.
				// 그 와중에 this를 강제로 닫으면 내부 코루틴의 값을 제대로 받아갈 수 없다.
				if(yielded != null && yielded.GetType() == typeof(T)) {
					returnVal = (T)yielded;
					yield break;
				}

				yield return coroutine.Current;
			}
		}
	}
}
