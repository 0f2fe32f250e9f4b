/*
 * A Graphic that ignores material and vertex dirty marks and builds an empty mesh, so it draws
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;


namespace DrabeVan
{
	public class NonDrawingGraphic: Graphic
	{
		public override void SetMaterialDirty() {}
		public override void SetVerticesDirty()  {}
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear ();
		}
	}
}
