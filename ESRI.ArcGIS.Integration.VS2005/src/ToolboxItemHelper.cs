namespace ESRI.ArcGIS.Integration.VS2005
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Drawing.Design;
  using System.Globalization;
  using System.IO;
  using System.Reflection;

  using Microsoft.VisualStudio;
  using Microsoft.VisualStudio.Shell;
  using Microsoft.VisualStudio.Shell.Interop;
  using Microsoft.VisualStudio.OLE.Interop;

  using System.Xml;

  /// <summary>
  /// Automatically initializes the ArcGIS toolbox based on a file convention.
  /// Extracts the ArcGIS installation location from the registry.  New files can be supported without rewriting the installer.
  /// </summary>
  internal class ToolboxItemHelper : IDisposable
  {

    /// <summary>
    /// Serves two roles: the prefix of every tab id this class stamps ("&lt;guid&gt;-&lt;tab
    /// name&gt;"), and the property key that marks the toolbox items it created. Tab cleanup and
    /// upgrade recognise both only through this exact string, so changing it leaves existing tabs
    /// and items in users' toolboxes unrecognised.
    /// </summary>
    private const string TabIdentifier = "{6311609C-1CF3-4ef6-A53B-19E531717E7C}";
    private const string ConfigSearchPattern = "ToolboxUtil.*.xml";
    private const string ControlQuery = "//ToolboxTabs/Tab/Control";
    private const string ControlCompany = "ESRI";

    readonly string DefaultTabName;
    readonly Version ArcgisVersion;
    readonly string ArcGISDotNetPath;

    /// <summary>
    /// Maps each tab name from the manifests to its items, in manifest order. It stays null until
    /// InitiateToolbox or UpgradeToolbox first reads the manifests, and becomes null again after
    /// Dispose, which forces a reread.
    /// </summary>
    private Dictionary<string, List<ToolboxItem>> m_tabControlsList;

    /// <summary>
    /// Constructor
    /// </summary>
    public ToolboxItemHelper()
    {
      //read the versioning info for ArcGIS
      ArcgisVersion = InstallConfiguration.ArcGISBuildNumber;

      //get the customizable tab name
      DefaultTabName = ArcGISIntegration.GetResourceString("ToolboxDefaultTabName");

      // determine ArcGIS Desktop installation path
      ArcGISDotNetPath = InstallConfiguration.ArcGISInstallDotNet(ArcGISProduct.Unknown);
    }

    /// <summary>
    /// Determines if the current machine has the corresponding SDK installed
    /// </summary>
    bool ValidSdkCheck(ArcGISProduct sdkProd)
    {
      // Desktop counts as present when its .NET install path is non-empty. Every other product
      // goes through the SDK check.
      return sdkProd == ArcGISProduct.Desktop ? !String.IsNullOrEmpty(InstallConfiguration.ArcGISInstallDotNet(sdkProd)) : InstallConfiguration.ArcGISSDKInstalled(sdkProd);
    }

    /// <summary>
    /// Attempts to use the 'configFilter' attribute defined for the control.  This enables '.NET IDE' and product specific configuration of the control.
    ///   For example, a control might want to react specially for a Developer Only application, yet behave normally (or not at all) for an Explorer only application.
    ///   The behavior is implemented on an interface inherited from 'Microsoft.VisualStudio.Shell.IConfigureToolboxItem'
    /// For example:
    ///<![CDATA[
    ///     <Tab name="Developer Controls" >
    ///       <Control name="ESRI.ArcGIS.Controls.DiffAndMerge" assembly="ArcGISDiffAndMergeLib,Version=b{0},Culture=neutral,PublicKeyToken=8fc3cc631e44ad86" 
    ///            configFilter="ESRI.ArcGIS.ADF.ArcGISDeveloper.ArcGISDeveloperSetupBase, ArcGISDeveloperSetup, Version=b{0}, Culture=neutral, PublicKeyToken=8fc3cc631e44ad86" />
    ///     </Tab>
    ///]]>
    /// The toolbox item itself can be inspected for relevant IDE information, potentially blocking or enabling based on configuration.
    /// The configFilter type must implement a default no-arg constructor.
    /// </summary>
    /// <param name="configFilter"></param>
    /// <param name="inItem"></param>
    void ConfigureToolboxItem(XmlAttribute configFilter, ToolboxItem inItem)
    {
      // Without a configFilter attribute the item is left as built.
      if (configFilter == null) return;

      //inspect the policy type
      try
      {
        // Any failure here is swallowed, so a bad filter never keeps the control out of the
        // toolbox. This covers a type that is not found, a constructor that throws, or a type
        // without IConfigureToolboxItem.
        string policyType = configFilter.Value;
        // This is an assembly-qualified name, resolved without throwing. A null result skips the
        // filter.
        Type policy = Type.GetType(policyType, false);
        if (policy != null)
        {
          ConstructorInfo constructorBase = policy.GetConstructor(Type.EmptyTypes);
          if (constructorBase != null)
          {
            IConfigureToolboxItem item = constructorBase.Invoke(null) as IConfigureToolboxItem;
            item.ConfigureToolboxItem(inItem);
          }
        }
      }
      catch { }
    }

    /// <summary>
    /// Populates the object 'm_tabControlsList' with all ArcGIS Controls in an XmlDocument
    /// </summary>
    /// <param name="controlDoc">The document to be searched</param>
    void GetArcGISControls(XmlDocument controlDoc)
    {

      // "//" matches Control elements anywhere under ToolboxTabs/Tab, so the ParentNode used below
      // is always the Tab element. An exception while walking these nodes ends processing of this
      // manifest, and controls already collected stay. Examples are a missing name or assembly
      // attribute, or a bad format string.
      XmlNodeList controlNodes = controlDoc.DocumentElement.SelectNodes(ControlQuery);

      foreach (XmlNode node in controlNodes)
      {
        //Check whether the sdk restricts inclusion for this control based on installed SDKs
        if (node.Attributes["specificSDKs"] != null)
        {
          bool validSdkDetected = false;
          // '|' and '&' are treated alike: the control is kept if any one listed product is
          // installed. Unknown names are ignored, and a list with none installed drops the
          // control.
          string[] sdkRestriction = node.Attributes["specificSDKs"].Value.Split(new char[] { '|', '&' });
          foreach (string sdk in sdkRestriction)
          {
            // IsDefined matches names case-sensitively, so a differently cased name is skipped
            // despite the case-insensitive Parse.
            if (Enum.IsDefined(typeof(ArcGISProduct), sdk))
            {
              ArcGISProduct sdkProd = (ArcGISProduct)Enum.Parse(typeof(ArcGISProduct), sdk, true);

              if (ValidSdkCheck(sdkProd))
              {
                validSdkDetected = true;
                break;
              }
            }
          }

          if (!validSdkDetected)
            continue;
        }

        Type controlType = null;
        string controlName = node.Attributes["name"].Value;
        string assemblyDesc = node.Attributes["assembly"].Value;

        //allow paramaterization of assembly files (using {0} for ArcGIS major.minor.build version)
        bool versionHolder = node.Attributes["versionKey"] != null;
        // {0} is filled only when a versionKey attribute is present (its value is not read) and
        // the build number is known. Otherwise the string is used verbatim, braces included.
        if (versionHolder && ArcgisVersion != null)
        {
          // Version.ToString supplies as many components as the version holds. Any other braces in
          // the string make Format throw.
          assemblyDesc = String.Format(assemblyDesc, ArcgisVersion);
        }

        // fast path (should be installed in GAC)
        controlType = Type.GetType(controlName + "," + assemblyDesc, false, true);

        // Fallback order: an explicit assemblyPath (install-relative first), else a recursive
        // search of the install folder for a DLL named after the assembly.
        if (controlType == null)
        {
          // error in determining install location
          if (node.Attributes["assemblyPath"] != null)
          {
            string assemblyPath = node.Attributes["assemblyPath"].Value;
            // A relative assemblyPath is tried under the install folder first, then as given.
            if (File.Exists(Path.Combine(ArcGISDotNetPath, assemblyPath)))
            {
              assemblyPath = Path.Combine(ArcGISDotNetPath, assemblyPath);
            }

            if (File.Exists(assemblyPath))
            {
              try
              {
                AssemblyName testName = AssemblyName.GetAssemblyName(assemblyPath);
                Assembly asm = Assembly.Load(testName);
                controlType = asm.GetType(controlName, false, true);
              }
              catch { }
            }
          }
          else
          {
            // default to searching for 'control' in assembly matching name
            // default to dev-machine-only detection
            string[] assemParts = assemblyDesc.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // An empty or comma-only assembly string leaves nothing to search for, so the control
            // is dropped.
            if (assemParts.Length > 0)
            {
              // For example, "ArcGISDiffAndMergeLib,Version=...,Culture=neutral" gives
              // "ArcGISDiffAndMergeLib.dll".
              string dllName = assemParts[0].Trim() + ".dll"; // may be redundant, but just to be sure

              // Every subfolder is searched. The first file whose type resolves wins, and files
              // that fail to load are skipped.
              string[] files = Directory.GetFiles(ArcGISDotNetPath, dllName, SearchOption.AllDirectories);
              foreach (string file in files)
              {
                try
                {
                  //load the assembly without locking the file
                  AssemblyName testName = AssemblyName.GetAssemblyName(file);
                  Assembly asm = Assembly.Load(testName);

                  controlType = asm.GetType(controlName, false, true);
                  if (controlType != null)
                    break;
                }
                catch { }
              }
            }
          }
        }


        //control has been instantiated - add it to the toolbox...
        if (controlType != null)
        {
          //hooking up DesignerCategory attribute to categorize a type to toolboxcategory
          AttributeCollection attrs = TypeDescriptor.GetAttributes(controlType);
          //.NET IDE will treat a type with no toolboxitemattribute as an implict 'Default' ToolboxItemAttribute
          //hence setting this to None will cause the AttributeProvider based registration to ignore the dll
          ToolboxItemAttribute tbia = attrs[typeof(ToolboxItemAttribute)] as ToolboxItemAttribute;
          ToolboxItem toolboxItem = null;

          // A missing attribute or ToolboxItemAttribute.None keeps the control out. The default
          // attribute gets a plain ToolboxItem, and any other attribute names a custom ToolboxItem
          // type to build.
          if (tbia != null && (!tbia.Equals(ToolboxItemAttribute.None)))
          {
            if (!tbia.IsDefaultAttribute())
            {
              toolboxItem = null;
              Type toolboxItemType = tbia.ToolboxItemType;

              // A (Type) constructor is preferred; otherwise a parameterless one followed by
              // Initialize is used. With neither, no item is made and the control is dropped.
              ConstructorInfo ci = toolboxItemType.GetConstructor(new Type[] { typeof(System.Type) });
              if (ci != null && toolboxItemType != null)
              {
                toolboxItem = (ToolboxItem)ci.Invoke(new object[] { controlType });
              }
              else
              {
                ci = toolboxItemType.GetConstructor(new Type[0]);
                if (ci != null)
                {
                  toolboxItem = (ToolboxItem)ci.Invoke(new object[] { });
                  toolboxItem.Initialize(controlType);
                }
              }
            }
            else
            {
              toolboxItem = new ToolboxItem(controlType);
            }
          }

          if (toolboxItem != null)
          {
            //allow the control to inspect the items inside it to look for particular .NET IDE environment clues
            ConfigureToolboxItem(node.Attributes["configFilter"], toolboxItem);

            //specify default control company in case not specified in the attributes
            if (String.IsNullOrEmpty(toolboxItem.Company))
            {
              toolboxItem.Company = ControlCompany;
            }

            //Check for Description and DisplayName Attributes
            XmlAttribute descAttribute = node.Attributes["description"];
            XmlAttribute dispAttribute = node.Attributes["displayName"];

            // Override the description and DisplayName only if specified in the ATTRIBUTE
            if (descAttribute != null)
              toolboxItem.Description = descAttribute.Value;

            // Display name precedence: the manifest displayName, then a non-default
            // DisplayNameAttribute on the type, then whatever the item set itself.
            if (dispAttribute != null)
              toolboxItem.DisplayName = dispAttribute.Value;
            else
            {
              //get the display name value configure in the control
              DisplayNameAttribute displayNameAttrib = attrs[typeof(DisplayNameAttribute)] as DisplayNameAttribute;
              if (displayNameAttrib != null && !displayNameAttrib.IsDefaultAttribute())
              {
                toolboxItem.DisplayName = displayNameAttrib.DisplayName;
              }
            }

            //tag all items with a static property for ESRI controls
            //necessary to identify toolbox items to prevent conflicts with normal behavior
            //(when the debugger is running, the IDE re-reads the manifests and refreshes the toolbox - overwriting these items every time)
            try
            {
              // Only the key's presence matters. Add throws when the key already exists or the
              // properties are locked. The item is then added untagged, and later cleanup treats
              // it as a user item.
              toolboxItem.Properties.Add(ToolboxItemHelper.TabIdentifier, "");
            }
            catch { }

            // The tab comes from the enclosing Tab's name, else the resource default. Tabs with
            // the same name in different manifests merge into one list.
            XmlAttribute tabAttribute = node.ParentNode.Attributes["name"];
            string tabName = DefaultTabName;
            if (tabAttribute != null)
              tabName = tabAttribute.Value;

            if (!m_tabControlsList.ContainsKey(tabName))
              m_tabControlsList.Add(tabName, new List<ToolboxItem>());

            List<ToolboxItem> tabitems = m_tabControlsList[tabName];
            tabitems.Add(toolboxItem);

          }

        }
      }

    }

    /// <summary>
    /// Populates an internal list of Controls that may be added to the Toolbox
    /// </summary>
    /// <param name="filePaths">A list of manifest files to search for matching Control Elements</param>
    void GetAllArcGISControls(string[] filePaths)
    {
      // The list is rebuilt from scratch on each call, so tabs from manifests that are gone do not
      // survive.
      m_tabControlsList = new Dictionary<string, List<ToolboxItem>>();
      foreach (string filePath in filePaths)
      {
        if (File.Exists(filePath))
        {
          // An unreadable or malformed manifest is skipped, and the others still load.
          try
          {
            XmlDocument controlInfo = new XmlDocument();
            controlInfo.Load(filePath);
            GetArcGISControls(controlInfo);
          }
          catch { };
        }
      }

    }

    /// <summary>
    /// Initializes the Toolbox counts on toolboxservice to add items (RegisterToolboxItem only works once per sesion)
    /// </summary>
    /// <param name="xmlLookupFolder">The location to search for xml files...</param>
    /// <param name="toolboxService">An interface that allows manipulation of the toolbox</param>
    /// <param name="toolbox">A secondary, VS extended toolbox interface (to support version info)</param>
    public void InitiateToolbox(string xmlLookupFolder, IToolboxService toolboxService, IVsToolbox toolbox)
    {
      // Update the internal dictionary of controls that should exist in each tab
      if (m_tabControlsList == null)
      {
        // Only top-level files matching ToolboxUtil.*.xml are read, and only when no list is
        // cached yet.
        string[] toolboxFilesNames = Directory.GetFiles(xmlLookupFolder, ConfigSearchPattern, SearchOption.TopDirectoryOnly);
        GetAllArcGISControls(toolboxFilesNames);
      }

      //Removes any toolbox tab under the identifier space
      IVsToolbox3 toolbox3 = toolbox as IVsToolbox3;
      // This is a full reset. Every tab stamped with our id is removed with all its items,
      // user-added ones included, before the tabs are rebuilt from the manifests. UpgradeToolbox
      // keeps untagged items instead.
      foreach (string category in toolboxService.CategoryNames)
      {
        string tabCategoryIdentifier;
        if (toolbox3.GetIDOfTab(category, out tabCategoryIdentifier) == VSConstants.S_OK && !String.IsNullOrEmpty(tabCategoryIdentifier) && tabCategoryIdentifier.StartsWith(TabIdentifier))
        {
          Trace.WriteLine("Delete Tab: " + category);
          foreach (ToolboxItem item in toolboxService.GetToolboxItems(category))
          {
            toolboxService.RemoveToolboxItem(item);
          }
          toolbox.RemoveTab(category);
        }
      }

      toolboxService.Refresh();
      foreach (KeyValuePair<string, List<ToolboxItem>> tab in m_tabControlsList)
      {
        InitiateToolboxTab(tab.Key, tab.Value, toolboxService, toolbox3);
      }
      toolboxService.Refresh();
    }

    string ConstructTabID(string category)
    {
      // For example, "Developer Controls" becomes "{6311609C-...}-Developer Controls".
      // UpgradeToolbox recovers the name by dropping TabIdentifier.Length + 1 characters, so the
      // separator must stay one character.
      return String.Format("{0}-{1}", TabIdentifier, category);
    }

    /// <summary>
    /// Determines the tab id to use for a category
    /// </summary>
    /// <param name="category">Toolbox tab/category name</param>
    /// <param name="toolboxService">Provides the existing toolbox categories</param>
    /// <param name="toolbox">Allows querying tab properties ID</param>
    /// <param name="tabName">The category, or the first ' (n)' name that no other tab holds</param>
    private string FindUniqueTabID(string category, IToolboxService toolboxService, IVsToolbox3 toolbox, out string tabName)
    {
      tabName = category;
      string tabid = ConstructTabID(category);
      string testID;

      int uniqueUpgrade = 0;
      while (toolboxService.CategoryNames.Contains(tabName))
      {
        if (toolbox.GetIDOfTab(tabName, out testID) != VSConstants.S_OK || testID.StartsWith(TabIdentifier))
        {
          //internal error (status not 0 on GetIDOfTab)
          //or the tab id is already in our identifier space - stop searching
          break;
        }
        //bit of a hack, but the .NET IDE does not like multiple categories of the same name
        //this appends a ' (1)', ' (2)', etc to the end of the tab name until it finds an unoccupied category
        uniqueUpgrade++;
        tabName = String.Format("{0} ({1})", category, uniqueUpgrade);
      }
      return tabid;
    }
    /// <summary>
    /// Adds a category and child items to the .NET IDE Toolbox interface
    /// </summary>
    /// <param name="category">Toolbox tab/category name</param>
    /// <param name="toolboxItemList">A list of items (fully configured CLR items) to add to the tab</param>
    /// <param name="toolboxService">Adds items to the toolbox</param>
    /// <param name="toolbox">Allows setting tab properties ID</param>
    private void InitiateToolboxTab(string category, List<ToolboxItem> toolboxItemList, IToolboxService toolboxService, IVsToolbox3 toolbox)
    {
      string uniqueName;
      string tabid = FindUniqueTabID(category, toolboxService, toolbox, out uniqueName);

      string tabName = category;

      //use old tab name if found
      if (toolbox.GetTabOfID(tabid, out tabName) != VSConstants.S_OK)
      {
        tabName = uniqueName;
      }

      //add a toolboxitem to the toolbox UI
      foreach (ToolboxItem toolboxItem in toolboxItemList)
      {
        toolboxService.AddToolboxItem(toolboxItem, tabName);
        Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, "Adding item {0} using control {1} to tab {2} on the Toolbox", toolboxItem.ToString(), toolboxItem.TypeName, tabName));
      }

      //resets the underlying UUIDs (must be done after adding controls or tab will disappear on reboot)
      {
        //tag this tab as one of our ESRI tabs
        int hr = toolbox.SetIDOfTab(tabName, tabid);
        // Failure is only traced. A tab without the id is not recognised by later InitiateToolbox
        // or UpgradeToolbox runs.
        Trace.WriteLine(hr == VSConstants.S_OK);
      }

    }

    /// <summary>
    /// If an existing tab is found that matches the assembly guid tag, will update the tab based on the tagged properties on the *items* in the tab 
    /// </summary>
    /// <param name="category">The category to update</param>
    /// <param name="toolboxService">Allows adding items to the toolbox</param>
    /// <param name="toolbox">Allows querying/setting tab ids</param>
    /// <param name="validItems">The list of items that should be added to the toolbox</param>
    private void UpdateToolboxTab(string category, IToolboxService toolboxService, IVsToolbox3 toolbox, List<ToolboxItem> validItems)
    {
      //get/check the tab id
      string tabid;
      // An id already in our space is left as is; only a tab without one is stamped at the end.
      bool TabExistingHasValidIdentifier = (toolbox.GetIDOfTab(category, out tabid) == VSConstants.S_OK && tabid.StartsWith(TabIdentifier));

      //remove only tagged items from the tab
      foreach (ToolboxItem tbItem in toolboxService.GetToolboxItems(category))
      {
        // Untagged items belong to the user and stay in the tab.
        if (tbItem.Properties.Contains(TabIdentifier))
        {
          // remove tagged items that are harvested by this DLL
          toolboxService.RemoveToolboxItem(tbItem, category);
        }
      }

      //add our items back in, but updated
      foreach (ToolboxItem item in validItems)
      {
        toolboxService.AddToolboxItem(item, category);
      }

      // only add the tab id if it does not already exist
      if (!TabExistingHasValidIdentifier)
      {
        toolbox.SetIDOfTab(category, ConstructTabID(category));
      }
    }

    /// <summary>
    /// Checks if any contained items in a tab identify with the ToolboxItemHelper (or possibility of other helpers)
    /// </summary>
    /// <returns>True if untagged toolbox items remain, false otherwise</returns>
    bool ShouldKeepTab(string category, IToolboxService toolboxService)
    {
      // An empty tab, or one holding only tagged items, yields false.
      foreach (ToolboxItem tbItem in toolboxService.GetToolboxItems(category))
      {
        if (!tbItem.Properties.Contains(TabIdentifier))
        {

          //tab has non-ESRI items, so don't remove tab...
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Gets associated GUID for toolbox items
    /// Should match the toolbox XML format (for debugging)
    /// </summary>
    /// <param name="categoryDisplayName"></param>
    /// <param name="toolboxService"></param>
    /// <param name="tb"></param>
    void GetItems(string categoryDisplayName, IToolboxService toolboxService, IVsToolbox tb)
    {
      // Diagnostic only: traces item ids. Any failure is traced and swallowed.
      try
      {
        ToolboxItemCollection items = toolboxService.GetToolboxItems(categoryDisplayName);
        IEnumToolboxItems enumItem;
        tb.EnumItems(categoryDisplayName, out enumItem);

        // The buffer is sized from the service's count, so at most that many items are fetched.
        IDataObject[] dataobjs = new IDataObject[items.Count];
        uint dataobjCount;
        uint count = (uint)items.Count;
        enumItem.Next(count, dataobjs, out dataobjCount);

        if (dataobjCount > 0)
        {
          foreach (IDataObject data in dataobjs)
          {
            string guid;
            IVsToolbox3 toolbox3 = (IVsToolbox3)tb;
            if (toolbox3.GetItemID(data, out guid) == VSConstants.S_OK)
            {
              Trace.WriteLine("GetItemID: " + guid);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex.Message);
      }
    }

    /// <summary>
    /// Removes all tagged items from a tab
    /// </summary>
    /// <param name="category"></param>
    /// <param name="toolboxService">the toolboxService used by the IDE</param>
    /// <returns>True if all items were tagged and therefore removed, false if untagged items remain</returns>
    bool RemoveTouchedItems(string category, IToolboxService toolboxService)
    {
      // Returns true when no untagged item was seen, including for an empty tab. Tagged items are
      // removed either way.
      bool allTagged = true;
      foreach (ToolboxItem tbItem in toolboxService.GetToolboxItems(category))
      {
        //could be more robust, in case we have two plugins, but that's unworkable with the toolbox anyway
        if (!tbItem.Properties.Contains(TabIdentifier))
        {
          allTagged = false;
        }
        else
        {
          toolboxService.RemoveToolboxItem(tbItem, category);
        }
      }
      return allTagged;
    }

    /// <summary>
    /// Upgrade existing toolbox tabs/items, and add new ones that our valid
    /// <remarks>
    /// This function is called because the DLL is likely to be an upgraded version vs. the items that are currently manifest in the toolbox
    /// It will attempt to seamlessly replace the old tab with the new one, and add new tabs (based on the GUID identifier injected into the tab)
    /// </remarks>
    /// </summary>
    /// <param name="xmlLookupFolder">Folder in which to search for the toolbox xml manifests</param>
    /// <param name="toolboxService">Interface to operate over the .Net toolbox</param>
    /// <param name="toolbox">Secondary interface to .NET toolbox for category/product/ID information</param>
    public void UpgradeToolbox(string xmlLookupFolder, IToolboxService toolboxService, IVsToolbox toolbox)
    {
      // populates the 'internal' dictionary of ESRI controls and associated tabs
      if (m_tabControlsList == null)
      {
        string[] toolboxFilesNames = Directory.GetFiles(xmlLookupFolder, ConfigSearchPattern, SearchOption.TopDirectoryOnly);
        GetAllArcGISControls(toolboxFilesNames);
      }

      IVsToolbox3 toolbox3 = toolbox as IVsToolbox3;
      List<string> updatedIDs = new List<string>();
      foreach (string category in toolboxService.CategoryNames)
      {
        string fullID;
        if (toolbox3.GetIDOfTab(category, out fullID) == VSConstants.S_OK && fullID.StartsWith(TabIdentifier))
        {
          //category is in our tab identifier space
          string tabid = fullID.Substring(TabIdentifier.Length + 1);

          if (m_tabControlsList.ContainsKey(tabid))
          {
            // and our tab is valid (feature checks out)
            List<ToolboxItem> tabitems = m_tabControlsList[tabid];
            UpdateToolboxTab(category, toolboxService, toolbox3, tabitems);
            // Records the manifest tabs already present, so the final loop only creates the
            // missing ones.
            updatedIDs.Add(tabid);
          }
          else
          {
            // tab items not valid, because something's changed
            // remove tab or remove ESRI controls (if mixed)
            if (RemoveTouchedItems(category, toolboxService))
            {
              toolbox.RemoveTab(category);
              toolboxService.Refresh();
            }
          }
        }
      }

      //final add of missing tabs
      foreach (string tabname in m_tabControlsList.Keys)
      {
        if (!updatedIDs.Contains(tabname))
        {
          //this tab does not exist
          InitiateToolboxTab(tabname, m_tabControlsList[tabname], toolboxService, toolbox3);
        }
      }
      toolboxService.Refresh();
    }

    public void Dispose()
    {
      // Dropping the list makes the next Initiate or Upgrade call reread the manifests.
      if (m_tabControlsList != null)
      {
        m_tabControlsList.Clear();
        m_tabControlsList = null;
      }
    }
  }
}
