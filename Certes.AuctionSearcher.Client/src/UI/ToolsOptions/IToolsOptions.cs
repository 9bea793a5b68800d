namespace Certes.AuctionSearcher.Client.UI.ToolsOptions {
    /// <summary>
    /// Contract for one page of the tools options dialog.
    /// </summary>
    public interface IToolsOptions {
     	#region Properties
    	/// <summary>
    	/// Reports unsaved changes on this page.
    	/// </summary>
    	bool IsDirty {
    		get;
    	}

    	/// <summary>
    	/// This value specifically indicates the help topic value we need to display
    	/// when the user has clicked the help button - or pressed the F1 key with
    	/// a specific TabPage being highlighted.
    	/// </summary>
    	string HelpTopicToDisplay {
    		get;
    	}
    	#endregion	

    	#region Methods
    	/// <summary>
    	/// The bool result reports whether saving succeeded.
    	/// </summary>
    	bool SaveOptions();
    	bool LoadOptions();
    	/// <summary>
    	/// isFirstLoad lets the first load of defaults behave differently from later resets.
    	/// </summary>
    	bool LoadOptionDefaults(bool isFirstLoad);
    	void InitializeUI(); 
    	#endregion
    }
}
