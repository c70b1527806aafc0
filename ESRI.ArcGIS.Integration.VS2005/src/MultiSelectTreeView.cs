namespace ESRI.ArcGIS.Integration.VS2005
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing;

	/// <summary>
	/// Multi Select Tree View for namespace adding
	/// </summary>
	public class MultiSelectTreeView : TreeView
	{
		/// <summary>
		/// List of selected items
		/// </summary>
		List<TreeNode> m_selectedNodes;
		/// <summary>
		/// First node for multi-node selection
		/// </summary>
		TreeNode m_firstNode;
		/// <summary>
		/// The tree node level that can't be selected
		/// </summary>
		int m_skipSelLevel = -1;

		/// <summary>
		/// Class initializer
		/// </summary>
		public MultiSelectTreeView()
		{
			// A skip level of -1 matches no node, since Level starts at 0.
			m_selectedNodes = new List<TreeNode>();
		}

		/// <summary>
		/// Gets or sets the selected nodes as List<TreeNode>
		/// </summary>
		[Description("Gets or sets the selected nodes as List<TreeNode>")]
		[Category("Selection")]
		public List<TreeNode> SelectedNodes
		{
			get { return m_selectedNodes; }
			// The caller's list is kept by reference, so later clicks change it; it must not be
			// null.
			set
			{
				//Deselect current selected nodes
				DeselectNodes();
				//Set new selected notes
				m_selectedNodes = value;
				//Select new nodes
				SelectNodes();
				//Reset "m_firstNode" if required
				if (m_selectedNodes.Count == 0)
					m_firstNode = null;
			}
		}

		/// <summary>
		/// Gets or sets level of nodes that can't be selected
		/// </summary>
		[Description("Gets or sets level of nodes that can't be selected")]
		[Category("Selection")]
		public int SkipSelectLevel
		{
			get { return m_skipSelLevel; }
			set { m_skipSelLevel = value; }
		}

		/// <summary>
		/// The Shift anchor moves on every non-Shift selection; a Shift selection sets it only when
		/// no anchor exists yet.
		/// </summary>
		protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
		{
			// Exact comparison, so Ctrl and Shift held together count as neither and act as a
			// plain click.
			bool ctrl = (Control.ModifierKeys == Keys.Control);
			bool shift = (Control.ModifierKeys == Keys.Shift);

			//check if node is allowed to be selected
			if ((e.Node != null) && (e.Node.Level == m_skipSelLevel) && !shift)
			{
				// A skip-level node may still end a Shift range; OnAfterSelect then clears the
				// native selection.
				e.Cancel = true;
				return;
			}

			base.OnBeforeSelect(e);

			//If CTRL was pressed then check if node already selected. If yes then mark it as deselected
			//else continue
			if (ctrl && m_selectedNodes.Contains(e.Node))
			{
				//Reset all selected nodes
				DeselectNodes();
				//Remove the node to be selected from the list
				m_selectedNodes.Remove(e.Node);
				//Select all nodes
				SelectNodes();
				//If it is not the only node than cancel the event else continue
				if (SelectedNode != null || m_selectedNodes.Count != 0)
					e.Cancel = true;
				return;
			}
			//Check if first node is not yet set
			if (!shift || m_firstNode == null)
				//Set selected node as first node
				m_firstNode = e.Node;
		}

		/// <summary>
		/// Only a plain click reaches base.OnAfterSelect, so AfterSelect handlers never see Ctrl or
		/// Shift selections.
		/// </summary>
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			bool ctrl = (Control.ModifierKeys == Keys.Control);
			bool shift = (Control.ModifierKeys == Keys.Shift);

			//If CTRL was pressed then check if the node is already in collection
			if (ctrl)
			{
				//If it is not the add it to the collection
				if (!m_selectedNodes.Contains(e.Node))
					m_selectedNodes.Add(e.Node);
				else
				{
					//Else remove it
					DeselectNodes();
					m_selectedNodes.Remove(e.Node);
				}
				//Select all selected nodes
				SelectNodes();
			}
			// SHIFT selects multiple nodes on the same level
			else if (shift)
			{
				TreeNode node1 = m_firstNode;
				TreeNode node2 = e.Node;
				bool IsReversed = false;

				TreeNode tnP = node1;
				TreeNode tnC = node2;

				// Lift both ends to their shared depth and compare index paths from the root to
				// find which comes first. E.g. paths [0,2,1] and [0,3] compare at level 1: 2 < 3,
				// so walk forward. When one end is an ancestor of the other, the deeper end comes
				// later.
				int maxLevel = Math.Min(node1.Level, node2.Level);
				while (tnP.Level > maxLevel)
					tnP = tnP.Parent;
				while (tnC.Level > maxLevel)
					tnC = tnC.Parent;

				int[] pa = new int[maxLevel + 1];
				int[] ca = new int[maxLevel + 1];

				// Both walkers sit on the same level, so they reach null together.
				while (tnP != null)
				{
					pa[tnP.Level] = tnP.Index;
					ca[tnC.Level] = tnC.Index;
					tnP = tnP.Parent;
					tnC = tnC.Parent;
				}

				for (int i = 0; i <= maxLevel; i++)
				{
					if (pa[i] == ca[i])
						IsReversed = (node1.Level > node2.Level);
					else
					{
						IsReversed = (pa[i] > ca[i]);
						break;
					}
				}

				DeselectNodes();
				m_selectedNodes.Clear();

				// The walk follows visible nodes, skipping children of collapsed ones; if the far
				// end is never met it stops at the first or last visible node.
				for (TreeNode curNode = node1;
					curNode != node2; )
				{
					if (!m_selectedNodes.Contains(curNode))
						m_selectedNodes.Add(curNode);

					curNode = IsReversed ? curNode.PrevVisibleNode : curNode.NextVisibleNode;

					if (curNode == null) break;
				}
				if (!m_selectedNodes.Contains(node2))
					m_selectedNodes.Add(node2);

				SelectNodes();

				// Skip-level nodes inside the range stay in the list but are never highlighted.
				if (e.Node.Level == m_skipSelLevel)
					SelectedNode = null;
			}
			//Else select single node
			else
			{
				//Reset all selected nodes if there are any
				if (m_selectedNodes != null && m_selectedNodes.Count > 0)
				{
					DeselectNodes();
					m_selectedNodes.Clear();
				}
				//Add the new selected node
				m_selectedNodes.Add(e.Node);
				//Invoke base's method to select this single node
				base.OnAfterSelect(e);
			}
		}

		protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
		{
			if (e.Button == MouseButtons.Left && e.Node.IsSelected)
			{
				// Ctrl+click on the natively selected node takes it out of the selection and clears
				// it here, and NodeMouseClick is then not raised.
				bool ctrl = (Control.ModifierKeys == Keys.Control);
				//If CTRL was pressed and the node is already in collection then deselect it
				if (ctrl && m_selectedNodes.Contains(e.Node) && e.Node.Level != m_skipSelLevel)
				{
					DeselectNodes();
					m_selectedNodes.Remove(e.Node);
					SelectNodes();
					SelectedNode = null;
					return;
				}
			}
			base.OnNodeMouseClick(e);
		}
		/// <summary>
		/// Marks selected nodes as selected
		/// </summary>
		private void SelectNodes()
		{
			SuspendLayout();
			foreach (TreeNode node in m_selectedNodes)
			{
				if (node.Level != m_skipSelLevel)
				{
					node.BackColor = SystemColors.Highlight;
					node.ForeColor = SystemColors.HighlightText;
				}
			}
			ResumeLayout();
		}
		/// <summary>
		/// Restores selected nodes to it's base color
		/// i.e. unselected state
		/// </summary>
		private void DeselectNodes()
		{
			if (m_selectedNodes.Count == 0)
				return;

			TreeNode tn = m_selectedNodes[0];
			// Colors come from the first node's view; if that node has left its tree, nothing is
			// restored.
			if (tn.TreeView == null)
				return;

			Color backgrndColor = tn.TreeView.BackColor;
			Color foregrndColor = tn.TreeView.ForeColor;

			SuspendLayout();
			foreach (TreeNode node in m_selectedNodes)
			{
				if (node.Level != m_skipSelLevel)
				{
					node.BackColor = backgrndColor;
					node.ForeColor = foregrndColor;
				}
			}
			ResumeLayout();
		}
		/// <summary>
		/// Adds all visible nodes to the selected nodes collection and marks them selected
		/// </summary>
		internal void SelectAllNodes()
		{
			// Adds every node, collapsed or not, and leaves the Shift anchor unchanged.
			m_selectedNodes.Clear();
			foreach (TreeNode node in Nodes)
			{
				m_selectedNodes.Add(node);
				if (node.Nodes.Count > 0)
					SelectAllNodesInNode(node.Nodes, node);
			}
			SelectNodes();
		}
		/// <summary>
		/// Recursively selects all nodes in a specific node
		/// </summary>
		/// <param name="nodes">Child nodes in the node</param>
		/// <param name="node">The node to expand and find child nodes</param>
		private void SelectAllNodesInNode(TreeNodeCollection nodes, TreeNode node)
		{
			foreach (TreeNode nd in node.Nodes)
			{
				m_selectedNodes.Add(nd);
				if (nd.Nodes.Count > 0)
					SelectAllNodesInNode(nd.Nodes, nd);
			}
		}
	}
}
