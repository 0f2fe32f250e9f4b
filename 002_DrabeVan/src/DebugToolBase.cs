using System.Collections.Generic;
using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// In-game debug window. Registered drawers each get a tab: while the window is shown, every
	/// drawer's static information is drawn first, then the content of the selected tab. The
	/// toggle key works only in builds with DEBUG_TOOLS.
	/// </summary>
	public abstract class DebugToolBase : MonoBehaviour, IDebugDrawable
	{
		[SerializeField]
		private KeyCode toggleKey = KeyCode.F1;

		protected bool showWindow = false;

		private readonly List<IDebugDrawable> drawers = new List<IDebugDrawable>();
		private int selectedTab = 0;

		public void RegisterDebugDrawer(IDebugDrawable drawer)
		{
			if (!this.drawers.Contains(drawer))
			{
				this.drawers.Add(drawer);
			}
		}

		public void UnregisterDebugDrawer(IDebugDrawable drawer)
		{
			this.drawers.Remove(drawer);
		}

		protected virtual void Update()
		{
#if DEBUG_TOOLS
			if (Input.GetKeyDown(this.toggleKey))
			{
				this.showWindow = !this.showWindow;
			}
#endif
		}

		private void OnGUI()
		{
			if (!this.showWindow)
			{
				return;
			}

			foreach (IDebugDrawable drawer in this.drawers)
			{
				drawer.DrawStaticInfomation();
			}

			if (this.drawers.Count == 0)
			{
				return;
			}

			GUILayout.BeginHorizontal();
			for (int i = 0; i < this.drawers.Count; i++)
			{
				if (GUILayout.Button(this.drawers[i].tab))
				{
					this.selectedTab = i;
				}
			}
			GUILayout.EndHorizontal();

			// A drawer that reports an action closes the window, so the game can be seen.
			this.selectedTab = Mathf.Clamp(this.selectedTab, 0, this.drawers.Count - 1);
			if (this.drawers[this.selectedTab].DrawDebugContent())
			{
				this.showWindow = false;
			}
		}

		protected virtual void DrawStaticInfomation()
		{
		}

		/// <summary>
		/// Returns true when an action was taken.
		/// </summary>
		protected virtual bool DrawDebugContent()
		{
			return false;
		}

		#region IDebugDrawable
		string IDebugDrawable.tab { get { return "Debug"; } }

		void IDebugDrawable.DrawStaticInfomation()
		{
			this.DrawStaticInfomation();
		}

		bool IDebugDrawable.DrawDebugContent()
		{
			return this.DrawDebugContent();
		}
		#endregion
	}
}
