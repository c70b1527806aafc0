using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ESRI.ArcGIS.Integration.VS2005
{
	/// <summary>
	/// An assembly version box: it starts with a valid version, takes only digits and dots, and
	/// puts back the last valid version when it is left holding anything else (an empty box
	/// included).
	/// </summary>
	public class VersionTextBox : TextBox
	{
		private static readonly Regex VersionPattern = new Regex(@"^\d+\.\d+(\.\d+){0,2}$");
		private string m_lastValid = "1.0.0.0";

		public VersionTextBox()
		{
			base.Text = m_lastValid;
		}

		public static bool IsValidVersion(string text)
		{
			if (!VersionPattern.IsMatch(text))
				return false;
			foreach (string part in text.Split('.'))
			{
				ushort value;
				// Each part of an assembly version is at most 65534.
				if (!ushort.TryParse(part, out value) || value == ushort.MaxValue)
					return false;
			}
			return true;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '.')
				e.Handled = true;
			base.OnKeyPress(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			if (IsValidVersion(Text))
				m_lastValid = Text;
			base.OnTextChanged(e);
		}

		protected override void OnValidating(CancelEventArgs e)
		{
			if (!IsValidVersion(Text))
				Text = m_lastValid;
			base.OnValidating(e);
		}
	}
}
