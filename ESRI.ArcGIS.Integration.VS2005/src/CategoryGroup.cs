/*
 * A dialog for picking component categories by group: checking an entry in the group list adds
 * that group's categories to the category list. Unchecking it removes those categories again.
 * Categories the picker's own list shows as checked appear in bold and cannot be unchecked here. A
 * cache keyed by category ID keeps one ListViewItem per category, so toggling groups reuses items
 * and keeps their check state. A reference count of IDs per checked group decides when an item may
 * leave the list. The form is built around a picker, then FillList or ResetList fills it before
 * showing, and the properties read the result afterwards.
 */
using System;
using System.Drawing;
using System.Collections;

using System.Collections.Specialized;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using EnvDTE;
using System.Windows;
using System.Windows.Forms ;
using System.ComponentModel;
using textmgr = Microsoft.VisualStudio.TextManager.Interop;
using shellinterop = Microsoft.VisualStudio.Shell.Interop;
namespace ESRI.ArcGIS.Integration.VS2005
{
	internal class CategoryGroup : System.Windows.Forms.Form
	{
		#region Variables
		/// <summary>
		/// One ListViewItem per category ID, reused whenever a group brings that ID back; ResetList
		/// empties it while FillList keeps it, so items keep their Checked state across FillList
		/// calls.
		/// </summary>
		private System.Collections.Hashtable m_categoryItems;
		/// <summary>
		/// Each checked group that supplies an ID adds one entry and unchecking it removes one, so
		/// duplicates act as a count and Contains tells whether any checked group still supplies
		/// the ID.
		/// </summary>
		private StringCollection m_solidChecks;    // permanent checks
		/// <summary>
		/// IDs supplied by groups that were turned gray instead of unchecked because they still
		/// hold bold categories.
		/// </summary>
		private StringCollection m_grayChecks;     // indeterminate checks
		private ComponentCategoryPicker m_picker;
		/// <summary>
		/// Kept in a field so FillList and ResetList can detach and reattach the same delegate
		/// around refilling lstGroup.
		/// </summary>
		private	ItemCheckEventHandler m_itemCheckHandler;
		private System.Windows.Forms.Label lblFilter;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.ContextMenu ctxCheck;
		private System.Windows.Forms.MenuItem mnuSel;
		private System.Windows.Forms.MenuItem mnuClear;
		private System.Windows.Forms.CheckedListBox lstGroup;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListView lstCategories;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button btnReset;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion 

		#region Constructors
		/// <summary>
		/// InitializeComponent does not wire lstGroup.ItemCheck; the handler is attached only
		/// inside FillList or ResetList, so group checks do nothing to the category list until one
		/// of them has run.
		/// </summary>
		public CategoryGroup(ComponentCategoryPicker picker)
		{
			InitializeComponent();
			m_picker = picker;
			m_itemCheckHandler = new ItemCheckEventHandler(this.lstGroup_ItemCheck);
		}
		#endregion Constructors
		#region General Overrides
		/// <summary>
		/// The cache and both ID collections are dropped whether or not disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			if( m_categoryItems != null)
			{
				m_categoryItems.Clear();
				m_categoryItems = null;
			}
			m_solidChecks = null;
			m_grayChecks = null;

			base.Dispose( disposing );
		}
		#endregion General Overrides
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblFilter = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.ctxCheck = new System.Windows.Forms.ContextMenu();
			this.mnuSel = new System.Windows.Forms.MenuItem();
			this.mnuClear = new System.Windows.Forms.MenuItem();
			this.lstGroup = new System.Windows.Forms.CheckedListBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnReset = new System.Windows.Forms.Button();
			this.lstCategories = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader("(none)");
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblFilter
			// 
			this.lblFilter.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblFilter.Location = new System.Drawing.Point(8, 8);
			this.lblFilter.Name = "lblFilter";
			this.lblFilter.Size = new System.Drawing.Size(389, 24);
			this.lblFilter.TabIndex = 10;
			this.lblFilter.Text = "Groups:";
			this.lblFilter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(317, 29);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(237, 29);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(72, 24);
			this.btnOK.TabIndex = 8;
			this.btnOK.Text = "OK";
			// 
			// ctxCheck
			// 
			this.ctxCheck.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.mnuSel,
																					 this.mnuClear});
			this.ctxCheck.Popup += new System.EventHandler(this.ctxCheck_Popup);
			// 
			// mnuSel
			// 
			this.mnuSel.Index = 0;
			this.mnuSel.Text = "Select All";
			this.mnuSel.Click += new System.EventHandler(this.mnuSel_Click);
			// 
			// mnuClear
			// 
			this.mnuClear.Index = 1;
			this.mnuClear.Text = "Clear All";
			this.mnuClear.Click += new System.EventHandler(this.mnuClear_Click);
			// 
			// lstGroup
			// 
			this.lstGroup.ContextMenu = this.ctxCheck;
			this.lstGroup.Dock = System.Windows.Forms.DockStyle.Top;
			this.lstGroup.Location = new System.Drawing.Point(8, 32);
			this.lstGroup.Name = "lstGroup";
			this.lstGroup.Size = new System.Drawing.Size(389, 116);
			this.lstGroup.Sorted = true;
			this.lstGroup.TabIndex = 11;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(8, 148);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(389, 5);
			this.splitter1.TabIndex = 12;
			this.splitter1.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnReset);
			this.panel1.Controls.Add(this.btnOK);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(8, 352);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(389, 53);
			this.panel1.TabIndex = 14;
			// 
			// btnReset
			// 
			this.btnReset.Location = new System.Drawing.Point(0, 3);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(100, 24);
			this.btnReset.TabIndex = 16;
			this.btnReset.Text = "Reset List";
			this.btnReset.UseVisualStyleBackColor = true;
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// lstCategories
			// 
			this.lstCategories.CheckBoxes = true;
			this.lstCategories.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.columnHeader1,
																							 this.columnHeader2});
			this.lstCategories.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstCategories.FullRowSelect = true;
			this.lstCategories.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lstCategories.Location = new System.Drawing.Point(8, 153);
			this.lstCategories.Name = "lstCategories";
			this.lstCategories.Size = new System.Drawing.Size(389, 199);
			this.lstCategories.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lstCategories.TabIndex = 15;
			this.lstCategories.UseCompatibleStateImageBehavior = false;
			this.lstCategories.View = System.Windows.Forms.View.Details;
			this.lstCategories.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstCategories_ItemCheck);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Available Component Categories";
			this.columnHeader1.Width = 250;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Category ID";
			this.columnHeader2.Width = 80;
			// 
			// CategoryGroup
			// 
			this.ClientSize = new System.Drawing.Size(405, 413);
			this.Controls.Add(this.lstCategories);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.lstGroup);
			this.Controls.Add(this.lblFilter);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "CategoryGroup";
			this.Padding = new System.Windows.Forms.Padding(8);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select component categories";
			this.Load += new System.EventHandler(this.CategoryGroup_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion Windows Form Designer generated code
		#region Public Utilities
		// reset collections and clear the list of registered component categories
		public void ResetList()
		{
			if( m_picker == null )
				return;

			// Passing true empties the item cache, so every category item is rebuilt and loses
			// earlier check state.
			ResetCollections(true);

			// fill in group list
			// prevent fire event
			lstGroup.ItemCheck -= m_itemCheckHandler;
			lstGroup.Items.Clear();
			lstGroup.Items.AddRange(m_picker.FilterGroups);
			// reactive event
			lstGroup.ItemCheck += m_itemCheckHandler;

			// fill in category list
			lstCategories.Items.Clear();

			// select common component category
			int common = lstGroup.Items.IndexOf(ComponentCategoryPicker.CommonGroup);
			// The handler is attached again here, so this check runs lstGroup_ItemCheck and adds
			// the common group's categories.
			if( common > -1 )
				lstGroup.SetItemChecked(common, true);
			// The picker's saved group selection becomes just the common group, so a later
			// FillList rechecks only that group.
			m_picker.SelectedGroups.Clear();
			m_picker.SelectedGroups.Add(ComponentCategoryPicker.CommonGroup);
			FormatRegisteredCategories();
			btnOK.Enabled = (lstCategories.CheckedIndices.Count > 0);
		}

		public void FillList()
		{
			if( m_picker == null )
				return;

			// Passing false keeps cached items, so categories keep the Checked state they had when
			// the dialog last closed.
			ResetCollections(false);

			// prevent fire event
			lstGroup.ItemCheck -= m_itemCheckHandler;
			lstCategories.Items.Clear();
			lstGroup.Items.Clear();
			lstGroup.Items.AddRange(m_picker.FilterGroups);
			// reactive event
			lstGroup.ItemCheck += m_itemCheckHandler;

			StringCollection selected = m_picker.SelectedGroups;
			for(int i = 0; i < lstGroup.Items.Count; i++)
			{
				// Groups match by display text; each SetItemChecked fires lstGroup_ItemCheck,
				// which loads that group's categories before the bolding pass.
				if( selected.Contains(lstGroup.Items[i].ToString() ))
				{
					lstGroup.SetItemChecked(i,true);
				}
			}
			FormatRegisteredCategories();
			btnOK.Enabled = (lstCategories.CheckedIndices.Count > 0);

			// Sizes both columns to the longest name and ID now in the list.
			lstCategories.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
		}

		// format the boldness of the category list based on the registered categories
		private void FormatRegisteredCategories()
		{
			// add checked categories
			StringCollection catList = new StringCollection();
			// First pass: ensure a cached item exists for each category checked in the picker's
			// list and collect those IDs as the bold set.
			foreach(ListViewItem item in m_picker.lstCategories.CheckedItems)
			{
				string id = item.Name;
				if( !m_categoryItems.Contains(id) )
				{
					ListViewItem newItem = new ListViewItem(m_picker.CategoryFriendlyName(id));
					newItem.SubItems.Add(id);
					newItem.Name = id;
					newItem.ToolTipText = "CatID: " + id;
					m_categoryItems.Add(id, newItem);
				}
				catList.Add(item.Name);
			}
			// present bold font on allowed categories
			foreach(DictionaryEntry entry in m_categoryItems)
			{
				string id = entry.Key.ToString();
				ListViewItem item = (ListViewItem)entry.Value;
				// Second pass: cached items in the bold set are bolded, added to the list if
				// absent and checked; all others return to the regular font so they can be
				// unchecked again.
				if( catList.Contains(id) )
				{
					item.Font = new Font(this.Font, FontStyle.Bold);
					if( item.ListView == null)
					{
						lstCategories.Items.Add(item);
						// A bold category added without a group keeps any of its groups that are
						// not checked as gray, so the group list shows where it came from.
						IndeterminateCheckGroup(id);
					}
					item.Checked = true;
				}
				else
				{
					item.Font = this.Font;
				}
			}
			// add checked categories in the listview (from VB template)
			foreach(ListViewItem item in m_picker.lstCategories.Items)
			{
				// Third pass: every named item in the picker's list, checked there or not, is
				// placed in this list and checked.
				string id = item.Name;
				if( id == null || id == string.Empty )
				{
					continue;
				}

				ListViewItem newItem = null;
				if( !m_categoryItems.Contains(id) )
				{
					System.Diagnostics.Trace.WriteLine("should exist but not");
					newItem = new ListViewItem(m_picker.CategoryFriendlyName(id));
					newItem.SubItems.Add(id);
					newItem.Name = id;
					m_categoryItems.Add(id, newItem);
				}
				else
				{
					newItem = (ListViewItem)m_categoryItems[id];
				}

				newItem.Checked = true;
				if( newItem.ListView == null )
				{
					lstCategories.Items.Add(newItem);
					IndeterminateCheckGroup(id);
				}
			}
		}

		// synchronize the listview content based on item.checked property
		public void SynchronizeListViews()
		{
			// Unchecks categories in this list that no longer appear in the picker's list,
			// matching by Name.
			StringCollection catList = new StringCollection();
			foreach(ListViewItem item in m_picker.lstCategories.Items)
			{
				catList.Add(item.Name);
			}
			// Items are collected first so their Checked flag is not changed while CheckedItems is
			// being enumerated.
			ArrayList removed = new ArrayList();
			foreach( ListViewItem item in lstCategories.CheckedItems)
			{
				if( !catList.Contains(item.Name))
				{
					removed.Add(item);
				}
			}

			foreach( ListViewItem item in removed )
			{
				item.Checked = false;
			}
		}

		/// <summary>
		/// Grays a category's groups only when none of them is checked. Example: a category in
		/// groups A and B, both unchecked, turns both gray. SetItemCheckState fires
		/// lstGroup_ItemCheck, which returns at once for Indeterminate.
		/// </summary>
		private void IndeterminateCheckGroup(string catID)
		{
			string[] groups = m_picker.Groups(catID);
			bool hasCheckedGroup = false;
			foreach(string grp in groups)
			{
				if( lstGroup.CheckedItems.Contains(grp) )
				{
					hasCheckedGroup = true;
					break;
				}
			}
			if( !hasCheckedGroup )
			{
				foreach(string grp in groups)
				{
					int idx = lstGroup.Items.IndexOf(grp);
					if( idx > -1 )
					{
						if( lstGroup.GetItemCheckState(idx) == CheckState.Unchecked )
							lstGroup.SetItemCheckState(idx, CheckState.Indeterminate);
					}
				}
			}
		}		
		#endregion Public Utilities

		#region Event Handlers
		/// <summary>
		/// The cache is created on first use and cleared only when reset is true; the solid and
		/// gray ID sets always start empty.
		/// </summary>
		private void ResetCollections(bool reset)
		{
			if( m_categoryItems == null )
			{
				m_categoryItems = new Hashtable();
			}
			else if( reset )
			{
				m_categoryItems.Clear();
			}

			// group membership
			if( m_solidChecks == null)
			{
				m_solidChecks = new StringCollection();
			}
			m_solidChecks.Clear();

			if( m_grayChecks == null)
			{
				m_grayChecks = new StringCollection();
			}
			m_grayChecks.Clear();
		}

		/// <summary>
		/// ItemCheck fires before the change takes effect, so CheckedIndices still counts the item
		/// being unchecked.
		/// </summary>
		private void lstCategories_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// for bolded ones, no uncheck
			if( e.NewValue == CheckState.Unchecked )
			{
				ListViewItem item = lstCategories.Items[e.Index];
				// Bold categories are registered by the picker and are forced back to checked.
				if( item.Font.Style == FontStyle.Bold )
				{
					e.NewValue = CheckState.Checked;
				}
			}

			// ai requires at least one category checked
			if( e.NewValue == CheckState.Unchecked )
			{
				// Example: two items checked, one being unchecked, gives a count of 2, which is
				// more than 1, so OK stays enabled because one remains.
				btnOK.Enabled = lstCategories.CheckedIndices.Count > 1;
			}
			else
			{
				btnOK.Enabled = true;
			}
		}
		/// <summary>
		/// Keeps the category list and the solid and gray ID sets in step with one group's check
		/// state.
		/// </summary>
		private void lstGroup_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if( m_picker == null )
				return;

			// Indeterminate comes only from code setting gray states, such as
			// IndeterminateCheckGroup or the reassignment below, and needs no category changes.
			if( e.NewValue == CheckState.Indeterminate )
				return;

			// if it is mouse click on checkbox, will be check or uncheck
			// if it is keyboard spacebar on checkbox, need increment through
			//     indeterminate state
			// if CTRL-check, additionally check items
			bool AdditionalCheck = (Control.ModifierKeys == Keys.Control);
			string currGroup = lstGroup.Items[e.Index].ToString();
			StringCollection catList = m_picker.GetCategories(new String[]{currGroup}, true);

			// keyboard spacebar indeterminate case
			if( e.CurrentValue == CheckState.Indeterminate )
			{
				// A gray group goes to Checked on the next toggle instead of to Unchecked.
				e.NewValue = CheckState.Checked;
			}

			lstCategories.SuspendLayout();		// force to update once

			if( e.NewValue == CheckState.Checked )
			{
				foreach( string id in catList)
				{
					ListViewItem newItem = null;
					if( m_categoryItems.Contains(id) )
					{
						newItem = m_categoryItems[id] as ListViewItem;
						// Cached items keep their own check state unless Ctrl is held; new items
						// always start checked.
						if( AdditionalCheck )
						{
							newItem.Checked = true;
						}
					}
					else
					{
						newItem = new ListViewItem(m_picker.CategoryFriendlyName(id));
						newItem.SubItems.Add(id);
						newItem.Name = id;
						newItem.ToolTipText = "CatID: " + id;
						newItem.Checked = true;
						m_categoryItems.Add(id, newItem);
					}
					m_solidChecks.Add(id);

					// A gray group turning solid no longer counts its IDs as gray.
					if( e.CurrentValue == CheckState.Indeterminate && m_grayChecks.Contains(id) )
					{
						m_grayChecks.Remove(id);
					}

					// item is newly added
					if( newItem.ListView == null)
					{
						lstCategories.Items.Add(newItem);
					}
				}
			}
			else if( e.NewValue == CheckState.Unchecked )
			{
				// make sure it will not be cleared
				if( e.CurrentValue == CheckState.Checked)
				{
					// A checked group that still holds a bold category becomes gray instead of
					// unchecked, so that category's group stays marked.
					foreach( ListViewItem item in lstCategories.Items)
					{
						if( item.Font.Style == FontStyle.Bold &&
							catList.Contains(item.Name))
						{
							e.NewValue = CheckState.Indeterminate;
							break;
						}
					}
				}


				foreach( string id in catList)
				{
					if( !m_categoryItems.Contains(id))
					{
						System.Diagnostics.Trace.WriteLine("Trying to remove nonexisted item: " + id);
						continue;
					}
					if( m_solidChecks.Contains(id))
					{
						m_solidChecks.Remove(id);
					}
					else
					{
						System.Diagnostics.Trace.WriteLine("remove from list but it is not on list: " + id);
					}

					bool remove = true;
					ListViewItem uncheckedItem = (ListViewItem)m_categoryItems[id];
					// For a gray result, bold items are kept; only regular-font items may leave
					// the list.
					if( e.NewValue == CheckState.Indeterminate )
					{
						m_grayChecks.Add(id);
						// only remove those not originally in the category list
						remove = uncheckedItem.Font.Style == FontStyle.Regular;
					}

					// Example: groups A and B both checked and both supplying an ID give two
					// entries; unchecking A leaves one, so the item stays until B is unchecked.
					if( remove && !m_solidChecks.Contains(id) )
					{
						if( uncheckedItem.ListView == null)
						{
							System.Diagnostics.Trace.WriteLine("remove from list but it is not on list: " + id);
						}
						else
						{
							uncheckedItem.Remove();
						}
					}
				}
			}
			lstCategories.ResumeLayout();

			// Recomputed once after all additions and removals.
			btnOK.Enabled = lstCategories.CheckedIndices.Count > 0;
		}

		/// <summary>
		/// The sender is either the menu item, so the target is the list the context menu opened
		/// on, or a CheckedListBox passed in directly, as btnReset_Click does.
		/// </summary>
		private void mnuSel_Click(object sender, System.EventArgs e)
		{
			CheckedListBox currentCheck = null;
			if( sender is MenuItem )
			{
				ContextMenu parent = (ContextMenu)((MenuItem)sender).Parent;
				currentCheck = parent.SourceControl as CheckedListBox;

			}
			else
			{
				currentCheck = sender as CheckedListBox;
			}
			if( currentCheck == null)
				return;

			Cursor.Current = Cursors.WaitCursor;

			currentCheck.SuspendLayout();
			for(int i = 0; i < currentCheck.Items.Count; i++)
			{
				// For lstGroup, each call fires lstGroup_ItemCheck, so every group's categories
				// are loaded one group at a time.
				currentCheck.SetItemChecked(i, true);
			}
			currentCheck.ResumeLayout();
			
			Cursor.Current = Cursors.Default;
		}

		private void mnuClear_Click(object sender, System.EventArgs e)
		{
			CheckedListBox currentCheck = null;
			if( sender is MenuItem )
			{
				ContextMenu parent = (ContextMenu)((MenuItem)sender).Parent;
				currentCheck = parent.SourceControl as CheckedListBox;

			}
			else
			{
				currentCheck = sender as CheckedListBox;
			}
			if( currentCheck == null)
				return;

			Cursor.Current = Cursors.WaitCursor;

			currentCheck.SuspendLayout();
			for(int i = 0; i < currentCheck.Items.Count; i++)
			{
				// Only fully checked groups are cleared; gray groups stay gray.
				if( currentCheck.GetItemCheckState(i) == CheckState.Checked )
					currentCheck.SetItemChecked(i, false);
			}
			currentCheck.ResumeLayout();

			Cursor.Current = Cursors.Default;

		}

		/// <summary>
		/// Clear All is enabled when at least one item is fully checked, since CheckedIndices
		/// includes gray items. Select All is enabled unless every item is in CheckedIndices and
		/// none is gray. Example: three items all in CheckedIndices with one gray enables both menu
		/// items.
		/// </summary>
		private void ctxCheck_Popup(object sender, System.EventArgs e)
		{
			ContextMenu parent = (ContextMenu)sender;
			if( parent.SourceControl is CheckedListBox )
			{
				CheckedListBox CheckParent = (CheckedListBox) parent.SourceControl;
				if( CheckParent.CheckedIndices.Count == 0 )
				{
					mnuClear.Enabled = false;
					mnuSel.Enabled = true;
					return;
				}
				else
				{
					bool enable = false;
					foreach(int idx in CheckParent.CheckedIndices)
					{
						if( CheckParent.GetItemCheckState(idx) == CheckState.Checked)
						{
							enable = true;
							break;
						}
					}
					mnuClear.Enabled = enable;
					if(CheckParent.CheckedIndices.Count == CheckParent.Items.Count )
					{
						enable = false;
						foreach(int idx in CheckParent.CheckedIndices)
						{
							if( CheckParent.GetItemCheckState(idx) == CheckState.Indeterminate)
							{
								enable = true;
								break;
							}
						}
						mnuSel.Enabled = enable;
					}
					else
					{
						mnuSel.Enabled = true;
					}
				}
			}

		}

		/// <summary>
		/// Replaces the built-in English captions with resource strings.
		/// </summary>
		private void CategoryGroup_Load(object sender, System.EventArgs e)
		{
			lblFilter.Text = ArcGISIntegration.GetResourceString("ComponentCategoryGroups");
			columnHeader1.Text = ArcGISIntegration.GetResourceString("ComponentCategoryAvailable");
			btnOK.Text = ArcGISIntegration.GetResourceString("ButtonOK");
			btnCancel.Text = ArcGISIntegration.GetResourceString("ButtonCancel");
			Text = ArcGISIntegration.GetResourceString("ComponentCategoryListTitle");

			mnuClear.Text = ArcGISIntegration.GetResourceString("MenuClearAll");
			mnuSel.Text = ArcGISIntegration.GetResourceString("MenuSelectAll");
			btnReset.Text = ArcGISIntegration.GetResourceString("ComponentResetList");
			columnHeader2.Text = ArcGISIntegration.GetResourceString("ComponentCategoryCatIDs");
		}
		#endregion Event Handlers

		#region Properties
		/// <summary>
		/// Returns only fully checked groups; gray ones are left out, and no checks give an empty
		/// array.
		/// </summary>
		public string[] SelectedGroups
		{
			get
			{
				StringCollection groups = new StringCollection();
				int checkedItems = lstGroup.CheckedIndices.Count;
				for(int i = 0; i < checkedItems; i++)
				{
					int idx = lstGroup.CheckedIndices[i];

					if( lstGroup.GetItemCheckState(idx) == CheckState.Checked)
					{
						groups.Add(lstGroup.Items[idx].ToString() );
					}
				}

				if( groups.Count > 0 )
				{
					string[] retValue = new string[groups.Count];
					groups.CopyTo(retValue,0);
					return retValue;
				}
				return new string[0];
			}
		}

		/// <summary>
		/// IDs of every checked category, bold or not.
		/// </summary>
		public StringCollection SelectedCategories
		{
			get
			{
				int checkedItems = lstCategories.CheckedItems.Count;
				StringCollection retValue = new StringCollection();
				for(int i = 0; i < checkedItems; i++)
				{
					retValue.Add(lstCategories.CheckedItems[i].Name);
				}

				return retValue;
			}
		}

		/// <summary>
		/// IDs of checked categories that are bold, meaning registered in the picker's list.
		/// </summary>
		public StringCollection CheckedCategories
		{
			get
			{
				int checkedItems = lstCategories.CheckedItems.Count;
				StringCollection retValue = new StringCollection();
				for(int i = 0; i < checkedItems; i++)
				{
					ListViewItem item = lstCategories.CheckedItems[i];
					if( item.Font.Style == FontStyle.Bold)
						retValue.Add(item.Name);
				}
				return retValue;
			}
		}

		/// <summary>
		/// Needs FillList or ResetList to have run so the cache exists. Returns IDs that are on the
		/// list, checked, and still supplied by at least one checked group.
		/// </summary>
		public StringCollection PersistCategories
		{
			get
			{
				StringCollection retValue = new StringCollection();
				foreach(DictionaryEntry entry in m_categoryItems)
				{
					ListViewItem item = (ListViewItem) entry.Value;
					if( item.ListView != null && item.Checked )
					{
						string id = (string)entry.Key;
						if( m_solidChecks.Contains(id))
							retValue.Add(id);
					}
				}
				return retValue;
			}
		}

		#endregion Properties

		private void btnReset_Click(object sender, System.EventArgs e)
		{
			// clear all
			mnuClear_Click(lstGroup, new EventArgs());
			// select *Common
			int idx = lstGroup.Items.IndexOf(ComponentCategoryPicker.CommonGroup);
			if( idx > -1)
			{
				lstGroup.SetItemChecked(idx, true);
				// Every cached item still on the list is rechecked, not only the common group's
				// items.
				foreach(ListViewItem item in m_categoryItems.Values )
				{
					if( item.ListView != null )
						item.Checked = true;
				}
			}
		}

	}
}
