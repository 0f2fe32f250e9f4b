using System.Collections.Generic;
using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// Screen resolution and fullscreen changes, and the orthographic size that keeps the
	/// camera's view as wide as at the minimum resolution.
	/// </summary>
	public class ResolutionHelper : MonoBehaviour, IDebugDrawable
	{
		/// <summary>
		/// The camera whose size is set; Camera.main when empty.
		/// </summary>
		[SerializeField]
		private Camera targetCamera;

		/// <summary>
		/// The smallest resolution offered, and the one the camera size is based on.
		/// </summary>
		[SerializeField]
		public int minResolutionWidth = 1280;
		[SerializeField]
		public int minResolutionHeight = 720;

		/// <summary>
		/// Orthographic size at the minimum resolution.
		/// </summary>
		[SerializeField]
		private float baseCameraSize = 5f;

		private List<Vector2Int> adjustSupportedResolutions = new List<Vector2Int>();

		/// <summary>
		/// Collects the screen's resolutions that are at least the minimum, each size once.
		/// </summary>
		public void Init()
		{
			this.adjustSupportedResolutions.Clear();
			foreach (Resolution resolution in Screen.resolutions)
			{
				Vector2Int size = new Vector2Int(resolution.width, resolution.height);
				if (size.x >= this.minResolutionWidth && size.y >= this.minResolutionHeight
					&& !this.adjustSupportedResolutions.Contains(size))
				{
					this.adjustSupportedResolutions.Add(size);
				}
			}
			Debug.LogFormat("[ResolutionHelper] Init Done, supported[{0}]", this.adjustSupportedResolutions.Count);
		}

		public List<Vector2Int> GetAdjustSupportedResolutions()
		{
			return this.adjustSupportedResolutions;
		}

		/// <summary>
		/// The current screen size, raised to the minimum where it is smaller.
		/// </summary>
		public Vector2Int GetCurrentAdjustResolution()
		{
			return new Vector2Int(Mathf.Max(Screen.width, this.minResolutionWidth), Mathf.Max(Screen.height, this.minResolutionHeight));
		}

		/// <summary>
		/// Keeps the fullscreen setting. The camera size is set for the new size at once, since
		/// Screen.width and height change only on the next frame.
		/// </summary>
		public void SetResolution(int width, int height)
		{
			Screen.SetResolution(width, height, Screen.fullScreen);
			this.ResetPixelPerfectCameraSize(width, height);
		}

		public void SetFullscreen(bool isFullscreen)
		{
			Screen.fullScreen = isFullscreen;
		}

		/// <summary>
		/// Current screen width over the minimum width, e.g. 1.5 at 1920 wide.
		/// </summary>
		public float GetCurrentResolutionRate()
		{
			return (float)Screen.width / this.minResolutionWidth;
		}

		/// <summary>
		/// The orthographic size that shows the same world width as the minimum resolution, so a
		/// taller screen shows more height: 5 at 16:9 gives 5.56 at 16:10.
		/// </summary>
		public float GetPixelPerfectCameraSizeByWidht(int width, int height)
		{
			float baseAspect = (float)this.minResolutionWidth / this.minResolutionHeight;
			float aspect = (float)width / height;
			return this.baseCameraSize * baseAspect / aspect;
		}

		public void ResetPixelPerfectCameraSizeByCurrentResolution()
		{
			this.ResetPixelPerfectCameraSize(Screen.width, Screen.height);
		}

		private void ResetPixelPerfectCameraSize(int width, int height)
		{
			Camera cam = this.targetCamera != null ? this.targetCamera : Camera.main;
			if (cam == null)
			{
				Debug.LogWarning("[ResolutionHelper] no camera to resize");
				return;
			}
			cam.orthographicSize = this.GetPixelPerfectCameraSizeByWidht(width, height);
		}

		#region IDebugDrawable
		string IDebugDrawable.tab { get { return "Resolution"; } }

		void IDebugDrawable.DrawStaticInfomation()
		{
		}

		/// <summary>
		/// Returns true when a resolution button was pressed.
		/// </summary>
		bool IDebugDrawable.DrawDebugContent()
		{
			GUILayout.Label($"Screen[{Screen.width}x{Screen.height}], Rate[{this.GetCurrentResolutionRate()}]");
			foreach (Vector2Int size in this.adjustSupportedResolutions)
			{
				if (GUILayout.Button($"{size.x} x {size.y}"))
				{
					this.SetResolution(size.x, size.y);
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
