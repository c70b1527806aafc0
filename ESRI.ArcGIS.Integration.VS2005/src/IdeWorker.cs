/*
 * Static helpers that drive the Visual Studio automation model (EnvDTE) on behalf of a package.
 * They persist IDE globals, resolve the current Solution Explorer selection to a project or item
 * collection, and walk project items and their code models. They also add and remove assembly
 * references for both regular projects and web sites, collapse the References node, replace text
 * in code documents, find classes that qualify for COM exposure, open help topics and fill a
 * toolbox tab. The class keeps no fields, so all state lives in the IDE objects passed in.
 * Reference addition goes through AddReferences, which branches on the project kind after
 * FullPathArcGISReference expands bare names into full paths under the install directory.
 * COM-class discovery recurses from project items into folders, then code models, then namespaces,
 * and filters each class with IsEligibleCOMClass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE80;
using EnvDTE;
using Microsoft.Win32;
using System.Reflection;
using Microsoft.VisualStudio.Shell.Interop;

namespace ESRI.ArcGIS.Integration.VS2005
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class IDEWorker
	{
		#region IDE interface
		/// <summary>
		/// Returns the value stored under varName in the IDE globals, or null when no such variable
		/// exists. A stored null is also returned as null, so the caller cannot tell it from a
		/// missing variable.
		/// </summary>
		public static object GetDTEPersist(EnvDTE.DTE ide, string varName)
		{
			if (ide.Globals.get_VariableExists(varName))
				return ide.Globals[varName];
			else
				return null;
		}

		/// <summary>
		/// The value is assigned first, which creates the variable, and only then is it marked
		/// persisted. Marking it persisted makes the IDE save the variable so that GetDTEPersist
		/// can read it back in a later session.
		/// </summary>
		public static void SetDTEPersist(DTE ide, string varName, object inVal)
		{			
			ide.Globals[varName] = inVal;
			ide.Globals.set_VariablePersists(varName, true);
		}

		/// <summary>
		/// Nulls the value and turns persistence off, so the IDE no longer saves the variable.
		/// </summary>
		public static void ResetDTEPersist(DTE ide, string varName)
		{
			ide.Globals[varName] = null;
			ide.Globals.set_VariablePersists(varName, false);
		}

		public static CodeClass GetSelectedClass (_DTE ide)
		{
			return null;
		}

		/// <summary>
		/// Maps the first selected item to the collection where new items belong. A code file maps
		/// to its project's top-level items. A non-code item whose FullPath is an existing
		/// directory (a folder) maps to its own children. Any other item maps to the project's top
		/// level, and a selected project maps to its own items. Returns null when nothing is
		/// selected or nothing matches.
		/// </summary>
		public static ProjectItems GetSelectedProjectItems (DTE ide)
		{
			EnvDTE.SelectedItem item = GetSelectedItem (ide);

			if (item != null)
			{
				if (item.ProjectItem != null)
				{
					if (item.ProjectItem.FileCodeModel	!= null)
						return	item.ProjectItem.ContainingProject.ProjectItems;

					EnvDTE.Property	p = item.ProjectItem.Properties.Item ("FullPath");

					if (p != null)
					{
						if (System.IO.Directory.Exists(p.Value.ToString()))
							return item.ProjectItem.ProjectItems;
						else
							return item.ProjectItem.ContainingProject.ProjectItems;
					}
				}
				// Reached when the selection is not a project item, or when the item's FullPath
				// property came back null.
				if (item.Project !=	null)
					return item.Project.ProjectItems;
			}
			return null;
		}

		/// <summary>
		/// Resolves the first selected item to a project. A project node returns itself, and a
		/// project item returns its containing project. Otherwise, when solutionExplorer is true
		/// and Solution Explorer is the active window, the result is the first selected hierarchy
		/// node whose parent node wraps a project. Returns null when none of these apply.
		/// </summary>
		public static EnvDTE.Project GetSelectedProject (DTE ide, bool solutionExplorer)
		{
			EnvDTE.SelectedItem item = GetSelectedItem (ide);
			EnvDTE.Project project = null;
			if (item != null)
			{
				//
				// Is it possible this is a project or a project item
				//
				if (item.Project !=	null)
					return item.Project;
				else if (item.ProjectItem != null)
					return item.ProjectItem.ContainingProject;
				else if (solutionExplorer && ide.ActiveWindow.Type == vsWindowType.vsWindowTypeSolutionExplorer) // 1st try to get the context window
				{
					EnvDTE.Window contextWindow;
					contextWindow = ide.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer);
					EnvDTE.UIHierarchy contextHierarchy = (UIHierarchy)contextWindow.Object;
					Array uiItems = (Array)contextHierarchy.SelectedItems;
					foreach (UIHierarchyItem uiItem in uiItems)
					{
						// A node such as a References folder is neither a project nor a project
						// item, so the node that owns its collection is checked for a project
						// instead.
						UIHierarchyItem parent = uiItem.Collection.Parent as UIHierarchyItem;
						if (parent != null && parent.Object is EnvDTE.Project)
						{
							project = (EnvDTE.Project)parent.Object;
							break;
						}
					}
				}
			}
			return project;
		}

		public static EnvDTE.SelectedItem GetSelectedItem(DTE ide)
		{
			// SelectedItems is a COM collection indexed from 1, so Item(1) is the first selection;
			// an empty selection yields null.
			if (ide.SelectedItems.Count < 1)
				return null;

			return ide.SelectedItems.Item(1);
		}

        /// <summary>
        /// get the project items in a hierarchical structure from a project; independent of files within a project in Solution explorer
        /// 
        /// Arguments:  [in] prj - project
        /// </summary>
        /// <param name="prj"></param>
        /// <returns></returns>
        public static List<EnvDTE.ProjectItem> GetProjectItems(EnvDTE.Project prj)
        {
            // Flattens the whole item tree depth-first, with each parent listed before its
            // children and every item kept.
            List<EnvDTE.ProjectItem> projItems = new List<EnvDTE.ProjectItem>();
            foreach (EnvDTE.ProjectItem item in prj.ProjectItems)
            {
                if (item != null)
                    projItems.AddRange(GetProjectItems(item,false));
            }
            return projItems;
        }

        /// <summary>
        /// get project items that contains code
        /// </summary>
        /// <param name="prj"></param>
        /// <returns></returns>
        public static List<EnvDTE.ProjectItem> GetCodeProjectItems(EnvDTE.Project prj)
        {
            // Same walk as GetProjectItems, but keeps only items that have a code model. Folders
            // are dropped from the result while their children are still visited.
            List<EnvDTE.ProjectItem> projItems = new List<EnvDTE.ProjectItem>();
            foreach (EnvDTE.ProjectItem item in prj.ProjectItems)
            {
                if (item != null)
                    projItems.AddRange(GetProjectItems(item, true));
            }
            return projItems;
        }

        
        /// <summary>
        /// Recursive worker for both public walks. Example: folder F holding a.cs and b.resx yields
        /// [a.cs] when containsCode is true, and [F, a.cs, b.resx] when it is false.
        /// </summary>
        private static List<EnvDTE.ProjectItem> GetProjectItems(EnvDTE.ProjectItem pi,bool containsCode)
        {
            List<EnvDTE.ProjectItem> cleanArray = new List<EnvDTE.ProjectItem>();
            if (!containsCode || pi.FileCodeModel != null)
            {
                cleanArray.Add(pi);
            }
            if (pi.ProjectItems != null && pi.ProjectItems.Count > 0)
            {
                foreach (EnvDTE.ProjectItem item in pi.ProjectItems)
                    cleanArray.AddRange(GetProjectItems(item, containsCode));
            }
            return cleanArray;
        }

		/// <summary>
		/// change between namespace and assembly name
		/// </summary>
		/// <param name="typeName"></param>
		/// <returns></returns>
		public static string BestGuessAssemblyByTypeName(string typeName)
		{
			// Four namespace prefixes map to fixed assembly names; any other name just drops its
			// last dotted segment, e.g. "X.Y.Z.TypeName" gives "X.Y.Z". typeName must contain a
			// dot, otherwise LastIndexOf yields -1 and Substring throws.
			string asName = string.Empty;

			if (typeName.StartsWith("ESRI.ArcGIS.esriSystem."))	// ArcGIS Systems special case
			{
				asName = "ESRI.ArcGIS.System";
			}
			else if (typeName.StartsWith("ESRI.ArcGIS.Analyst3D."))	// ArcGIS 3D Analyst special case
			{
				asName = "ESRI.ArcGIS.3DAnalyst";
			}
			else if (typeName.StartsWith("ESRI.ArcGIS.Analyst3DUI."))	// ArcGIS 3D Analyst special case
			{
				asName = "ESRI.ArcGIS.3DAnalystUI";
			}
			else if (typeName.StartsWith("ESRI.ArcGIS.SurveyDataExt."))	// SurveyDataEx Extension special case
			{
				asName = "ESRI.ArcGIS.SurveyDataEx";
			}
			else
			{
				asName = typeName.Substring(0, typeName.LastIndexOf('.'));
			}

			return asName;
		}

		/// <summary>
		/// Formats the whole document of a code item. The first top-level element that yields a
		/// start point is used only to get an edit point into that document. The range is then
		/// widened to run from document start to end and smart-formatted once, after which break
		/// ends the loop. Elements whose StartPoint access throws are passed over by the empty
		/// catch, and the next element is tried.
		/// </summary>
		public static void SmartFormatCode(EnvDTE.ProjectItem projItem)
		{
			if (projItem == null || projItem.FileCodeModel == null)
				return;

			EnvDTE.TextPoint startPoint = null;
            foreach (EnvDTE.CodeElement element in projItem.FileCodeModel.CodeElements)
            {
                try
                {
                    startPoint = element.StartPoint;
                    if (startPoint != null)
                    {
                        EnvDTE.EditPoint eStartPoint = startPoint.CreateEditPoint();
                        EnvDTE.EditPoint eEndPoint = startPoint.CreateEditPoint();
                        eEndPoint.EndOfDocument();
                        eStartPoint.StartOfDocument();
                        eStartPoint.SmartFormat(eEndPoint);
                        break;
                    }
                }
                catch
                {
                }
            }
		}

		/// <summary>
		/// remove the reference
		/// </summary>
		/// <param name="p"></param>
		/// <param name="referenceFullPath"></param>
		public static void RemoveReferences(EnvDTE.Project p, string referenceFullPath)
		{
			// Matching is case-insensitive because both sides are lowered. Regular projects
			// compare against each reference's Path, while web sites compare against StrongName,
			// so the expected argument form differs by project kind. Only the first match is
			// removed.
			referenceFullPath = referenceFullPath.ToLower();
			if (p.Object is VSLangProj.VSProject)
			{
				VSLangProj.VSProject prj = (VSLangProj.VSProject)p.Object;
				foreach (VSLangProj.Reference item in prj.References)
				{
					if (item.Path.ToLower() == referenceFullPath)
					{
						item.Remove();
						break;
					}
				}
			}
			else if (p.Object is VsWebSite.VSWebSite)
			{
				VsWebSite.VSWebSite website = (VsWebSite.VSWebSite)p.Object;
				try
				{
					int count = website.References.Count;
					if (count > 0)
					{
						// Web site references are indexed from 1 to Count. Each item access has
						// its own catch, so one failing entry does not stop the scan, and the
						// outer catch covers a failing Count.
						for (int i = 1; i <= count; i++)
						{
							try
							{
								VsWebSite.AssemblyReference r = website.References.Item(i);
								if (r.StrongName.ToLower() == referenceFullPath)
								{
									r.Remove();
									break;
								}
							}
							catch { }
						}
					}
				}
				catch {}
			}
		}

		public static void AddReferences(EnvDTE.Project p, System.Collections.Specialized.StringCollection references, bool reportError)
		{
			// The StringCollection is copied to an array before dispatching on project kind.
			// Projects that are neither VSProject nor VSWebSite are left untouched without any
			// message.
			string[] refs = new string[references.Count];
			references.CopyTo(refs, 0);

			if (p.Object is VSLangProj.VSProject)
			{
				AddReferencesToProject((VSLangProj.VSProject)p.Object, refs, reportError);
			}
			else if (p.Object is VsWebSite.VSWebSite)
			{
				AddReferencesToWebsite((VsWebSite.VSWebSite)p.Object, refs, reportError);
			}
		}

		/// <summary>
		/// For each resolved path, looks up an existing reference by file name without extension.
		/// An existing reference gets SpecificVersion cleared; a missing one is added with
		/// SpecificVersion false. Each failure appends its path as a line, and all failures are
		/// shown together in one warning box when reportError is true.
		/// </summary>
		private static void AddReferencesToProject(VSLangProj.VSProject proj, string[] references, bool reportError)
		{
			if (references == null)
				return;
			
			string errMsg = string.Empty;
			List<string> refs = FullPathArcGISReference(references);
			VSLangProj.Reference refer;
			foreach (string fileName in refs)
			{
				try
				{
					// Find takes the bare assembly name, e.g. "C:\dir\Foo.Bar.dll" becomes
					// "Foo.Bar".
					refer = proj.References.Find(System.IO.Path.GetFileNameWithoutExtension(fileName));
					
					if (refer != null)//Already exists
					{
						// The as-cast leaves references that do not implement Reference3
						// unchanged.
						VSLangProj80.Reference3 r3 = refer as VSLangProj80.Reference3;
						if (r3 != null)
						{
							if (r3.SpecificVersion)
								r3.SpecificVersion = false;
						}
					}
					else
					{
						refer = proj.References.Add(fileName);
						if (refer != null)
						{
							VSLangProj80.Reference3 r3 = refer as VSLangProj80.Reference3;
							if (r3 != null)
							{
								r3.SpecificVersion = false; //We want runtime version binding		
							}
						}
					}

				}
				catch (System.Exception ex)
				{
					System.Diagnostics.Trace.WriteLine(ex.Message);
					errMsg += fileName + Environment.NewLine;
				}
			}

			if (reportError && errMsg != string.Empty)
			{
				// The resource string receives the list of failed paths as the first format
				// argument and a newline as the second.
				errMsg = string.Format(ArcGISIntegration.GetResourceString("ErrorAddReference"), errMsg, Environment.NewLine);

				System.Windows.Forms.MessageBox.Show(errMsg, "ArcGIS references", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Each resolved path is added with AddFromFile without checking for an existing reference.
		/// Failures are collected and reported exactly as in AddReferencesToProject.
		/// </summary>
		public static void AddReferencesToWebsite(VsWebSite.VSWebSite proj, string[] references, bool reportError)
		{
			if (references == null)
				return;

			string errMsg = string.Empty;
			List<string> refs = FullPathArcGISReference(references);

			foreach (string fileName in refs)
			{
				try
				{
					proj.References.AddFromFile(fileName); 
				}
				catch (System.Exception ex)
				{
					System.Diagnostics.Trace.WriteLine(ex.Message);
					errMsg += fileName + Environment.NewLine;
				}
			}

			if (reportError && errMsg != string.Empty)
			{
				errMsg = string.Format(ArcGISIntegration.GetResourceString("ErrorAddReference"), errMsg, Environment.NewLine);
				System.Windows.Forms.MessageBox.Show(errMsg, "Missing references", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			}
		}

        /// <summary>
        /// Lists references whose public key token matches the fixed token, returning paths when
        /// fullPath is true and names otherwise. For projects, only assembly-type references are
        /// considered and the token is compared lowercased. For web sites, the token is parsed out
        /// of StrongName.
        /// </summary>
        public static List<string> GetESRIReferences(EnvDTE.Project p, bool fullPath)
        {
            List<string> references = new List<string>();
            if (p.Object is VSLangProj.VSProject)
            {
                VSLangProj.VSProject prj = (VSLangProj.VSProject)p.Object;
                foreach (VSLangProj.Reference item in prj.References)
                {
                    //get only ESRI ArcGIS references
                    if ((item.Type == VSLangProj.prjReferenceType.prjReferenceTypeAssembly) && (item.PublicKeyToken.ToLower() == "8fc3cc631e44ad86"))
                    {
                        if (fullPath)
                        {
                            references.Add(item.Path);
                        }
                        else
                        {
                            references.Add(item.Name);
                        }
                    }
                }
            }
            else if (p.Object is VsWebSite.VSWebSite)
            {
                VsWebSite.VSWebSite prj = (VsWebSite.VSWebSite)p.Object;
                try
                {
                    int count = prj.References.Count;
                    if (count > 0)
                    {
                        for (int i = 1; i <= count; i++)
                        {
                            try
                            {
                                VsWebSite.AssemblyReference r = prj.References.Item(i);
                                System.Reflection.AssemblyName an = new System.Reflection.AssemblyName(r.StrongName);
                                // BitConverter writes the token bytes as dash-separated hex, e.g.
                                // bytes 0x0A,0xFF become "0A-FF", then "0AFF", which is lowered
                                // before the comparison. Any entry that fails to parse is traced
                                // and skipped by the inner catch.
                                string pKeyToken = BitConverter.ToString(an.GetPublicKeyToken()).Replace("-", "");
                                if (pKeyToken.ToLower() == "8fc3cc631e44ad86")
                                {
                                    if (fullPath)
                                    {
                                        // When the reference file is not on disk, the strong name
                                        // is listed in place of a path.
                                        if (System.IO.File.Exists(r.FullPath))
                                            references.Add(r.FullPath);
                                        else
                                            references.Add(r.StrongName);
                                    }
                                    else
                                    {
                                        references.Add(r.Name);
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                System.Diagnostics.Trace.WriteLine(ex.Message);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
            }
            return references;
        }

        /// <summary>
        /// Resolves each entry in order, with one output per input. A path to an existing file
        /// becomes absolute. Any other entry is combined with the install .NET directory and gets
        /// ".dll" unless it already ends in .dll; the result is used if it exists. Otherwise the
        /// original string passes through unchanged, so the caller's Add call is the one that fails
        /// and reports it.
        /// </summary>
        private static List<string> FullPathArcGISReference(string[] refs)
        {
            List<string> refArray = new List<string>();
            string installDir = InstallConfiguration.ArcGISInstallDotNet(ArcGISProduct.Unknown);
            foreach (string fileName in refs)
            {
                if (!File.Exists(fileName))
                {
                    string fullName = System.IO.Path.Combine(installDir, fileName);
                    // Example: "Foo.Bar" has extension ".Bar", not ".dll", so it becomes
                    // installDir\Foo.Bar.dll.
                    if ((!Path.HasExtension(fileName)) || (Path.GetExtension(fileName).ToLower() != ".dll"))
                        fullName = fullName + ".dll";
                    if (File.Exists(fullName))
                    {
                        refArray.Add(fullName);
                    }
                    else
                    {
                        refArray.Add(fileName);
                    }
                }
                else
                {
                    refArray.Add(Path.GetFullPath(fileName));
                }
            }
            return refArray;
        }

		/// <summary>
		/// Finds the project's Solution Explorer node. The first attempt uses GetItem with
		/// UniqueName minus its extension, e.g. "Sub\App.csproj" becomes "Sub\App". If that fails,
		/// the project is looked up by name among the solution node's direct children.
		/// </summary>
		public static UIHierarchyItem GetHierarchyItem(EnvDTE.Project targetProj)
		{
			UIHierarchyItem targetItem = null;
			EnvDTE.Window contextWindow = targetProj.DTE.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer);
			EnvDTE.UIHierarchy contextHierarchy = (EnvDTE.UIHierarchy)contextWindow.Object;
			try
			{
				string uniqueName = System.IO.Path.ChangeExtension(targetProj.UniqueName, null);
				targetItem = contextHierarchy.GetItem(uniqueName);
			}
			catch { }

			// GetItem failed; look the project up under the solution node by name
			if (targetItem == null)
			{
				try
				{
					UIHierarchyItem solutionItem = contextHierarchy.UIHierarchyItems.Item(1);
					targetItem = solutionItem.UIHierarchyItems.Item(targetProj.Name);
				}
				catch { }
			}

			// The node is returned only if it wraps this exact project, so a same-named node that
			// wraps something else yields null.
			if (targetItem != null && targetItem.Object == targetProj)
			{
				return targetItem;
			}
			return null;
		}

		/// <summary>
		/// test if a uihierachy item under project node is the item to collpase
		/// </summary>
		/// <param name="hItem"></param>
		/// <returns></returns>
		private static bool IsCollapsibleAddReferenceNode(UIHierarchyItem hItem)
		{
			// Only the first child is inspected, and a node with no children never qualifies.
			if (hItem.Object is UIHierarchyItem && hItem.UIHierarchyItems.Count > 0)
			{
				object refitem = hItem.UIHierarchyItems.Item(1).Object;
				if (refitem != null && refitem is VSLangProj80.Reference3)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Locates the project's node with up to three lookups, tried in order. The first is a path
		/// or name lookup, used only for VSProject projects. The second checks the parents of
		/// selected nodes, and the third scans the solution node's direct children. The result is
		/// the project's first direct child that IsCollapsibleAddReferenceNode accepts, or null
		/// when the tree is empty or no such child is found.
		/// </summary>
		private static UIHierarchyItem GetAddReferenceItem(UIHierarchy solTree, EnvDTE.Project currentProj)
		{
			if (solTree.UIHierarchyItems.Count == 0)
				return null;

			UIHierarchyItem projItem = null;

			if (currentProj.Object is VSLangProj.VSProject)
			{
				try
				{
					string uniqueName = System.IO.Path.ChangeExtension(currentProj.UniqueName, null);
					projItem = solTree.GetItem(uniqueName);
				}
				catch { }

				// GetItem failed; look the project up under the solution node by name
				if (projItem == null)
				{
					try
					{
						UIHierarchyItem solutionItem = solTree.UIHierarchyItems.Item(1);
						projItem = solutionItem.UIHierarchyItems.Item(currentProj.Name);
					}
					catch { }
				}
			}
			
			//Get from solution explorer
			if (projItem == null)
			{
				Array items = (Array)solTree.SelectedItems;
				if (items != null || items.Length > 0)
				{
					foreach (object item in items)
					{
						if (item != null && item is UIHierarchyItem)
						{
							UIHierarchyItem searchItem = item as UIHierarchyItem;
							UIHierarchyItem pItem = searchItem.Collection.Parent as UIHierarchyItem;
							if (pItem != null && pItem.Object != null && pItem.Object is EnvDTE.Project && pItem.Object == currentProj)
							{
								projItem = pItem;
								break;
							}
						}
					}
				}
			}
			

			if (projItem == null)//Still not find the project node
			{
				UIHierarchyItem sol = solTree.UIHierarchyItems.Item(1);
				if (sol.UIHierarchyItems == null && sol.UIHierarchyItems.Count == 0)
					return null;

				foreach (UIHierarchyItem item in sol.UIHierarchyItems)
				{
					if (item.Object == currentProj)
					{
						projItem = item;
						break;
					}
				}
			}

			if (projItem != null)
			{
				// Only direct children of the project node are examined, never deeper levels.
				foreach (UIHierarchyItem hItem in projItem.UIHierarchyItems)
				{
					if (IsCollapsibleAddReferenceNode(hItem))
					{
						return hItem;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Sets Expanded to false on the References node when it is found; otherwise nothing
		/// happens.
		/// </summary>
		public static void CollapseAddReference(DTE ide, EnvDTE.Project currentProj)
		{
			EnvDTE.Window contextWindow = ide.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer);
			EnvDTE.UIHierarchy contextHierarchy = (EnvDTE.UIHierarchy)contextWindow.Object;
			UIHierarchyItem item = GetAddReferenceItem(contextHierarchy, currentProj);
			if (item != null)
				item.UIHierarchyItems.Expanded = false;//Collpase it to avoid unwanted update for References node
		}

		/// <summary>
		/// Returns false both when the node is collapsed and when it is not found.
		/// </summary>
		public static bool IsAddReferenceExpanded(DTE ide, EnvDTE.Project currentProj)
		{
			EnvDTE.Window contextWindow = ide.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer);
			EnvDTE.UIHierarchy contextHierarchy = (EnvDTE.UIHierarchy)contextWindow.Object;
			UIHierarchyItem item = GetAddReferenceItem(contextHierarchy, currentProj);
			if (item != null)
				return item.UIHierarchyItems.Expanded;
			return false;
		}
		#endregion

		// template replacement -----------------------------------------------------------------------

		public static string ReadTemplate(string filePath)
		{
			// Reads the whole file and trims leading and trailing whitespace. FileMode.Open throws
			// if the file does not exist.
			using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
			using (StreamReader sr = new StreamReader(fs))
			{
				return sr.ReadToEnd().Trim();
			}
		}

		// return true if anything changed
		public static bool ReplaceCode(EnvDTE.ProjectItem pi, string[] findTestRegEx, string[] replaceText)
		{
			// Either array being null returns false before any document is opened.
			if (findTestRegEx == null | replaceText == null)
				return false;

			bool retVal = false;
			// Opens the item in code view without activating its window; a null result means the
			// item could not be opened as text.
			EnvDTE.TextDocument td = ActivateCodeDocument(pi, false);
			if (td != null)
			{
				//I assume the length of these array should be equal.
				//But the condition will be satisfied if the length differs.
				int count = findTestRegEx.Length;
				// Only pairs up to the shorter array are used, e.g. 3 patterns and 2 replacements
				// apply just the first two.
				if (replaceText.Length < findTestRegEx.Length)
					count = replaceText.Length;
				for (int i = 0; i < count; i++)
				{
					// Null or empty patterns are skipped, which also leaves their replacement
					// unused.
					if (findTestRegEx[i] == null || findTestRegEx[i] == string.Empty)
						continue;
					// Each pattern is replaced throughout the document, searching from its start;
					// FromStart is the only find option passed.
					bool ret = td.ReplaceText(findTestRegEx[i], replaceText[i], (int)vsFindOptions.vsFindOptionsFromStart);
					// Once any replacement reports a change, retVal stays true.
					retVal = retVal ? true : ret;
				}
			}
			return retVal;
		}

		// ComClass stuff -------------------------------------------------------------------------

		public static bool HasEligibleCOMClass(EnvDTE.ProjectItems pis)
		{
			// Returns true at the first item holding a qualifying class. A non-code item with
			// children is descended into recursively, so nested folders are searched too.
			if (pis == null)
				return false;
			foreach (EnvDTE.ProjectItem pi in pis)
			{
				if (pi.FileCodeModel == null)
				{
					// limited scanning (e.g. first level) for code classes inside folders etc.
					if (pi.ProjectItems != null && pi.ProjectItems.Count > 0)
					{
						if (HasEligibleCOMClass(pi.ProjectItems))
						{
							return true;
						}
					}
					continue;
				}
				else
				{
					if (HasEligibleCOMClass(pi))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Starts the search from a project's top-level items; a null project gives false.
		/// </summary>
		private static bool HasEligibleCOMClass(EnvDTE.Project p)
		{
			if (p == null)
				return false;
			return HasEligibleCOMClass(p.ProjectItems);
		}

		/// <summary>
		/// Single-item form: a code file is checked through its code model, and a non-code item is
		/// checked through its children.
		/// </summary>
		private static bool HasEligibleCOMClass(EnvDTE.ProjectItem pi)
		{
			if (pi == null)
				return false;
			if (pi.FileCodeModel == null)
			{
				// limited scanning (e.g. first level) for code classes inside folders etc.
				if (pi.ProjectItems != null && pi.ProjectItems.Count > 0)
				{
					if (HasEligibleCOMClass(pi.ProjectItems))
					{
						return true;
					}
				}
				return false;
			}
			else
			{
				return HasEligibleCOMClass(pi.FileCodeModel);
			}
		}

		/// <summary>
		/// Stops at the first qualifying class found in any top-level element.
		/// </summary>
		private static bool HasEligibleCOMClass(EnvDTE.FileCodeModel fcm)
		{
			// in the potential list if scanned top-level code element is code class it is added to the list
			// or if it's namespace it scans the namespace, if it is neither class nor namespace it is ignored
			foreach (EnvDTE.CodeElement element in fcm.CodeElements)
			{
				System.Collections.ArrayList eligibleClasses = GetCodeClasses(element);
				foreach (EnvDTE.CodeClass cclass in eligibleClasses)
				{
					if (IsEligibleCOMClass(cclass, fcm.Language))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Flattens nested namespaces. Classes are added, but classes nested inside classes are not
		/// visited. Any other element kind, such as an interface, struct or enum, yields an empty
		/// list.
		/// </summary>
		private static System.Collections.ArrayList GetCodeClasses(EnvDTE.CodeElement element)
		{
			System.Collections.ArrayList codeClasses = new System.Collections.ArrayList();

			if (element.Kind == EnvDTE.vsCMElement.vsCMElementNamespace)
			{
				EnvDTE.CodeNamespace cnn = (EnvDTE.CodeNamespace)element;
				foreach (EnvDTE.CodeElement cEl in cnn.Members)
				{
					codeClasses.AddRange(GetCodeClasses(cEl));
				}
			}
			else if (element.Kind == EnvDTE.vsCMElement.vsCMElementClass)
			{
				codeClasses.Add(element);
			}
			// ignore other element kinds
			return codeClasses;
		}

		/// <summary>
		/// Abstract or non-public classes never qualify. For C#, the value of a ComVisible
		/// attribute decides, and a class without one qualifies. For VB, the class must carry
		/// ComClass. Any other language returns false.
		/// </summary>
		public static bool IsEligibleCOMClass(EnvDTE.CodeClass cclass, string codeLanguage)
		{
			if (cclass.IsAbstract || cclass.Access != vsCMAccess.vsCMAccessPublic)
				return false;
			if (codeLanguage.Equals(CodeModelLanguageConstants.vsCMLanguageCSharp)) // VS2005 SDK: VSConstants.CodeLanguage.CSharp_Str =  {B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}
			{
				foreach (EnvDTE.CodeAttribute attribute in cclass.Attributes)
				{
					if (attribute.FullName.Equals("System.Runtime.InteropServices.ComVisibleAttribute"))
					{
						// bool.Parse accepts only "true" or "false" in any letter case; any other
						// attribute value text throws FormatException.
						return bool.Parse(attribute.Value);
					}
				}
				return true;
			}
			else if (codeLanguage.Equals(CodeModelLanguageConstants.vsCMLanguageVB)) // VS2005 SDK: VSConstants.CodeLanguage.VB_Str = {B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}
			{
				foreach (EnvDTE.CodeAttribute attribute in cclass.Attributes)
				{
					if (attribute.FullName.Equals("Microsoft.VisualBasic.ComClassAttribute"))
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// A null project, or one without items, yields an empty list.
		/// </summary>
		public static System.Collections.ArrayList EligibleCOMClasses(EnvDTE.Project p)
		{
			System.Collections.ArrayList classes = new System.Collections.ArrayList();
			if (p != null && p.ProjectItems != null)
			{
				classes.AddRange(EligibleCOMClasses(p.ProjectItems));
			}
			return classes;
		}

		/// <summary>
		/// Collects every qualifying class under the items. A non-code item recurses into its
		/// children. An item with no child collection is checked through its SubProject instead,
		/// and the project overload returns empty for a null SubProject.
		/// </summary>
		public static System.Collections.ArrayList EligibleCOMClasses(EnvDTE.ProjectItems pis)
		{
			System.Collections.ArrayList classes = new System.Collections.ArrayList();
			foreach (EnvDTE.ProjectItem pi in pis)
			{
				EnvDTE.FileCodeModel fcm = pi.FileCodeModel;
				if (fcm == null)
				{
					// limited scanning (e.g. first level) for code classes inside folders etc.
					if (pi.ProjectItems != null)
					{
						classes.AddRange(EligibleCOMClasses(pi.ProjectItems));
					}
					else
					{
						//or the Project is a web site without code; apply to Project
						classes.AddRange(EligibleCOMClasses(pi.SubProject));
					}
					continue;
				}
				// in the potential list if scanned top-level code element is code class it is added to the list
				// or if it is namespace it scans the namespace
				// if it is neither class nor namespace it is ignored
				foreach (EnvDTE.CodeElement element in fcm.CodeElements)
				{
					System.Collections.ArrayList eligibleClasses = GetCodeClasses(element);
					foreach (EnvDTE.CodeClass cclass in eligibleClasses)
					{
						if (IsEligibleCOMClass(cclass, fcm.Language))
						{
							classes.Add(cclass);
						}
					}
				}
			}
			return classes;
		}

		/// <summary>
		/// Returns the classes of one code file, filtered by IsEligibleCOMClass when bCOMClassOnly
		/// is true. An item without a code model yields an empty list.
		/// </summary>
		public static System.Collections.ArrayList GetCodeClasses(EnvDTE.ProjectItem pi, bool bCOMClassOnly)
		{
			System.Collections.ArrayList classes = new System.Collections.ArrayList();
			EnvDTE.FileCodeModel fcm = pi.FileCodeModel;
			if (fcm != null)
			{
				// in the potential list if scanned top-level code element is code class it is added to the list
				// or if it's namespace it scans the namespace, if it is neither class nor namespace it is ignored
				foreach (EnvDTE.CodeElement element in fcm.CodeElements)
				{
					System.Collections.ArrayList eligibleClasses = GetCodeClasses(element);
					if (bCOMClassOnly)
					{
						foreach (EnvDTE.CodeClass cclass in eligibleClasses)
						{
							if (IsEligibleCOMClass(cclass, fcm.Language))
							{
								classes.Add(cclass);
							}
						}
					}
					else
					{
						classes.AddRange(eligibleClasses);
					}
				}
			}
			return classes;
		}

		// help file stuff ------------------------------------------------------------------------

		public static bool IsHelpFileAvailable
		{
            get
            {
                // The help file counts as available only if it exists at that fixed path under the
                // install directory.
                string developerKitDir = Path.Combine(InstallConfiguration.ArcGISInstall, @"DeveloperKit\Help\VsNet");
                string helpFile =  Path.Combine(developerKitDir, "Net.HxS");
                return File.Exists(helpFile);
            }
		}

		/// <summary>
		/// Casts DTE to the OLE service provider and queries the UI shell service for IUnknown. The
		/// raw pointer's reference is released in finally once the runtime wrapper holds its own.
		/// Returns null when QueryService fails.
		/// </summary>
		public static IVsUIShell GetUIShell(DTE ide)
		{
			IVsUIShell shell = null;
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider provider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)ide;
			Guid uiShellServiceId = typeof(SVsUIShell).GUID;
			IntPtr ppObj;
			Guid iUnknownId = Microsoft.VisualStudio.VSConstants.IID_IUnknown;

			int hr = provider.QueryService(ref uiShellServiceId, ref iUnknownId, out ppObj);
			if (hr == Microsoft.VisualStudio.VSConstants.S_OK)
			{
				try
				{
					object ppvObject = System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ppObj);
					shell = (IVsUIShell)ppvObject;
				}
				finally
				{
					System.Runtime.InteropServices.Marshal.Release(ppObj);
				}
			}
			return shell;
		}

		private static IVsHelpSystem GetVSHelp(DTE ide)
		{
			// Tries the global service provider first, and queries DTE the same way as GetUIShell
			// only when that returns null.
			IVsHelpSystem helpSys = (IVsHelpSystem)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsHelpService));
			if (helpSys == null && ide != null)
			{
				Microsoft.VisualStudio.OLE.Interop.IServiceProvider provider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)ide;
				Guid helpServiceId = typeof(SVsHelpService).GUID;
				IntPtr ppObj;
				Guid iUnknownId = Microsoft.VisualStudio.VSConstants.IID_IUnknown;

				int hr = provider.QueryService(ref helpServiceId, ref iUnknownId, out ppObj);
				if (hr == Microsoft.VisualStudio.VSConstants.S_OK)
				{
					try
					{
						object ppvObject = System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ppObj);
						helpSys = (IVsHelpSystem)ppvObject;
					}
					finally
					{
						System.Runtime.InteropServices.Marshal.Release(ppObj);
					}
				}				
			}
			return helpSys;
		}

		// keyword is a valid VSHelp keyword, do not content the 'F1: ' prefix
		public static bool ShowVSHelpByKeyword(DTE ide, string keyword)
		{
			// Returns true only when the help file exists, the help service is found and the topic
			// lookup returns S_OK. If the help file is missing, an error box is shown and false is
			// returned. ActivateHelpSystem's result is not checked.
			bool bOK = false;
			if (IsHelpFileAvailable)
			{
				IVsHelpSystem helpSys = GetVSHelp(ide);
				if (helpSys != null)
				{
					helpSys.ActivateHelpSystem(IntPtr.Zero);
					int hr = helpSys.DisplayTopicFromIdentifier(keyword, IntPtr.Zero, IntPtr.Zero);
					if (hr == Microsoft.VisualStudio.VSConstants.S_OK)
						bOK = true;
				}
			}
			else
			{
				string status = ArcGISIntegration.GetResourceString("WarningMissingHelp");
				System.Windows.Forms.MessageBox.Show(string.Format(status, Environment.NewLine), PackageUtility.PackageName, 
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			return bOK;
		}

		public static bool ShowVSHelp(DTE ide, string URL)
		{
			// Same flow as ShowVSHelpByKeyword, but the topic is opened by URL.
			bool bOK = false;
			if (IsHelpFileAvailable)
			{
				IVsHelpSystem helpSys = GetVSHelp(ide);
				if (helpSys != null)
				{
					helpSys.ActivateHelpSystem(IntPtr.Zero);
					int hr = helpSys.DisplayTopicFromURL(URL, IntPtr.Zero);
					if (hr == Microsoft.VisualStudio.VSConstants.S_OK)
						bOK = true;
				}
			}
			else
			{
				string status = ArcGISIntegration.GetResourceString("WarningMissingHelp");
				System.Windows.Forms.MessageBox.Show(string.Format(status, Environment.NewLine), PackageUtility.PackageName,
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			return bOK;
		}

		/// <summary>
		/// Scans line by line from the line after txtSel while before limitEndPt, counting nested
		/// region starts (keyword plus a space) and ends. Returns the end of the line that closes
		/// the outermost region, or null if none closes before the limit. The opening line is
		/// txtSel's own, so the count starts at 1 for it.
		/// </summary>
		public static EnvDTE.TextPoint SelectEntireRegion(EnvDTE.EditPoint txtSel, string startRegionKeyword, string endRegionKeyword, string commentstr, EnvDTE.TextPoint limitEndPt)
		{
			// The count starts at 1 for txtSel's line, and dest moves down before each read, so
			// that line itself is never re-read. A start line must begin with the keyword followed
			// by a space; an end line must equal the keyword exactly once trimmed. Example:
			// "#region A" (txtSel's line), "#region B", "#endregion", "#endregion" give counts 2,
			// 1, 0, and the method returns the end of the fourth line.
			int region = 1;

			EnvDTE.EditPoint dest = txtSel.CreateEditPoint();
			while (dest.LessThan(limitEndPt))
			{
				dest.LineDown(1);
				dest.StartOfLine();
				string destLineText = dest.GetText(dest.LineLength).Trim();

				if (destLineText.StartsWith(startRegionKeyword + " "))
					region++;
				else if (destLineText.Equals(endRegionKeyword))
				{
					region--;
					if (region == 0)
					{
						dest.EndOfLine();						
						return dest;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Opens the item in code view, activating the window only when open is true, and returns
		/// its TextDocument. Any exception during open or cast yields null.
		/// </summary>
		public static EnvDTE.TextDocument ActivateCodeDocument(EnvDTE.ProjectItem pi, bool open)
		{
			if (pi == null)
				return null;
			try
			{
				EnvDTE.Window win = pi.Open(EnvDTE.Constants.vsViewKindCode);
				if(win == null) return null;
				if(open)
					win.Activate();
				return (EnvDTE.TextDocument)pi.Document.Object("TextDocument");
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Opens the designer view and returns its window, activating it only when open is true;
		/// any exception yields null.
		/// </summary>
		public static EnvDTE.Window ActivateDesignerDocument(EnvDTE.ProjectItem pi, bool open)
		{
			if (pi == null)
				return null;
			
			try
			{
				EnvDTE.Window win = pi.Open(EnvDTE.Constants.vsViewKindDesigner);
				if (win != null)
				{
					if (open)
						win.Activate();
				}
				return win;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Each entry has the form "assemblyName;className". Entries whose class name already
		/// matches a toolbox item TypeName in the tab are skipped. Each remaining entry loads its
		/// assembly name from installDir\assemblyName.dll and is added as a .NET component named
		/// "className," followed by the assembly's full name.
		/// </summary>
		internal static void AddComponentToToolbox(_DTE ide, System.Drawing.Design.IToolboxService ts, string[] axComponents)
		{
			if (axComponents == null || axComponents.Length == 0)
				return;

			EnvDTE.ToolBoxTab ESRITab = GetToolboxTab(ide);
			ESRITab.Activate();
			ts.SelectedCategory = ESRITab.Name;
			System.Collections.Specialized.StringCollection toAdd = new System.Collections.Specialized.StringCollection();
			System.Drawing.Design.ToolboxItemCollection items = ts.GetToolboxItems(ESRITab.Name);

			foreach (string axComponent in axComponents)
			{
				// Taking text after the last ';' leaves the whole string when there is no ';',
				// because LastIndexOf returns -1.
				string classid = axComponent.Substring(axComponent.LastIndexOf(';') + 1);
				bool bAlreadyExist = false;
				foreach (System.Drawing.Design.ToolboxItem item in items)
				{
					if (classid.Equals(item.TypeName))
					{
						bAlreadyExist = true;
						break;
					}
				}
				if (!bAlreadyExist)
				{
					toAdd.Add(axComponent);
				}
			}

			EnvDTE.ToolBoxItems ESRInodes = ESRITab.ToolBoxItems;
			string ESRIDotNetPath = InstallConfiguration.ArcGISInstallDotNet(ArcGISProduct.Unknown);

			foreach (string cmp in toAdd)
			{
				string assemblyname = cmp.Substring(0, cmp.LastIndexOf(';'));
				assemblyname = Path.Combine(ESRIDotNetPath, assemblyname + ".dll");
				// GetAssemblyName sits outside the try, so a missing or invalid DLL throws out of
				// the method, and entries after it are not added.
				AssemblyName an = AssemblyName.GetAssemblyName(assemblyname);
				string className = cmp.Substring(cmp.LastIndexOf(';') + 1);
				try
				{
					ESRInodes.Add(string.Empty, className + "," + an.FullName, EnvDTE.vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent);
				}
				catch (System.Exception innerEx)
				{
					//add tool box item failed
					System.Diagnostics.Debug.Assert(false, innerEx.Message);
				}
			}
		}

		/// <summary>
		/// Finds the tab whose name equals the literal exactly (case-sensitive), and creates that
		/// tab when none exists.
		/// </summary>
		private static EnvDTE.ToolBoxTab GetToolboxTab(_DTE ide)
		{
			EnvDTE.ToolBox toolbox = (EnvDTE.ToolBox)ide.Windows.Item(EnvDTE.Constants.vsWindowKindToolbox).Object;
			EnvDTE.ToolBoxTabs tabs = toolbox.ToolBoxTabs;
			EnvDTE.ToolBoxTab ESRITab = null;
			foreach (EnvDTE.ToolBoxTab tab in tabs)
			{
				if (tab.Name.Equals("ESRI"))
				{
					ESRITab = tab;
					break;
				}
			}

			if (ESRITab == null)
			{
				ESRITab = tabs.Add("ESRI");
			}
			return ESRITab;
		}
	}
}
