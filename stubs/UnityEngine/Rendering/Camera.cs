// Stands in for the engine's Camera and CameraClearFlags: settings kept, points projected with the camera's transform and lens.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
	}

	public sealed class Camera : Behaviour
	{
		static readonly List<Camera> made = new List<Camera>();

		public Camera()
		{
			lock (made)
			{
				made.Add(this);
			}
		}

		public float depth { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;

		/// <summary>The part of the screen it draws to, from 0 to 1.</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public float pixelWidth { get { return rect.width * (targetTexture != null ? targetTexture.width : Screen.width); } }
		public float pixelHeight { get { return rect.height * (targetTexture != null ? targetTexture.height : Screen.height); } }
		public float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }

		/// <summary>The enabled cameras in active objects.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> live = new List<Camera>();
				lock (made)
				{
					made.RemoveAll(c => c == null);
					foreach (Camera c in made)
					{
						if (c.enabled && c.gameObject.activeInHierarchy)
						{
							live.Add(c);
						}
					}
				}
				return live.ToArray();
			}
		}

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
				{
					if (c.gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		/// <summary>The camera rendering right now; nothing renders, so none.</summary>
		public static Camera current { get { return null; } }

		/// <summary>
		/// Draws nothing; in Unity this renders the camera's view at once.
		/// </summary>
		public void Render() { }

		public void CopyFrom(Camera other)
		{
			depth = other.depth;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			cullingMask = other.cullingMask;
			targetTexture = other.targetTexture;
			fieldOfView = other.fieldOfView;
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			rect = other.rect;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		// Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
		float HalfHeight { get { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0); } }
		float HalfWidth { get { return HalfHeight * aspect; } }

		/// <summary>x and y from 0 to 1 across the view, z the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			float scale = orthographic || local.z == 0f ? 1f : local.z;
			return new Vector3((local.x / (scale * HalfWidth) + 1f) * 0.5f, (local.y / (scale * HalfHeight) + 1f) * 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float scale = orthographic ? 1f : position.z;
			Vector3 local = new Vector3((position.x * 2f - 1f) * HalfWidth * scale, (position.y * 2f - 1f) * HalfHeight * scale, position.z);
			return transform.TransformPoint(local);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth + rect.x * Screen.width, v.y * pixelHeight + rect.y * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewport(position));
		}

		Vector3 ScreenToViewport(Vector3 position)
		{
			return new Vector3((position.x - rect.x * Screen.width) / pixelWidth, (position.y - rect.y * Screen.height) / pixelHeight, position.z);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			// A perspective ray starts at the camera's position, while Unity starts it on the near
			// clip plane.
			Vector3 origin = orthographic ? near : transform.position;
			Vector3 toward = orthographic ? transform.forward : near - origin;
			return new Ray(orthographic ? near : origin, toward);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewport(position));
		}
	}
}
