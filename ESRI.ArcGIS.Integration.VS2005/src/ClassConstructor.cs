using System;
using System.Security;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.TextManager.Interop;
using VSLangProj;
using EnvDTE;
using EnvDTE80;

namespace ESRI.ArcGIS.Integration.VS2005
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ClassConstructor
	{
		private bool m_comCheck = true;
		private string m_startRegion = string.Empty;
		private string m_endRegion = string.Empty;
		private string m_comment = string.Empty;

		#region Public member variables
		/// <summary>
		/// the language, C# or VB.NET
		/// </summary>
		public string Language
		{
			set
			{
				// For any language other than C# or VB the region and comment markers stay empty.
				switch ( value )
				{
					case CodeModelLanguageConstants.vsCMLanguageCSharp: 
						m_startRegion = "#region";
						m_endRegion = "#endregion";
						m_comment = "//";
						break;
					case CodeModelLanguageConstants.vsCMLanguageVB:
						m_startRegion = "#Region";
						m_endRegion = "#End Region";
						m_comment = "'";
						break;
				}
			}
		}
		/// <summary>
		/// whether a COM class is involved, false if none, true if so
		/// </summary>
		public bool CheckCOMAttribute
		{
			get
			{
				return m_comCheck;
			}
			set
			{
				m_comCheck = value;
			}
		}
		#endregion

		#region Public interface methods
		/// <summary>
		/// implement all interfaces
		/// </summary>
		/// <param name="cclass"></param>
		/// <param name="depAssems">the native ArcGIS assemblies as dependencies</param>
		/// <param name="interfacesFullName">the array of full names for selected interfaces</param>
		public bool ImplementInterfaces( CodeClass cclass, string[] depAssems, StringCollection interfacesFullName )
		{
			Language = cclass.Language;

			// if it's VB.NET, check whether PrettyListing is turned on
			if ( cclass.Language == CodeModelLanguageConstants.vsCMLanguageVB && ! CheckVBFormatProperties( cclass.DTE ) )
			{
                string msgConfirm = ESRI.ArcGIS.Integration.VS2005.ArcGISIntegration.GetResourceString("TurnOnPrettyFormatPrompt");
                // Any answer other than Yes, including Cancel, returns false before references or
                // code are touched.
                if (MessageBox.Show(string.Format(msgConfirm, Environment.NewLine), "VB Formatting Options", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
					return false;

				SetVBFormattingOptions( cclass.DTE );
			}

			Project proj = cclass.ProjectItem.ContainingProject;
			StringCollection arrAssemRef = new StringCollection( );
			// A null or empty dependency list still reaches AddReferences, just with an empty
			// collection.
			if ( depAssems != null && depAssems.Length > 0 )
				arrAssemRef.AddRange( depAssems );
			IDEWorker.AddReferences( proj, arrAssemRef, false );

			// In VB the code only writes "Implements" lines as text. The editor's
			// AutoRequiredMemberInsert then generates the members, which is why both VB options
			// must be on before this point.
			if ( cclass.Language == CodeModelLanguageConstants.vsCMLanguageVB )
			{
				EditPoint editPoint = CodeInsertionPoint.EndOfClassDeclarationVB( cclass, true );
				TextSelection selectionOfEditPoint = editPoint.Parent.Selection;
				selectionOfEditPoint.MoveToPoint( editPoint, false );
				selectionOfEditPoint.NewLine( 1 );
				foreach ( string infName in interfacesFullName )
				{
					selectionOfEditPoint.Insert( "Implements " + infName, 1 );
					// Each "Implements" line is formatted as soon as it is inserted, so the editor
					// processes it before the next one is added.
					cclass.StartPoint.CreateEditPoint( ).SmartFormat( cclass.EndPoint );
					selectionOfEditPoint.NewLine( 1 );
				}
			}
			else
			{
				foreach ( string infName in interfacesFullName )
				{
					// A position of -1 appends the interface after any interfaces the class
					// already implements.
					CodeInterface implInterface = cclass.AddImplementedInterface( infName, -1 );
					StubOutImpl( cclass, implInterface );
				}
			}

			// Because PrettyListing is turned off in the default profile, the
			// implemented class might have been formatted correctly. After
			// everything is done, we need to format the class.
			cclass.StartPoint.CreateEditPoint( ).SmartFormat( cclass.EndPoint );

			return true;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Create the implementation methods for the specified interface
		/// </summary>
		/// <param name="cclass"></param>
		/// <param name="implInterface"></param>
		private void StubOutImpl( CodeClass cclass, CodeInterface implInterface )
		{
			// An interface with no members gets no stubs and no region.
			if ( implInterface.Members == null || implInterface.Members.Count == 0 )
				return;

			TextPoint startRegionImpl = null, endRegionImpl = null;

			// Stubs are added one after another at the end of the class. The region therefore runs
			// from the start of the first stub to the end of the last one.
			foreach ( CodeElement member in implInterface.Members )
			{
				// If one member fails, its error is traced and the loop moves on to the remaining
				// members.
				try
				{
					CodeElement newMember = StubOutMember( cclass, member );
					if ( newMember == null )
						continue;

					// Only the first stub that was actually created sets the region start. Members
					// skipped by StubOutMember (neither function nor property) return null and
					// take no part in the region.
					if ( startRegionImpl == null )
						startRegionImpl = newMember.StartPoint;

					endRegionImpl = newMember.EndPoint;
				}
				catch ( Exception exc )
				{
					Trace.WriteLine( exc.Message );
				}
			}

			// When no stub was created, no region markers are written.
			if ( startRegionImpl == null || endRegionImpl == null )
				return;

			// add #region and #endregion for the interface implementation
			string startRegion = string.Format( "{2}{0} \"{1} Implementations\"{2}", m_startRegion, implInterface.Name, Environment.NewLine );
			string endRegion = string.Format( "{1}{0}{1}", m_endRegion, Environment.NewLine );
			startRegionImpl.CreateEditPoint( ).Insert( startRegion );
			endRegionImpl.CreateEditPoint( ).Insert( endRegion );
		}

		/// <summary>
		/// Write the stub method in the CodeClass based on the passing template, which might be
		/// a method, or a property
		/// </summary>
		/// <param name="cclass"></param>
		/// <param name="template"></param>
		/// <returns></returns>
		private CodeElement StubOutMember( CodeClass cclass, CodeElement template )
		{
			// Start with the plain member name. If the class already has a member of the same kind
			// and name, switch to the interface-qualified full name so the stub does not clash
			// with that member.
			string newFullName = template.Name;
			foreach ( CodeElement member in cclass.Members )
			{
				if ( member.Kind.Equals( template.Kind ) && member.Name.Equals( template.Name ) )
				{
					newFullName = template.FullName;
					break;
				}
			}

			switch ( template.Kind )
			{
				case vsCMElement.vsCMElementFunction:
				{
					// add the stub method
					CodeFunction interfaceFunction = (CodeFunction)template;
					CodeFunction newFunc = cclass.AddFunction( newFullName, 
                        interfaceFunction.FunctionKind, interfaceFunction.Type, -1, interfaceFunction.Access, -1 );

					// add the parameters
                    foreach (CodeParameter2 param in interfaceFunction.Parameters)
                    {
                        // The parameter is added and its kind is copied from the interface
                        // parameter, so that a ref or out parameter matches the interface.
                        CodeParameter2 newParam = newFunc.AddParameter(param.Name, param.Type, -1) as
                            CodeParameter2;
                        newParam.ParameterKind = param.ParameterKind;
                    }

					// add comments
					EditPoint editPoint = CodeInsertionPoint.StartCodeLineMethod( newFunc as CodeElement );
					string comment = string.Format( ArcGISIntegration.GetResourceString("CommentsTODOMethod"), m_comment, cclass.Name, newFullName, Environment.NewLine );
					editPoint.Insert( comment );
					// Move past the inserted comment before removing vertical whitespace, so the
					// blank line the insertion leaves in VB is removed.
					editPoint.LineDown( 1 );
					editPoint.DeleteWhitespace( vsWhitespaceOptions.vsWhitespaceOptionsVertical ); // this is for VB.NET, for empty new line insertion

					return newFunc as CodeElement;
				}
				case vsCMElement.vsCMElementProperty:
				{
					CodeProperty interfaceProperty = (CodeProperty)template;
					// An empty accessor name tells AddProperty to omit that accessor. A getter or
					// setter that cannot be read is treated as absent.
					string getterName = string.Empty, setterName = string.Empty;
					try
					{
						if ( interfaceProperty.Getter != null )
                            getterName = newFullName;
					}
                    catch { }
                    try
                    {
                        if (interfaceProperty.Setter != null)
                            setterName = newFullName;
                    }
                    catch { }

					CodeProperty property = cclass.AddProperty( getterName, setterName, 
                        interfaceProperty.Type, -1, interfaceProperty.Access, -1 );

					// add comments
					if ( getterName != string.Empty )
					{
                        EditPoint editPoint = CodeInsertionPoint.StartCodeLineMethod(property.Getter as CodeElement);
                        string comment = string.Format(ArcGISIntegration.GetResourceString("CommentsTODOPropertyGet"), m_comment, cclass.Name, getterName, Environment.NewLine);
						editPoint.Insert( comment );
					}
					if ( setterName != string.Empty )
					{
                        EditPoint editPoint = CodeInsertionPoint.StartCodeLineMethod(property.Setter as CodeElement);
                        string comment = string.Format(ArcGISIntegration.GetResourceString("CommentsTODOPropertySet"), m_comment, cclass.Name, setterName, Environment.NewLine);
						editPoint.Insert( comment );
					}
					
					return property as CodeElement;
				}
				default:
					return null;
			}
		}

        private void AddCOMAttributes(CodeClass cclass, string progID)
		{
			switch ( cclass.Language )
			{
				case CodeModelLanguageConstants.vsCMLanguageCSharp:
                    cclass.AddAttribute("System.Runtime.InteropServices.Guid", string.Format("\"{0}\"", Guid.NewGuid()), 0);
                    cclass.AddAttribute("System.Runtime.InteropServices.ClassInterface", "ClassInterfaceType.None", 0);
                    cclass.AddAttribute("System.Runtime.InteropServices.ProgId", string.Format("\"{0}\"", progID), 0);
					break;
				case CodeModelLanguageConstants.vsCMLanguageVB:
                    cclass.AddAttribute("System.Runtime.InteropServices.COMClass", string.Format("\"{0}\"", Guid.NewGuid()), 0);
                    cclass.AddAttribute("System.Runtime.InteropServices.ProgId", string.Format("\"{0}\"", progID), 0);
					break;
			}
		}
		#endregion

		#region Check VB.NET formatting properties
		private bool CheckVBFormatProperties( DTE ide )
		{
			bool prettyList, autoInsert;
			VBFormattingOptions( ide, out prettyList, out autoInsert );

            // Both PrettyListing and AutoRequiredMemberInsert must be on. If either is off, the
            // user is prompted.
            if (prettyList)
                return autoInsert;

            return false;
		}

		/// <summary>
		/// get the PrettyListing and AutoRequiredMemberInsert properties of VB.NET
		/// </summary>
		/// <param name="ide"></param>
		/// <param name="prettyList">true if PrettyListing is turned on; false if not</param>
		/// <param name="autoInsert">true if AutoRequiredMemberInsert is turned on; false if not</param>
		internal void VBFormattingOptions( DTE ide, out bool prettyList, out bool autoInsert )
		{
			Properties props = ide.get_Properties( "TextEditor", "Basic-Specific" );
			Property prop = props.Item( "PrettyListing" );
			// The property values are cast directly to bool.
			prettyList = (bool)prop.Value;
			prop = props.Item( "AutoRequiredMemberInsert" );
			autoInsert = (bool)prop.Value;
		}

		/// <summary>
		/// set the PrettyListing and AutoRequiredMemberInsert properties of VB.NET to be true
		/// </summary>
		/// <param name="ide"></param>
		internal void SetVBFormattingOptions( DTE ide )
		{
			Properties props = ide.get_Properties( "TextEditor", "Basic-Specific" );
			Property prop = props.Item( "PrettyListing" );
			// These settings change the editor's global VB options, not just the current project.
			prop.let_Value( true );
			prop = props.Item( "AutoRequiredMemberInsert" );
			prop.let_Value( true );
		}
		#endregion
	}
}
