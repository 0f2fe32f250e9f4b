using UnityEngine;

namespace DrabeVan
{
	public static class GizmoHelper
	{
		/// <summary>
		/// Draws a text label at a world position in the Scene view; white when no color is
		/// given. Labels are an editor feature, so outside the editor nothing is drawn.
		/// </summary>
		public static void DrawLabel(string text, Vector3 position, int size, Color? color = null)
		{
#if UNITY_EDITOR
			GUIStyle style = new GUIStyle();
			style.fontSize = size;
			style.normal.textColor = color ?? Color.white;
			UnityEditor.Handles.Label(position, text, style);
#endif
		}
	}
}
