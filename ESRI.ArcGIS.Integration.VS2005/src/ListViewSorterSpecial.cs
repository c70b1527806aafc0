using System;
using System.Collections;
using System.Windows.Forms;

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>
	/// Orders list view items by the text of one column, ignoring case; with BubbleCheckedItems the
	/// checked items come first.
	/// </summary>
	internal class ListViewSorterSpecial : IComparer
	{
		/// <summary>The items compared carry everything it needs; the list view is not kept.</summary>
		public ListViewSorterSpecial(ListView listView)
		{
		}

		public bool BubbleCheckedItems { get; set; }

		public int SortColumnIndex { get; set; }

		public int Compare(object x, object y)
		{
			ListViewItem itemX = (ListViewItem)x;
			ListViewItem itemY = (ListViewItem)y;
			if (BubbleCheckedItems && itemX.Checked != itemY.Checked)
				return itemX.Checked ? -1 : 1;
			return string.Compare(ColumnText(itemX), ColumnText(itemY), StringComparison.CurrentCultureIgnoreCase);
		}

		private string ColumnText(ListViewItem item)
		{
			return SortColumnIndex < item.SubItems.Count ? item.SubItems[SortColumnIndex].Text : string.Empty;
		}
	}
}
