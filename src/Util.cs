/*
 * Static Unity helpers: a shared white pixel texture, swapping, lenient casting and enum parsing,
 * unescaping backslash sequences, clipboard access through reflection, frustum visibility tests,
 * and full-screen movie playback with a stop callback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

public class Util {
	static System.Reflection.PropertyInfo clipBoardProperty = typeof(GUIUtility).GetProperty("systemCopyBuffer", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
	public static Texture2D pixel {
		get {
			if(!_pixel) {
				// HideAndDontSave keeps the texture out of scenes and saves; the Unity null test
				// above recreates it if it was destroyed.
				_pixel = new Texture2D(1, 1, TextureFormat.ARGB32, false) {name = "pixel", hideFlags = HideFlags.HideAndDontSave};
				_pixel.SetPixels(new[] {Color.white});
				// Apply's second argument drops the CPU copy, so the texture can no longer be read
				// or changed with SetPixels.
				_pixel.Apply(false, true);
			}
			return _pixel;
		}
	}

	static Texture2D _pixel;

	public static void Swap<T>(ref T my, ref T other) {
		var tmp = my;
		my = other;
		other = tmp;
	}

	public static T Cast<T>(object obj) {
		// Null becomes an empty string only when T is string; any failed conversion returns
		// default(T), e.g. Cast<int>("12") gives 12 and Cast<int>("x") gives 0.
		obj = obj == null && typeof(T) == typeof(string) ? string.Empty : obj;
		try {return (T)Convert.ChangeType(obj, typeof(T));}
		catch {return default(T);}
	}

	public static T ParseEnum<T>(string value) {
		// Name matching ignores case; an unknown name throws.
		return (T)Enum.Parse(typeof(T), value, true);
	}
	
	public static string UnicodeToString(string unicode)  
	{  
		var dst = new System.Text.StringBuilder();  

		var reader = new System.IO.StringReader(unicode);
		while(reader.Peek() != -1)
		{
			var c = Convert.ToChar(reader.Read());
			
			switch (c)  
			{  
			case '\\' :  
				if (reader.Peek() == -1) break;//末尾

				c = Convert.ToChar(reader.Read());
				switch (c)  
				{  
				case '"' :  
				case '\\' :  
					dst.Append(c);  
					break;  
				case 'b' :  
					dst.Append('\b');  
					break;  
				case 'f' :  
					dst.Append('\f');  
					break;  
				case 'n' :  
					dst.Append('\n');  
					break;  
				case 'r' :  
					dst.Append('\r');  
					break;  
				case 't' :  
					dst.Append('\t');  
					break;  
				case 'u' :  
					var sb = new System.Text.StringBuilder();  
					for( var i = 0; i < 4; i++ ) {  
						if (reader.Peek() == -1) break;
						sb.Append(Convert.ToChar(reader.Read()));
					}  

					if (sb.Length == 4) {
						dst.Append( (char)Convert.ToInt32(sb.ToString(), 16) );  
					} else {
						dst.Append("\\u").Append(sb);
						Debug.LogError(string.Format("invalid unicode entity: \"\\u{0}\"", sb));
					}
					break;  
				default:  
					dst.Append('\\').Append(c);  
					break;  
				}
				break;
			default:  
				dst.Append(c);  
				break;  
			}
		}
		
		return dst.ToString();  
	}
	
	public static string clipBoard {
		// Goes through the reflected systemCopyBuffer property, which is static, hence the null
		// target.
		get { return (string)clipBoardProperty.GetValue(null, null); }
		set { clipBoardProperty.SetValue(null, value, null); }
	}

	public static bool IsVisibleFrom(Bounds bounds, Camera camera, float expand = 0) {
		var planes = GeometryUtility.CalculateFrustumPlanes(camera);
		// Bounds is a struct, so Expand alters only this copy; it grows the size by expand, half
		// on each side.
		bounds.Expand(expand);
		return GeometryUtility.TestPlanesAABB(planes, bounds);
	}

	public static bool IsVisibleFrom(Renderer renderer, Camera camera, float expand = 0) {
		return IsVisibleFrom(renderer.bounds, camera, expand);
	}

	public static void PlayMovie(string path, System.Action onStop = null, Color? bgColor = null
	                               , FullScreenMovieControlMode controlMode = FullScreenMovieControlMode.CancelOnInput
	                               , FullScreenMovieScalingMode scalingMode = FullScreenMovieScalingMode.AspectFit) {
		if(Application.isMobilePlatform == true) {
			if(onStop != null) {
				var play = true;
				// play follows the latest pause flag, so onStop runs once a pause notification
				// with false arrives, after the listener has been removed.
				System.Action<bool> onApplicationPause = appPause => play = appPause;
				CDaemon.onApplicationPause += onApplicationPause;
				CDaemon.UntilCall(() => !play, () => {
					CDaemon.onApplicationPause -= onApplicationPause;
					onStop();
				});
			}

			Handheld.PlayFullScreenMovie(path, bgColor ?? Color.black, controlMode, scalingMode);
		} else {
			CDaemon<CDaemon>.Instance.StartCoroutine(_PlayMovie(path, onStop, bgColor ?? Color.black, controlMode, scalingMode));
		}
	}

	static IEnumerator _PlayMovie(string path, System.Action onStop, Color bgColor
	                              , FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) {
		yield break;
	}
}
