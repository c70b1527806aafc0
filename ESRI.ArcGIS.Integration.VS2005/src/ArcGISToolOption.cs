/*
 * A Visual Studio options page whose user interface is an UpdateNamespaceOption control tied back
 * to this page, and which stores one setting: whether namespaces are added to new files.
 * DialogPage persists the setting because its public property is marked Visible for serialization.
 */
namespace ESRI.ArcGIS.Integration.VS2005
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.ComponentModel;
	using Microsoft.Win32;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.TemplateWizard;
	using EnvDTE;
	using VSLangProj;
	using VSLangProj80;
	using EnvDTE80;
	using System.CodeDom;

	/// <summary>
	/// Options page that hosts the namespace update control.
	///</summary>

	[ComVisible(true),
	Guid("94E95458-DE93-4078-96F8-1E14CDBE0D36"),
	ClassInterface(ClassInterfaceType.AutoDual)]
	public class ArcGISToolOption : DialogPage
	{
		/// <summary>
		/// Starts as true, which matches the DefaultValue(true) declared on
		/// AutoNamespaceAddToNewFile.
		/// </summary>
		private bool _autoCheckForNew = true;

		/// <summary>
		/// These attributes keep the window out of the property grid and out of the saved settings.
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected override IWin32Window Window
		{
			get {
				// Every read of Window builds a new control.
				UpdateNamespaceOption uc = new UpdateNamespaceOption();
				uc.Location = new Point (0, 0);
				// The control gets a reference back to this page.
				uc.DialogPage = this;

				return uc;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		DefaultValue(true)]
		public bool AutoNamespaceAddToNewFile
		{
			get { return _autoCheckForNew; }
			set { _autoCheckForNew = value; }
		}
	}
}
