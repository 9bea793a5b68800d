using System.Windows.Forms;

namespace Certes.Windows.Forms
{
	/// <summary>
	/// Tool bar whose buttons are found by id; a button's id is held in its Tag.
	/// </summary>
	public class ToolBarEx : ToolBar
	{
		public void EnableToolBarButton(string id)
		{
			SetToolBarButtonEnabled(id, true);
		}

		public void DisableToolBarButton(string id)
		{
			SetToolBarButtonEnabled(id, false);
		}

		private void SetToolBarButtonEnabled(string id, bool enabled)
		{
			foreach (ToolBarButton button in Buttons)
			{
				if (id == button.Tag as string)
					button.Enabled = enabled;
			}
		}
	}
}
