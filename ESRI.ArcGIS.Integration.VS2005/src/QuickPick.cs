/*
 * A modal dialog of checkbox items for building blocks. Callers load names through the CheckBlocks
 * and UncheckBlocks setters, and each item keeps its starting checked state in Tag. After the
 * dialog closes, the getters report only items whose state differs from that start. The context
 * menu can check all items, clear all, apply the default set, or restore the starting states.
 */
namespace ESRI.ArcGIS.Integration.VS2005
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;

	internal partial class QuickPick : Form
	{
		private ListView lvwBlocks;
		private ContextMenuStrip ctxOptions;
		private ToolStripMenuItem selectAllToolStripMenuItem;
		private ToolStripMenuItem clearAllToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem resetToolStripMenuItem;
		private ToolStripMenuItem revertChangesToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem1;

		public QuickPick()
		{
			InitializeComponent();
		}

		private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem itm in lvwBlocks.Items)
				itm.Checked = true;
		}

		private void clearAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem itm in lvwBlocks.Items)
				itm.Checked = false;
		}

		private void resetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// DefaultBlocks is a '|'-separated list, so "A|B" checks the items A and B and
			// unchecks all others; matching is exact and case-sensitive.
			List<string> defaultBlocks = new List<string>(ReferencePicker.DefaultBlocks.Split('|'));

			foreach (ListViewItem itm in lvwBlocks.Items)
				itm.Checked = defaultBlocks.Contains(itm.Text);
		}

		private void revertChangesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Tag holds the starting check state that AddListItem stored.
			foreach (ListViewItem itm in lvwBlocks.Items)
				itm.Checked = Convert.ToBoolean(itm.Tag);
		}

		#region user functions
		public List<string> UncheckBlocks
		{
			get
			{
				List<string> uncheckedBlocks = new List<string>();
				// Gives items that began checked and are now unchecked.
				foreach (ListViewItem itm in lvwBlocks.Items)
					if (!itm.Checked && Convert.ToBoolean(itm.Tag))
						uncheckedBlocks.Add(itm.Text);
				return uncheckedBlocks;
			}
			set
			{
				// Adds items without clearing the list, and names that are already present are
				// skipped.
				foreach (string val in value)
					AddListItem(val, false);
			}
		}

		public List<string> CheckBlocks
		{
			get
			{
				List<string> checkedBlocks = new List<string>();
				// Gives items that began unchecked and are now checked.
				foreach (ListViewItem itm in lvwBlocks.CheckedItems)
					if (!Convert.ToBoolean(itm.Tag))
						checkedBlocks.Add(itm.Text);
				return checkedBlocks;
			}
			set
			{
				foreach (string val in value)
					AddListItem(val, true);
			}
		}

		public List<string> ChangedBlocks
		{
			get
			{
				List<string> changed = new List<string>();
				// Covers both directions, so it is the union of CheckBlocks and UncheckBlocks.
				foreach (ListViewItem itm in lvwBlocks.Items)
					if (itm.Checked != Convert.ToBoolean(itm.Tag))
						changed.Add(itm.Text);
				return changed;
			}
		}

		private void AddListItem(string name, bool initCheck)
		{
			// The name is also the item key, so a duplicate is ignored and the first setter to add
			// it wins; a name in both setters keeps the state from whichever ran first.
			if (lvwBlocks.Items.Find(name, false).Length == 0)
			{
				ListViewItem itm = lvwBlocks.Items.Add(name, name, -1);
				// Sets Checked first and then stores the same bool in Tag as the baseline for the
				// getters.
				itm.Tag = itm.Checked = initCheck;
			}
		}
		#endregion

		private void QuickPick_Load(object sender, EventArgs e)
		{
            // Replaces the designer captions with localized resource text when the dialog loads.
            btnOk.Text = ArcGISIntegration.GetResourceString("ButtonOK");
            btnCancel.Text = ArcGISIntegration.GetResourceString("ButtonCancel");
            this.lblOption.Text = ArcGISIntegration.GetResourceString("LabelBlocksAvailable");
            this.Text = ArcGISIntegration.GetResourceString("LabelBatchSelect");
            this.selectAllToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("MenuSelectAll");
            this.resetToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("ButtonReset");
            this.revertChangesToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("ButtonRevert");
            this.clearAllToolStripMenuItem.Text = ArcGISIntegration.GetResourceString("MenuClearAll");

    	}
	}
}
