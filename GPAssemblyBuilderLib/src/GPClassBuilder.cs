using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Reflection;
using System.CodeDom;

namespace GPAssemblyBuilderLib
{
	public class GPClassBuilder
	{
		// member variables used for building assembly
		private CodeNamespace m_nameSpace;

		private CodeTypeDeclaration m_class;
		private CodeConstructor m_constructor;
		private CodeConstructor m_ParameterizedConstructor;

		private string m_classDescription;

		// structure holding extracted execute info
		private ExecuteParameterInfo[] m_executeParams;

		System.Collections.ArrayList m_referencedAssemblies;
        ESRI.ArcGIS.Server.IServerContext m_serverContext;

		public GPClassBuilder(System.Collections.ArrayList referencedAssemblies)
		{
			m_referencedAssemblies = referencedAssemblies;
		}

        public ESRI.ArcGIS.Server.IServerContext ServerContext
        {
            set { m_serverContext = value; }
            get { return m_serverContext; }
        }

		public bool AddClassToCodeCompileUnit( 
			CodeCompileUnit codeCompileUnit, 
			string nameSpace, 
			string toolboxName, 
			string toolName, 
			string className, 
			string alias, 
			bool systemTool
			)
		{
			m_executeParams = null;

			// add our namespace if this is the first GP class we are adding
			if ( codeCompileUnit.Namespaces.Count == 0 )
			{
                // Only the first call creates the namespace and its imports; later calls reuse
                // m_nameSpace, so the same builder must be used for every class in one compile
                // unit.
                m_nameSpace = new CodeNamespace(nameSpace);
                
                m_nameSpace.Imports.Add(new CodeNamespaceImport("System"));
                m_nameSpace.Imports.Add(new CodeNamespaceImport("System.Reflection"));
                m_nameSpace.Imports.Add(new CodeNamespaceImport("System.IO"));
                m_nameSpace.Imports.Add(new CodeNamespaceImport("System.Xml"));
                m_nameSpace.Imports.Add(new CodeNamespaceImport("ESRI.ArcGIS.Geoprocessor"));
                codeCompileUnit.Namespaces.Add(m_nameSpace);        
			}

			// extract execute parameter types and names from the GP tool
            if ( !GetExecuteMethodParameters( toolboxName, toolName ) )
			{
				return false;
			}

			m_class = new CodeTypeDeclaration(className);
			// m_classDescription is set inside GetExecuteMethodParameters, so it must have run
			// successfully before this line.
			m_class.Comments.Add(new CodeCommentStatement(m_classDescription, true));
			// we are implementing IGPProcess to enable execution context within ArcGIS Server
			m_class.BaseTypes.Add("ESRI.ArcGIS.Geoprocessor.IGPProcess");
			m_nameSpace.Types.Add(m_class);

			AddConstructor();
			AddParameterizedConstructor();

			AddFields();
			AddResolveDirectoryMethod( toolboxName, systemTool );

			AddGPProperties(toolboxName, toolName, alias);

			return true;
		}

		// sets the parameters to be passed into the constructor
		private void AddParameterizedConstructor()
		{
			// define constructor
			m_ParameterizedConstructor = new CodeConstructor();
			m_ParameterizedConstructor.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			m_ParameterizedConstructor.Comments.Add(new CodeCommentStatement("<summary>Constructor that takes all required parameters for geoprocessor execution.</summary>", true));
			m_ParameterizedConstructor.Statements.Add(new CodeSnippetStatement("m_ToolboxDirectory = ResolveDirectory();"));

			// Only required parameters become constructor arguments, in tool order; each one is
			// stored through its generated property so it lands in the matching m_gpParameters
			// slot.
			foreach (ExecuteParameterInfo ethis in m_executeParams)
			{
				if (ethis.required)
				{
					// get the primitive type from geoprocessing type
					string primitiveType = GetPrimitiveTypeFromGPType(ethis.typeName);

					// if not a primitive type, use the generic object type
					if (primitiveType == null)
					{
						primitiveType = "System.Object";
					}

					// add parameter declaration with primitive type and name to constructor
					m_ParameterizedConstructor.Parameters.Add(new CodeParameterDeclarationExpression(primitiveType, ethis.propertyName));
					// Parameter and property share the same name, so "this." is needed to make the
					// assignment target the property rather than the argument.
					m_ParameterizedConstructor.Statements.Add(new CodeSnippetStatement( string.Format( "this.{0} = {1};", ethis.propertyName, ethis.propertyName ) ));

					// add parameter description built from summary text
					m_ParameterizedConstructor.Comments.Add(new CodeCommentStatement(ParameterDescriptionFromSummary(ethis.description, ethis.propertyName), true));
				}
			}

			// only add constructor if it has parameters
			if ( m_ParameterizedConstructor.Parameters.Count > 0 )
			{
				m_class.Members.Add( m_ParameterizedConstructor );
			}
		}

		// given the summary for the assembly propertes, build the parameter description
		private string ParameterDescriptionFromSummary(string summary, string paramName)
		{
			// expression for matching summary text
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("<summary>(.*)</summary>", System.Text.RegularExpressions.RegexOptions.Singleline);
			// apply regular expression to summary text
            System.Text.RegularExpressions.Match m = re.Match(summary);
			// Without a summary tag the whole text is used as the parameter description.
			if (m.Success)
			{
				// wrap the matching text in param tags
				return string.Format("<param name=\"{0}\">{1}</param>", paramName, m.Groups[1].Value);
			}
			// wrap the entire summary in param tags
			return string.Format("<param name=\"{0}\">{1}</param>", paramName, summary);
		}

		// base constructor
		private void AddConstructor()
		{
			// define constructor
			m_constructor = new CodeConstructor();
			m_constructor.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			m_constructor.Statements.Add(new CodeSnippetStatement("m_ToolboxDirectory = ResolveDirectory();"));
			m_class.Members.Add( m_constructor );
		}

		// add member fields
		private void AddFields()
		{
			m_class.Members.Add(new CodeMemberField("System.Object[]", "m_gpParameters"));
			m_class.Members.Add(new CodeMemberField("String", "m_ToolboxDirectory"));
		}

		// add method to figure out the toolbox directory
		private void AddResolveDirectoryMethod( string toolboxName, bool systemTool )
		{
			FileInfo fi = new FileInfo(toolboxName);

			CodeMemberMethod m = new CodeMemberMethod();
			m.Name = "ResolveDirectory";
			m.Attributes = MemberAttributes.Private | MemberAttributes.Static;
			m.ReturnType = new CodeTypeReference(typeof(string));

			if ( systemTool )
			{
				// The placeholder is emitted literally for system toolboxes; a config file can
				// still override it at run time.
				m.Statements.Add( new CodeSnippetStatement("string directory = \"[SYSTEMTOOLBOXLOCATION]\";"));
			}
			else
			{
				// Verbatim string, so backslashes in the path need no escaping.
				m.Statements.Add( new CodeSnippetStatement( string.Format( "string directory = @\"{0}\";", fi.DirectoryName ) ) );
			}

			m.Statements.Add(new CodeSnippetStatement("Assembly assembly = Assembly.GetExecutingAssembly();"));
			m.Statements.Add(new CodeSnippetStatement("string configFile = assembly.Location + \".config\";"));
			m.Statements.Add(new CodeSnippetStatement("FileInfo fi = new FileInfo( configFile );"));

			// if there is a config file try to read it in - it will have the user specified directory
			m.Statements.Add(new CodeConditionStatement( new CodeVariableReferenceExpression("fi.Exists"),
				new CodeSnippetStatement("XmlDocument doc = new XmlDocument();"),
				new CodeSnippetStatement("doc.Load( configFile );"),
				new CodeSnippetStatement("XmlNode node = doc.SelectSingleNode( \"configuration/toolbox\" );"),
				new CodeConditionStatement( new CodeVariableReferenceExpression("node != null"),
				new CodeSnippetStatement("directory = node.Attributes[\"directory\"].Value;")
				)));

			// return whatever directory we had available
			m.Statements.Add(new CodeSnippetStatement("return directory;"));		

			// add the method to the class
			m_class.Members.Add( m );
		}


        // gets all of the parameter types and names
        private bool GetExecuteMethodParameters(string toolboxName, string toolName)
        {
            FileInfo fi = new FileInfo(toolboxName);

            ESRI.ArcGIS.Geoprocessing.IGPTool gpTool = null;
            string metadataFile = null;
            ESRI.ArcGIS.esriSystem.IArray paramArray = null;

            ESRI.ArcGIS.Geodatabase.IWorkspaceFactory wkspFact = null;
            
            try
            {
                // Without a server context the factory is created locally through COM; with one,
                // it is created inside the server process so the objects belong to that context.
                if ( m_serverContext == null )
                {
                    Type t = Type.GetTypeFromProgID("esriGeoprocessing.ToolboxWorkspaceFactory.1");
                    wkspFact = Activator.CreateInstance(t) as ESRI.ArcGIS.Geodatabase.IWorkspaceFactory;
                }
                else
                {
                    wkspFact = m_serverContext.CreateObject("esriGeoprocessing.ToolboxWorkspaceFactory.1") 
                        as ESRI.ArcGIS.Geodatabase.IWorkspaceFactory;
                }

                // The workspace is the folder holding the toolbox, and the toolbox is then opened
                // by its file name.
                ESRI.ArcGIS.Geoprocessing.IToolboxWorkspace tws = wkspFact.OpenFromFile(fi.DirectoryName, 0) 
                    as ESRI.ArcGIS.Geoprocessing.IToolboxWorkspace;

                ESRI.ArcGIS.Geoprocessing.IGPToolbox gpToolBox = tws.OpenToolbox(fi.Name);       
                gpTool = gpToolBox.OpenTool(toolName);

                paramArray = gpTool.ParameterInfo;

                m_classDescription = string.Format("<summary>{0}</summary>", gpTool.Description);

                ESRI.ArcGIS.Geoprocessing.IGPFunctionTool fnTool = gpTool as ESRI.ArcGIS.Geoprocessing.IGPFunctionTool;

                if (fnTool != null)
                {
                    ESRI.ArcGIS.Geoprocessing.IGPFunction function = fnTool.Function;

                    metadataFile = function.MetadataFile;
                }
            }
            catch
            {
                return false;
            }

            m_executeParams = new ExecuteParameterInfo[paramArray.Count];

            // Array index i is the tool's parameter position; the generated property for entry i
            // reads and writes m_gpParameters[i], so this order must match the tool's
            // ParameterInfo order.
            for (int i = 0; i < paramArray.Count; i++)
            {
                ESRI.ArcGIS.Geoprocessing.IGPParameter gpParam = paramArray.get_Element(i) as ESRI.ArcGIS.Geoprocessing.IGPParameter;

                // trim spaces
                string paramName = gpParam.Name.Replace(" ", "");

                // add the trimmed and adjusted parameter name to structure
                m_executeParams[i].propertyName = paramName.Replace("-", "_");

                // calculate type name from GPParameter object
                m_executeParams[i].typeName = gpParam.DataType.Name;

                m_executeParams[i].input = ( ESRI.ArcGIS.Geoprocessing.esriGPParameterDirection.esriGPParameterDirectionInput == gpParam.Direction );

                // Anything other than the required type, such as optional or derived, counts as
                // not required and is left out of the parameterized constructor.
                m_executeParams[i].required = ( gpParam.ParameterType.ToString() == "esriGPParameterTypeRequired" );

                m_executeParams[i].displayName = gpParam.DisplayName;
            }

            GenerateDescriptions( metadataFile );

            return true;
        }

        private void GenerateDefaultDescription(ref ExecuteParameterInfo epi)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append( "<summary>" + epi.displayName);
            
            if ( epi.input )
            {
                sb.Append(" (in" );
            }
            else
            {
                sb.Append(" (out" );
            }

            if ( epi.required )
            {
                sb.Append(")" );
            }
            else
            {
                sb.Append(", Optional)" );
            }

            sb.Append("</summary>" );

            epi.description = sb.ToString();
        }

		// breaks out the description information from the "metadata"
		private void GenerateDescriptions( string metadataFile )
		{        
			// if the file name is not null look for descriptions
			if ( metadataFile != null )
			{
				// resolve the directory where the file is located at 9.3
                string installDir = GPUtils.GetInstallDirectory();
                // Metadata help files are looked up under the install directory in Help\gp.
                string directory = System.IO.Path.Combine(installDir, "Help\\gp");

                // append the file name to the directory
                string path = System.IO.Path.Combine(directory, metadataFile);

                // the metadata file contains descriptive information regrding the tool
				if ( System.IO.File.Exists( path ) )
				{
					// load metadata file
					XmlDocument doc = new XmlDocument();
					doc.Load( path );

					// for each execute parameter
                    for (int i = 0; i < m_executeParams.Length; i++)
					{	
						// build xpath expression - sequentially examining summary text
						string xpathExp = string.Format("//parameters/param[@name=\"{0}\"]/pythonReference/para[1]", m_executeParams[i].propertyName );
						XmlNode node = doc.SelectSingleNode(xpathExp);

						// if summary text found
						if ( node != null )
						{
							// seed empty description
							string fullDescription = null;

							// flag determining implict parameters
							bool implicit_param = false;

							// new summary text pyton reference
							StringBuilder newRefSb = new StringBuilder();

							// back up to find expression for the summary text
							XmlNode expNode = node.ParentNode.ParentNode;
					
							string expression = null;

							// check for string type or non primitive
							if ( m_executeParams[i].typeName == "GPString" || GetPrimitiveTypeFromGPType( m_executeParams[i].typeName ) == null )
							{
								// get expression attribute
								XmlAttribute expressionAttribute = expNode.Attributes["expression"];
								expression = expressionAttribute != null ? expressionAttribute.Value : null;

								// check if we have an implicit parameter
								if ( !string.IsNullOrEmpty( expression ) && expression[0] == '{' && expression.IndexOf( "|" ) != -1 )
								{
									implicit_param = true;
								}
							}
					
							// if boolean, look at the next reference tag for a bullet list of possible keywords
							if ( m_executeParams[i].typeName == "GPBoolean" )
							{
								XmlNode refNode = node.NextSibling;

								// if references found check for a bullet
								if ( refNode != null && refNode.HasChildNodes )
								{
									// examine bullet list for implict boolean keywords
									XmlNodeList bulletList = refNode.SelectNodes( "bulletList/bullet_item" );

									if ( bulletList != null )   
									{
										foreach( XmlNode bulletItem in bulletList  )
										{
											newRefSb.AppendLine();
											newRefSb.AppendFormat(" <para>{0}</para>", bulletItem.InnerText );	
										}

										newRefSb.AppendLine();
									}
								}
							}

							// implicit parameters may accept multiple types, we need to note that in add note that works
							// with both parameters
							if ( implicit_param )
							{
                                //<summary>SOURCE_DATA { FEATURECLASS | Table View | Layer: Feature Layer, Layer | CAD_FEATURE_DATASET }
                                //
                                // Input Features, Output Features (In, Required)</summary>

								fullDescription = string.Format("<summary>{0} {1}{2} ({3}, {4})</summary>", 
									node.InnerXml, expression, newRefSb, m_executeParams[i].input ? "In" : "Out", 
									m_executeParams[i].required ? "Required" : "Optional");
							}
							else
							{
								fullDescription = string.Format("<summary>{0}{1} ({2}, {3})</summary>", 
									node.InnerXml, newRefSb, m_executeParams[i].input ? "In" : "Out", 
									m_executeParams[i].required ? "Required" : "Optional");
							}

							// save the description for the current parameter
							m_executeParams[i].description = fullDescription;
						}
						else
						{
                            GenerateDefaultDescription(ref m_executeParams[i]);
						}

						// build a description and attach to the class
						node = doc.SelectSingleNode("/metadata/tool/summary/para[1]");
						if (node != null)
						{
							m_classDescription = string.Format("<summary>{0}</summary>", node.InnerText);
						}
                    }
				
                    // Returning here skips the default-description loop below, since every entry
                    // was already given a description in the loop above.
                    return;
				}
			}

            // Reached when there is no metadata file name or the file does not exist; every
            // parameter then gets a default description.
            for (int i = 0; i < m_executeParams.Length; i++)
            {
                GenerateDefaultDescription(ref m_executeParams[i]);      
            }          
		}

		private void AddProperty( string type, string name, string description, string getter, string setter )
		{
			CodeMemberProperty property = new CodeMemberProperty();
			property.Name = name;
			property.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			property.Comments.Add( new CodeCommentStatement( string.Format( "<summary>{0}</summary>", description ), true ) );
			property.Type = new CodeTypeReference( type );

			if ( getter != null )
			{
				property.GetStatements.Add( new CodeSnippetStatement( getter ) );
			}

			if ( setter != null )
			{
				property.SetStatements.Add( new CodeSnippetStatement( setter ) );
			}

			// add to class
			m_class.Members.Add( property );
		}

		private void AddGPProperties( string toolboxName, string toolName, string alias )
		{
			// size the parameter array
			m_constructor.Statements.Insert( 0, new CodeSnippetStatement( string.Format( "m_gpParameters = new object[{0}];", m_executeParams.Length ) ) );
			// size the parameter array
			m_ParameterizedConstructor.Statements.Insert(0, new CodeSnippetStatement(string.Format("m_gpParameters = new object[{0}];", m_executeParams.Length)));

			// for each parameter, add a property of the appropriate type
            for (int i = 0; i < m_executeParams.Length; i++)
			{
				AddProperty(m_executeParams[i], i);
			}

			FileInfo fi = new FileInfo( toolboxName );

			// add toolbox directory property
			AddProperty( "String", "ToolboxDirectory", "The directory of this tool's toolbox.", "return m_ToolboxDirectory;", "m_ToolboxDirectory = value;" );

			// add toolbox name property
			AddProperty( "String", "ToolboxName", "The name of this tool's toolbox.", string.Format( "return \"{0}\";", fi.Name ), null );

			// add tool name property
			AddProperty( "String", "ToolName", "The name of this tool.", string.Format( "return \"{0}\";", toolName ), null );

			// add alias property
			AddProperty( "String", "Alias", "The alias for this tool's toolbox.", string.Format( "return \"{0}\";", alias ), null );

			// add paramater info property
			AddProperty( "System.Object[]", "ParameterInfo", "The parameters used by this tool. For internal use only.", "return m_gpParameters;", null );
		}


		private void AddProperty(ExecuteParameterInfo pi, int index)
		{
			// get the primitive type from geoprocessing type
			string primitiveType = GetPrimitiveTypeFromGPType(pi.typeName);

			// create a new codemember property
			CodeMemberProperty property = new CodeMemberProperty();
			property.Name = pi.propertyName;
			property.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			if (pi.description != null && pi.description.Length > 0 )
			{
				property.Comments.Add(new CodeCommentStatement(pi.description, true));
			}

			if (primitiveType == null)
			{
				// use "object" as the type name
				property.Type = new CodeTypeReference("System.Object");
				property.GetStatements.Add(new CodeSnippetStatement( string.Format( "return m_gpParameters[{0}];", index )));
				property.SetStatements.Add(new CodeSnippetStatement( string.Format( "m_gpParameters[{0}] = value;", index )));
			}
			else
			{
				// use the primitive type for the type, getters and setters
				property.Type = new CodeTypeReference(primitiveType);
				if (primitiveType == "String")
				{
					// strings are special
					property.GetStatements.Add(new CodeSnippetStatement(string.Format("return m_gpParameters[{0}] as String;", index)));
				}
				else
				{
					// Primitive casts unbox directly; reading an unset Double or Int32 property
					// throws because the slot is still null.
					property.GetStatements.Add(new CodeSnippetStatement(string.Format("return ({0})m_gpParameters[{1}];", primitiveType, index)));
				}

				property.SetStatements.Add(new CodeSnippetStatement(string.Format("m_gpParameters[{0}] = value;", index)));
			}
			// add property to class
			m_class.Members.Add(property);
		}

		// helper function to check if a GP type is a "Primitive"
		private string GetPrimitiveTypeFromGPType(string gpType)
		{
			switch (gpType)
			{
				case "GPString":
				case "GPBoolean":
					// Booleans map to String so keyword values can be passed through as text.
					return "String";
				case "GPDouble":
					return "Double";
				case "GPLong":
					return "Int32";
				default:
					return null;
			}
		}

		private struct ExecuteParameterInfo
		{
			public string typeName;
			public string propertyName;
			public bool required;
			public bool input;
			public string displayName;
            public string description;
		}
	}
}
