/*
 * Wraps a SearchCommand in a ListView row and sets the row text from the item type. Searches and
 * folders show the command's name, or a localized unnamed label when the command or its name is
 * null, while default and root entries show fixed localized labels.
 */
using System.Data;
using System.Windows.Forms;
using System.Resources;

using Certes.Diagnostics;
using Certes.AuctionSearcher.Client.Net.eBay;
using Certes.AuctionSearcher.Client.ResX;

namespace Certes.AuctionSearcher.Client.UI
{
  /// <summary>
  /// List view item representing a search, folder, default or root entry.
  /// </summary>
  public class SearchListItem : ListViewItem
  {
    #region Fields

    private SearchListViewItemType _type;
    private SearchCommand _searchCommand;
    private ResourceManager _rmResources;
    private ResourceManager _rmIntlResources;

    #endregion Fields

    #region Properties

    public SearchCommand SearchCommand
    {
      get
        {
          return(_searchCommand);
        }
        set
        {
          // Replacing the command later does not change Text, which is set only in the
          // constructor.
          _searchCommand = value;
        }
    }

    /// <summary>
    /// Fixed at construction, since there is no setter.
    /// </summary>
    public SearchListViewItemType ItemType { get { return(_type);} }
    #endregion Properties

    #region Constructors

    public SearchListItem(SearchCommand command, SearchListViewItemType type)
    {
      _rmResources = ResourceLoader.Resources;
      _rmIntlResources = ResourceLoader.IntlResources;

      _type = type;
      _searchCommand = command;
      switch(type)
      {
        case(SearchListViewItemType.Search):
        case(SearchListViewItemType.Folder):
          // The command may be null, so it is checked before its name is read.
          if(command != null)
          {
            Text = (command.Name != null) ? command.Name : _rmIntlResources.GetString("SearchListItem.UnnamedItemText");
          }
          else
          {
            Text = _rmIntlResources.GetString("SearchListItem.UnnamedItemText");
          }
          break;
        case(SearchListViewItemType.Default):
          Text = _rmIntlResources.GetString("SearchListItem.DefaultItemText");          
          break;
        case(SearchListViewItemType.Root):
          Text = _rmIntlResources.GetString("SearchListItem.RootItemText");          
          break;
        // Any other item type gets the default label.
        default:
          Text = _rmIntlResources.GetString("SearchListItem.DefaultItemText");          
          break;
      }
    }
    #endregion Constructors
  }
}
