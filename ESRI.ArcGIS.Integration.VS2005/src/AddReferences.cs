/*
 * Lets a user pick ArcGIS assemblies to reference and choose which of their namespaces a Visual
 * Studio project imports, then writes those choices into the project. FillNamespaceInfo loads the
 * project's existing ArcGIS references, reads their namespaces by reflection-only loading through
 * GetNamespaces, and marks the ones already imported. Switching to the Namespaces tab merges in
 * the namespaces of assemblies newly picked in the reference picker. Remove and Unremove take
 * existing references in and out of the plan, and the namespace list follows them.
 * UpdateImportNamespaces then applies it: references come out and go in, and imports are written
 * either to the project's Imports collection or to a '|'-joined project global.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using EnvDTE;
using VSLangProj;

namespace ESRI.ArcGIS.Integration.VS2005
{
    /// <summary>
    /// Dialog for adding ArcGIS reference and namespace to a project
    /// </summary>
    internal partial class AddReferences : Form
    {
        #region class members
        /// <summary>
        /// Resolved once for the type and shared by GetNamespaces and OnAssemblyResolve as the
        /// folder where bare assembly names are looked up.
        /// </summary>
        static private string ArcGISDotNetPath  = InstallConfiguration.ArcGISInstallDotNet(ArcGISProduct.Unknown);
        /// <summary>
        /// Key of the project global that holds the imported namespaces, joined by '|', for
        /// projects that have no Imports collection.
        /// </summary>
        public const string EsriImportCache = "ESRIImportCache";

        private EnvDTE.DTE m_ide;
        private EnvDTE.Project m_proj;
        /// <summary>
        /// Namespaces of the project's existing references, one entry per assembly that declares
        /// it, so a namespace shared by two references appears twice.
        /// </summary>
        private List<string> m_prjESRINamespaces = new List<string>();
        /// <summary>
        /// Namespaces of the assemblies currently picked as candidates; rebuilt on each change of
        /// the picked set.
        /// </summary>
        private List<string> m_selESRINamespaces = new List<string>();
        private readonly string CommandLabelRemove;
        private readonly string CommandLabelUnremove;

        #endregion

        #region ctor
        public AddReferences(ArcGISProduct prod, ArcGISApp app, EnvDTE.DTE ide)
        {
            // Must run first, because it creates referencePicker1 and the other controls used
            // below.
            InitializeComponent();

            CommandLabelRemove = ArcGISIntegration.GetResourceString("ButtonRemove");
            CommandLabelUnremove = ArcGISIntegration.GetResourceString("ButtonUnremove");

            this.IDE = ide;
            referencePicker1.FillReferenceInfo(prod, app, ide);
        }
        #endregion

        #region public members
        public void PersistSettings()
        {
            // Without an IDE there is nowhere to store the picker's settings, so nothing is saved.
            if (m_ide != null) referencePicker1.PersistSettings(m_ide);
        }

        /// <summary>
        /// Filling in list of CodeRefernece, CodeNamespace, and Select Namespace based on specified project.
        /// </summary>
        public void FillNamespaceInfo(Project p,bool activateNamespace)
        {
            // Must be called before ExcludeNamespaces or UnremoveReference are used, because those
            // cast lvwNamespace.Tag, which is set only at the end of this method.
            this.m_proj = p;
            this.referencePicker1.ReferencingProject = p;

            TreeNode refNode = tvwReferences.Nodes["ProjectReferences"];
            refNode.Nodes.Clear();
            m_prjESRINamespaces.Clear();
            lvwNamespace.Items.Clear();
            lvwNamespace.Tag = null;

            //get ArcGIS references, all, not just the used ones.
            //first, let's get the list of ArcGIS Engine Assemblies.
            List<string> refs = IDEWorker.GetESRIReferences(p, true);
            refs.Sort();
            foreach (string arcgisAssembly in refs)
            {
                //name without path.
                string name = string.Empty;
                // A reference given as an existing file is labelled by its file name; otherwise
                // the string is parsed as an assembly display name and its simple name is used.
                if (File.Exists(arcgisAssembly))
                {
                    name = Path.GetFileNameWithoutExtension(arcgisAssembly);
                }
                else
                {
                    name = (new AssemblyName(arcgisAssembly)).Name;
                }
                // The node key is the lowercased reference string, so ExcludeReferences later
                // hands RemoveReferences the lowercased form.
                TreeNode n = refNode.Nodes.Add(arcgisAssembly.ToLower(),name, 0, 0);
                // A checked node stands for a reference to be kept; RemoveReference clears the
                // check to schedule its removal.
                n.Checked = true;

                List<string> nsList = GetNamespaces(arcgisAssembly);
                // The node keeps its own namespace list so that Remove and Unremove can take those
                // namespaces off the list view and put them back.
                n.Tag = nsList;
                if (nsList.Count > 0)
                    m_prjESRINamespaces.AddRange(nsList);
            }

            //Find out imported namespace based upon project type
            List<string> cachedns = GetESRICacheNamespaces(p, m_prjESRINamespaces);

            if (m_prjESRINamespaces.Count > 0)
            {
                m_prjESRINamespaces.Sort();
                foreach (string ns in m_prjESRINamespaces)
                {
                    // The same namespace can come from several assemblies, but the list view holds
                    // one item per key.
                    if (!lvwNamespace.Items.ContainsKey(ns)) //dedup;
                    {
                        ListViewItem lvi = lvwNamespace.Items.Add(ns, ns, -1);

                        if (cachedns.Contains(ns))
                        {
                            lvi.Checked = true;
                            // Tag true marks a namespace that was imported when the dialog loaded;
                            // ExcludeNamespaces and NewlySelectedNamespaces compare the check
                            // state against it.
                            lvi.Tag = true;
                        }
                    }
                }
            }

            // Keeps the load-time imports so a namespace can be re-checked on Unremove and
            // reported as excluded after its item disappears.
            lvwNamespace.Tag = cachedns; //stored namespaces with the control
            if (lvwNamespace.Items.Count > 0)
            {
                this.lvwNamespace.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
            }
            tvwReferences.ExpandAll();

            // The Options button is disabled for Visual Basic projects and enabled for every other
            // project kind.
            this.btnCSOptions.Enabled = p.Kind != PrjKind.prjKindVBProject;

            if (activateNamespace)
                tabControl1.SelectedTab = tabPage2;
        }

        /// <summary>
        /// Update the import related settings of the project to reflect the namespace selections.
        /// </summary>
        public void UpdateImportNamespaces(Project p)
        {
            //handle excluded references
            List<string> exRefs = ExcludeReferences;
            foreach (string remove in exRefs)
            {
                // References are taken out before new ones are added, so a reference that was
                // removed and then picked again ends up present.
                IDEWorker.RemoveReferences(p, remove);
            }

            //handle new references
            StringCollection newrefs = new StringCollection();
            newrefs.AddRange(this.SelectedAssemblies.ToArray());
            IDEWorker.AddReferences(p, newrefs, false);

            //Change namespce in VS specific way, or implement your own way to store the namespace selection
            {
                // Projects that expose an Imports collection are changed in place, with only the
                // difference applied: excluded namespaces are removed and newly checked ones
                // added.
                if (p.Object is VSLangProj.VSProject && ((VSLangProj.VSProject)p.Object).Imports != null)
                {
                    //C#, clear, the ones to be removed
                    VSLangProj.VSProject prj = (VSLangProj.VSProject)p.Object;

                    List<String> removeList = this.ExcludeNamespaces;
                    foreach (string remove in removeList)
                    {
                        prj.Imports.Remove(remove);
                    }

                    //add the ones to be added
                    List<string> addList = this.NewlySelectedNamespaces;
                    foreach (string add in addList)
                    {
                        prj.Imports.Add(add);
                    }
                }
                else
                {
                    List<string> esriCache = this.SelectedNamespaces; //VB, VJ#, etc.
                    // Otherwise the full checked list is written to the project global. An empty
                    // selection on a project that has no such variable writes nothing; if the
                    // variable already exists, an empty string is stored and marked as not
                    // persisting.
                    if (p.Globals.get_VariableExists(EsriImportCache) || esriCache.Count >0)
                    {
                        p.Globals[EsriImportCache] = string.Join("|", esriCache.ToArray());
                        p.Globals.set_VariablePersists(EsriImportCache, (esriCache.Count>0));
                    }
                }
            }
        }

        public List<string> SelectedAssemblies
        {
            get
            {
                return referencePicker1.SelectedAssemblies;
            }
        }

        public List<string> ExcludeReferences
        {
            get
            {
                // Lists the keys of existing-reference nodes whose check was cleared by
                // RemoveReference.
                List<string> refs = new List<string>();

                TreeNode refNode = tvwReferences.Nodes["ProjectReferences"];
                //first check to see if the references are under ProjectsReferences node.
                foreach (TreeNode node in refNode.Nodes)
                {
                    if (!node.Checked)
                        refs.Add(node.Name);
                }
                return refs;
            }
        }

        /// <summary>
        /// Namespaces explicitly excluded.
        /// </summary>
        public List<string> ExcludeNamespaces
        {
            get
            {
                List<string> ns = new List<string>();

                //next find the exclusion list from the lvwNamespace
                foreach (ListViewItem item in lvwNamespace.Items)
                {
                    // An item counts as excluded when it was imported at load (Tag true) and is
                    // now unchecked.
                    if (!item.Checked
                        && item.Tag!=null && (bool)item.Tag)
                    {
                        //not checked and with previously checked value.
                        ns.Add(item.Name);
                    }
                }
                // Namespaces imported at load whose items left with a removed reference count too.
                foreach (string cached in (List<string>)lvwNamespace.Tag)
                {
                    // A load-time import whose item was dropped, because the reference that
                    // supplied it was removed, is also excluded. For example, if N was cached and
                    // its only reference was removed, N is returned even though no item shows it.
                    if (!lvwNamespace.Items.ContainsKey(cached))
                        ns.Add(cached);
                }
                return ns;
            }
        }

        public List<string> SelectedNamespaces
        {
            get
            {
                List<string> ns = new List<string>();

                //find the namespaces that are selected from the list.
                foreach (ListViewItem item in lvwNamespace.CheckedItems)
                {
                    ns.Add(item.Name);
                }
                return ns;
            }
        }

        /// <summary>
        /// Returns checked items that were not imported at load, so already imported namespaces are
        /// not added to Imports a second time.
        /// </summary>
        public List<string> NewlySelectedNamespaces
        {
            get
            {
                List<string> ns = new List<string>();

                //find the namespaces that are selected from the list.
                foreach (ListViewItem item in lvwNamespace.CheckedItems)
                {
                    if (item.Tag == null || (bool)item.Tag == false)
                        ns.Add(item.Name);
                }
                return ns;
            }
        }
        #endregion

        #region Event Handlers
        private void AddReferences_Load(object sender, EventArgs e)
        {
            // Replaces the designer's fixed captions with resource strings; the Remove button
            // starts with the Remove label that btnRemove_Click compares against.
            btnFinish.Text = ArcGISIntegration.GetResourceString("ButtonFinish");
            btnCancel.Text = ArcGISIntegration.GetResourceString("ButtonCancel");
            btnHelp.Text = ArcGISIntegration.GetResourceString("ButtonHelp");
            lblTitle.Text = ArcGISIntegration.GetResourceString("AddReferenceTopic");
            lblDesc.Text = ArcGISIntegration.GetResourceString("AddReferenceDescription");
            this.Text = ArcGISIntegration.GetResourceString("AddReferenceTitle");
            tabPage1.Text = ArcGISIntegration.GetResourceString("AddReferenceTab");
            tabPage2.Text = ArcGISIntegration.GetResourceString("AddNamespaceTab");
            lblReference.Text = ArcGISIntegration.GetResourceString("AddNamespaceSelectedReferences");
            lblNamespace.Text = ArcGISIntegration.GetResourceString("AddNamespaceArcGISNamespaces");
            btnCSOptions.Text = ArcGISIntegration.GetResourceString("AddNamespaceOptions");
            tvwReferences.Nodes["ProjectReferences"].Text = ArcGISIntegration.GetResourceString("AddReferenceExisting");
            tvwReferences.Nodes["NewReferences"].Text = ArcGISIntegration.GetResourceString("AddReferenceCandidates");
            btnRemove.Text = CommandLabelRemove;
        }
        /// <summary>
        /// Setting the IDE is what enables Help, since showing help needs an IDE instance.
        /// </summary>
        private EnvDTE.DTE IDE
        {
            set
            {
                m_ide = value;
                btnHelp.Enabled = true;
            }
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            IDEWorker.ShowVSHelp(m_ide, "ms-help://ESRI.EDNv9.2/NET/4cecc98d-ec3d-49f5-aa17-9722b51fb334.htm");
        }

        private void AddReferences_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Pressing F1 goes through the same path as clicking the Help button.
            btnHelp_Click(null, null);

            //since we are showing the help ourselves, don't want others to show it again
            hlpevent.Handled = true;
        }

        private void AddReferences_VisibleChanged(object sender, EventArgs e)
        {
            // Hiding the dialog returns it to the References tab; showing it clears the picker's
            // earlier selection.
            if (!Visible)
            {
                this.tabControl1.SelectedIndex = 0;
            }
            else
            {
                this.referencePicker1.ClearSelectedAssemblies();
            }
        }

        /// <summary>
        /// The button's current label decides the action, so the label must always equal one of the
        /// two command labels.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            //remove or unremove reference
            if (btnRemove.Text == CommandLabelRemove)
            {
                RemoveReference();
            }
            else
            {
                UnremoveReference();
            }
        }

        private void RemoveReference()
        {
            TreeNode node = this.tvwReferences.SelectedNode;
            //only checked nodes can be removed
            if (node.Checked)
            {
                //if the remove button is clicked then remove
                node.Checked = false;
                // Image 4 is the RemoveReference bitmap in imageList1, so the node is shown as
                // scheduled for removal.
                node.ImageIndex = node.SelectedImageIndex = 4;

                //remove namespace from namespace cache
                List<string> nsInRef = node.Tag as List<string>;
                foreach (string ns in nsInRef)
                {
                    // List.Remove drops only one occurrence. If two references both supply
                    // namespace N, removing one leaves N in m_prjESRINamespaces, so its item stays
                    // visible.
                    m_prjESRINamespaces.Remove(ns);
                }

                //remove all unused namespaces
                List<string> allValidNsList = new List<string>();
                // A namespace stays shown while any candidate assembly or any remaining existing
                // reference still supplies it.
                allValidNsList.AddRange(this.m_selESRINamespaces.ToArray());
                allValidNsList.AddRange(this.m_prjESRINamespaces.ToArray());
                // Items are collected first and removed afterwards, so the collection is not
                // changed while it is being enumerated.
                List<ListViewItem> removelist = new List<ListViewItem>();
                foreach (ListViewItem item in lvwNamespace.Items)
                {
                    if (!allValidNsList.Contains(item.Name))
                    {
                        //this namespace shouldn't be shown anymore
                        removelist.Add(item);
                    }
                }

                foreach (ListViewItem item in removelist)
                {
                    item.Remove();
                }

                btnRemove.Text = CommandLabelUnremove;
            }
        }

        private void UnremoveReference()
        {
            TreeNode node = this.tvwReferences.SelectedNode;
            if (!node.Checked)
            {
                List<string> nsInRef = node.Tag as List<string>;

                //add back to namespace cache
                List<string> cachedns = (List<string>)lvwNamespace.Tag;
                foreach (string ns in nsInRef)
                {
                    // Only namespaces that are missing are re-added. Those imported at load come
                    // back checked and tagged, so ExcludeNamespaces no longer lists them.
                    if (!lvwNamespace.Items.ContainsKey(ns))
                    {
                        ListViewItem lvi = lvwNamespace.Items.Add(ns, ns, -1);
                        if (cachedns.Contains(ns))
                        {
                            lvi.Checked = true;
                            lvi.Tag = true;
                        }
                    }
                }
                // Restores the occurrences removed earlier, so the per-assembly counts in
                // m_prjESRINamespaces balance again.
                m_prjESRINamespaces.AddRange(nsInRef.ToArray());

                //add the node
                node.Checked = true;
                node.ImageIndex = node.SelectedImageIndex = 0;
                btnRemove.Text = CommandLabelRemove;
            }
        }
        private void tvwReferences_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only children of the existing-references node can be removed; the root nodes and the
            // candidate nodes disable the button.
            bool isProjectRef = e.Node != null && e.Node.Parent != null && e.Node.Parent.Name == "ProjectReferences";
            if (isProjectRef)
            {
                btnRemove.Enabled = true;
                btnRemove.Text = e.Node.Checked ? CommandLabelRemove : CommandLabelUnremove;

            }
            else btnRemove.Enabled = false;
        }

        private static List<string> GetNamespaces(string arcgisAssemblyName)
        {
            string arcgisAssemblyPath = string.Empty;
            // Turns a bare name into a path under the ArcGIS .NET folder, adding ".dll" unless it
            // is already there, ignoring case. For example "Foo" becomes "Foo.dll", "Foo.DLL"
            // stays as it is, and "Foo.Bar" becomes "Foo.Bar.dll".
            if (File.Exists(arcgisAssemblyName))
            {
                arcgisAssemblyPath = arcgisAssemblyName;
            }
            else
            {
                arcgisAssemblyPath = System.IO.Path.Combine(ArcGISDotNetPath, arcgisAssemblyName);
                

                if (!Path.HasExtension(arcgisAssemblyPath) || 
                    Path.GetExtension(arcgisAssemblyPath).ToLower()!=".dll")
                    arcgisAssemblyPath += ".dll";
            }

            bool directLoadable = false;
            AssemblyName asmName = null;
            // Only a file found on disk is read for its exact AssemblyName; otherwise the original
            // string is parsed as a display name and later loaded by that name.
            if (File.Exists(arcgisAssemblyPath))
            {
                directLoadable = true;
                asmName = AssemblyName.GetAssemblyName(arcgisAssemblyPath);
            }
            else
            {
                asmName = new AssemblyName(arcgisAssemblyName);
            }

            List<string> namespaces = new List<string>();
            try
            {
                System.Reflection.Assembly asm = null;
                // Looks for an already loaded copy with the same full name, first in the
                // reflection-only context and then among normally loaded assemblies, before
                // loading one reflection-only.
                foreach (System.Reflection.Assembly curr in System.AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies())
                {
                    if (curr.FullName == asmName.FullName)
                    {
                        asm = curr;
                        break;
                    }
                }
                if (asm == null)
                {
                    foreach (System.Reflection.Assembly curr in System.AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (curr.FullName == asmName.FullName)
                        {
                            asm = curr;
                            break;
                        }
                    }

                    if (asm == null)
                    {
                        if (directLoadable)
                            asm = System.Reflection.Assembly.ReflectionOnlyLoadFrom(arcgisAssemblyPath);
                        else
                            asm = System.Reflection.Assembly.ReflectionOnlyLoad(asmName.FullName);
                    }

                }
                // Lets GetTypes resolve dependencies, which the reflection-only context does not
                // do on its own.
                // It is subscribed once, not again on every call.
                System.AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= new ResolveEventHandler(OnAssemblyResolve);
                // Removing the handler before adding it leaves at most one subscription however
                // many times this method runs.
                System.AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);

                // Types that cannot be loaded, for want of a dependency, are null and skipped.
                System.Type[] types;
                // When some types fail to load, the exception's Types array still holds the ones
                // that did load, with nulls in place of the rest.
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                foreach (System.Type t in types)
                {
                    //some of our types do not have the Namespace
                    string ns = t == null ? null : t.Namespace;
                    // Types in the global namespace give null or empty and are skipped, and each
                    // namespace is kept once per assembly.
                    if (ns != null && ns != string.Empty && !namespaces.Contains(ns))
                    {
                        namespaces.Add(ns);
                    }
                }
            }
            catch
            {
            }
            // Any load or reflection failure above is swallowed, and the method returns whatever
            // namespaces were collected before the failure.
            return namespaces;
        }

        /// <summary>
        /// Called by the runtime for each dependency that a reflection-only GetTypes cannot find;
        /// returning null leaves that dependency unresolved.
        /// </summary>
        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            //this method is for handling assemblies withouth strong names that exist in the same directory

            try
            {
                return Assembly.ReflectionOnlyLoad(args.Name);
            }
            catch
            {
                AssemblyName name = new AssemblyName(args.Name);
                byte[] keyToken = name.GetPublicKeyToken();
                // A missing token becomes an empty string and so never matches the fixed value
                // below.
                string publicKeyToken = keyToken == null ? string.Empty : BitConverter.ToString(keyToken).Replace("-", "");

                // Only assemblies with this one public key token are searched for under the ArcGIS
                // .NET folder, including subfolders; the first file with a matching name is
                // loaded.
                if (publicKeyToken.ToLower() == "8fc3cc631e44ad86")
                {
                    //no new info, let's find assemblies from the ArcGISDotNet directory 
                    //doesn't have strong name, let's just manually look in the local direcotry structure for an assembly with the 
                    //name
                    string[] assemblies = Directory.GetFiles(ArcGISDotNetPath, name.Name + ".dll", SearchOption.AllDirectories);
                    if (assemblies != null && assemblies.Length > 0)
                    {
                        return Assembly.ReflectionOnlyLoadFrom(assemblies[0]);
                    }
                }
                return null;
            }
        }

        private static List<string> GetESRICacheNamespaces(Project p, List<string> validESRINamespaces)
        {
            //get information from globals
            VSLangProj.VSProject prj = p.Object as VSLangProj.VSProject;
            string[] nsList = null;
            // A non-empty Imports collection takes priority; the project global is read only when
            // there is no Imports collection or it is empty.
            if (prj != null && prj.Imports !=null && prj.Imports.Count > 0)
            {
                //NS in attribute of the project
                nsList = new string[prj.Imports.Count];
                int count = 0;
                foreach (string ns in prj.Imports)
                {
                    nsList[count]=ns;
                    count++;
                }
            }
            else if (p.Globals.get_VariableExists(EsriImportCache))
            {
                object persistValues = p.Globals[EsriImportCache];
                if (persistValues != null)
                    nsList = (persistValues.ToString()).Split('|');
            }

            List<string> cachedESRINamespaces = new List<string>();
            if (nsList != null)
            {
                //namespaces of ESRI
                foreach (string ns in nsList)
                {
                    // Keeps only namespaces that the given ArcGIS list contains. For example, a
                    // cached "A|B|C" checked against valid [A, C] yields [A, C].
                    if (validESRINamespaces.Contains(ns))
                    {
                        cachedESRINamespaces.Add(ns);
                    }
                }
            }
            return cachedESRINamespaces;
            
        }


        /// <summary>
        /// This version of GetESRICacheNamespaces makes an attempt to get all "candidate" ESRI namespaces 
        /// in the project and will then try to load up the cached namespaces from the project.
        /// 
        /// </summary>
        internal static List<string> GetESRICacheNamespaces(Project p)
        {
            // Builds the list of valid namespaces from every ArcGIS reference in the project,
            // removing duplicates, and then filters the project's cached imports against it.
            List<string> validESRINamespaces = new List<string>();
            List<string> refs = IDEWorker.GetESRIReferences(p, true);
            foreach (string arcgisAssembly in refs)
            {
                List<string> nsList = GetNamespaces(arcgisAssembly);
                foreach (string ns in nsList)
                {
                    if (!validESRINamespaces.Contains(ns))
                        validESRINamespaces.Add(ns);
                }
            }
            return GetESRICacheNamespaces(p, validESRINamespaces);
        }
        #endregion

        private void tvwReferences_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
        }

        private void btnCSOptions_Click(object sender, EventArgs e)
        {
            if(m_ide !=null)
                m_ide.ExecuteCommand("Tools.Options", "94e95458-de93-4078-96f8-1e14cdbe0d36");
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only entering the Namespaces tab triggers work. The tree selection is cleared, so
            // Remove stays disabled until a node is chosen again.
            if (tabControl1.SelectedTab == tabPage2)
            {
                this.tvwReferences.SelectedNode = null;
                btnRemove.Enabled = false;

                TreeNode nodeNewReference = tvwReferences.Nodes["NewReferences"];
                //need to insert new files
                List<string> assemblies = referencePicker1.SelectedAssemblies;
                bool changeSetChanged = true;
                // The candidate nodes are rebuilt only when the picked set differs. Nodes {a, b}
                // against picks {b, a} means no change, while {a, c} or a different count means a
                // rebuild.
                if (nodeNewReference.Nodes.Count == assemblies.Count)
                {
                    changeSetChanged = false;
                    foreach (TreeNode refNode in nodeNewReference.Nodes)
                    {
                        if (!assemblies.Contains(refNode.Name))
                        {
                            changeSetChanged = true;
                            break;
                        }
                    }
                }

                if (!changeSetChanged)
                    //no change dectected, so reuse last one.
                    return;
               
                this.tvwReferences.SuspendLayout();

                // Reads the picker's namespaces before the candidate nodes are cleared and
                // rebuilt.
                List<string> selnsList = referencePicker1.SelectedAssemblyNamespaces;

                nodeNewReference.Nodes.Clear();
                assemblies.Sort();
                foreach (string assembly in assemblies)
                {
                    // Image 2 is the NewReference bitmap; node keys are the picker's assembly
                    // strings, which makes the comparison above possible.
                    nodeNewReference.Nodes.Add(assembly, Path.GetFileNameWithoutExtension(assembly), 
                        2, 2);
                }

                //calculate the file types
                m_selESRINamespaces.Clear();
                if (selnsList.Count > 0)
                    m_selESRINamespaces.AddRange(selnsList.ToArray());

                foreach (string ns in m_selESRINamespaces)
                {
                    if (!lvwNamespace.Items.ContainsKey(ns)) //dedup
                    {
                        lvwNamespace.Items.Add(ns, ns, -1);
                    }
                }
                // Namespaces of candidates that are no longer selected leave the list.
                ListViewItem[] shown = new ListViewItem[lvwNamespace.Items.Count];
                lvwNamespace.Items.CopyTo(shown, 0);
                foreach (ListViewItem item in shown)
                {
                    if (!m_selESRINamespaces.Contains(item.Name) && !m_prjESRINamespaces.Contains(item.Name))
                        item.Remove();
                }

                if (lvwNamespace.Items.Count > 0)
                {
                    this.lvwNamespace.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
                }
                nodeNewReference.Expand();
                this.tvwReferences.ResumeLayout();
            }
        }

        protected override void Dispose(bool disposing) {
            // The container owns components added with it, such as imageList1, so disposing the
            // container frees them.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
