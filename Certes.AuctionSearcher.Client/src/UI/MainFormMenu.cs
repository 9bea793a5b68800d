using System.Collections;
using System.Resources;
using System.Windows.Forms;

using Certes.AuctionSearcher.Client.ResX;

namespace Certes.AuctionSearcher.Client.UI
{
	/// <summary>
	/// The main form's menu bar: one top menu per MainFormMenuMenuBar member, items found by id and
	/// kept in the order of their positions.
	/// </summary>
	public class MainFormMenu : MainMenu
	{
		private Hashtable _items = new Hashtable();
		private Hashtable _positions = new Hashtable();
		private ResourceManager _rmIntlResources = ResourceLoader.IntlResources;

		public MainFormMenu()
		{
			foreach (string bar in new string[] { "File", "Edit", "View", "Data", "Tools", "Window", "Help" })
			{
				MenuItem top = new MenuItem(_rmIntlResources.GetString("MainFormMenu." + bar));
				KeepCopiesInStep(top);
				MenuItems.Add(top);
			}
		}

		/// <summary>
		/// Mono shows a copy of this menu while an MDI child is maximized; the copy keeps the Popup handlers
		/// but not later Enabled changes, so a copied submenu takes the Enabled state of this one as it opens.
		/// </summary>
		private void KeepCopiesInStep(MenuItem item)
		{
			item.Popup += delegate(object sender, System.EventArgs e)
			{
				Menu.MenuItemCollection shown = ((MenuItem)sender).MenuItems;
				for (int index = 0; index < item.MenuItems.Count && index < shown.Count; index++)
				{
					shown[index].Enabled = item.MenuItems[index].Enabled;
				}
			};
		}

		/// <summary>
		/// Inserts the item after every item of its top menu whose position is not higher.
		/// </summary>
		public void AddMenuItem(MenuItem item, string id, MainFormMenuMenuBar bar, int position)
		{
			Menu.MenuItemCollection items = GetTopMenuItem(bar).MenuItems;
			int index = 0;
			while (index < items.Count && (int)_positions[items[index]] <= position)
			{
				index++;
			}
			items.Add(index, item);
			_positions[item] = position;
			KeepCopiesInStep(item);
			_items[id] = item;
		}

		public void EnableMenuItem(string id)
		{
			GetMenuItem(id).Enabled = true;
		}

		public void DisableMenuItem(string id)
		{
			GetMenuItem(id).Enabled = false;
		}

		public MenuItem GetMenuItem(string id)
		{
			return (MenuItem)_items[id];
		}

		public MenuItem GetTopMenuItem(MainFormMenuMenuBar bar)
		{
			return MenuItems[(int)bar];
		}
	}
}
