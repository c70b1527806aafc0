/*
 * Builds .NET assemblies that wrap the tools of a geoprocessing toolbox, started either from
 * command-line arguments or from an IDE dialog. Both paths reset the shared builder fields, add
 * one generated class per tool to a CodeDOM compile unit through GPClassBuilder, then compile that
 * unit with the C# code provider and write a .config file naming the toolbox directory. The IDE
 * path runs class generation and compiling on a worker thread while a modal progress dialog runs
 * on the calling thread. The worker reports progress through Invoke, polls the dialog for a
 * cancel, and stores its results for the caller to read once the dialog closes. The all-toolboxes
 * mode repeats the generate-and-compile cycle for every .tbx file under the install directory,
 * then runs sn.exe and gacutil.exe on each assembly that built.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Xml;
using System.Reflection;

using System.Windows.Forms;
using System.CodeDom;
using ESRI.ArcGIS.Geoprocessor;

using ESRI.ArcGIS.ADF.Connection.AGS;

namespace GPAssemblyBuilderLib
{
    /// <summary>
    /// Holds all state for one build in its m_ fields, which the methods read and write in turn, so
    /// Reset must run before each build and a single instance should not serve two builds at once.
    /// </summary>
    public class GPAssemblyBuilderImpl
    {
        /// <summary>
        /// Collects the generated tool classes and assembly attributes; Compile turns it into the
        /// assembly, and Reset replaces it with an empty unit.
        /// </summary>
        private System.CodeDom.CodeCompileUnit m_codeCompileUnit;
        private string m_assemblyName;
        /// <summary>
        /// Reference paths for compiling; handed to GPClassBuilder and, on the IDE path, back to
        /// the caller after a successful class generation.
        /// </summary>
        private ArrayList m_referencedAssemblies;
        private string m_namespaceName;
        private string m_outputDirectory;
        private string m_keyFile;
        private string m_version;
        /// <summary>
        /// Full path of the toolbox file; tool lookups and the config file's directory come from
        /// this, while m_toolboxName is only the file name without ".tbx".
        /// </summary>
        private string m_toolboxFullName;
        private string m_toolboxName;
        /// <summary>
        /// Selects the mode that builds every toolbox in the install directory and signs with the
        /// install's public key file.
        /// </summary>
        private bool m_bAllESRI;
        private bool m_bOutputFiles;
        private bool m_bDelaySign;
        private bool m_bSilent;
        /// <summary>
        /// Set only on the IDE path; when not null, tools are read through a server context on that
        /// machine instead of locally.
        /// </summary>
        private string m_remoteMachine;
        /// <summary>
        /// Text of the first non-warning compiler error, filled by Compile and passed to the IDE as
        /// its error message.
        /// </summary>
        private string m_compileError;
        /// <summary>
        /// Progress dialog for the IDE path; it stays null on the command-line path, so
        /// IDEWorkerThreadInner skips every UI call when it is null.
        /// </summary>
        private GenAssemProgress m_progUI;

        public GPAssemblyBuilderImpl()
        {
        }

        /// <summary>
        /// Parses the arguments, then builds either every install toolbox or the one named toolbox;
        /// with no arguments only the usage text is printed.
        /// </summary>
        public void ExecuteFromCommandLineArgs(string[] args)
        {
            if (args.Length == 0)
                DisplayUsage();
            else
            {
                // Any exception from parsing, generation or compiling ends the run here; its
                // message is printed unless /s set m_bSilent before the throw.
                try
                {
                    Reset();
                    ProcessCommandLineArguments(args);
                    if (m_bAllESRI)
                        GenerateAllESRI();
                    else
                        GenerateAssembly();
                }
                catch (Exception ex)
                {
                    if (!m_bSilent)
                        System.Console.WriteLine(ex.Message);
                }
            }
        }

        // Initializes all 'global' variables.
        private void Reset()
        {
            m_bOutputFiles = false;
            m_bSilent = false;
            m_bDelaySign = false;
            m_version = "";
            m_keyFile = "";
            // A fresh compile unit discards classes from an earlier pass, so toolboxes built one
            // after another never share classes.
            m_codeCompileUnit = new System.CodeDom.CodeCompileUnit();
            m_referencedAssemblies = new ArrayList();
            // These three references go into every compile; GPClassBuilder receives this list and
            // may rely on them.
            m_referencedAssemblies.Add("System.dll");
            m_referencedAssemblies.Add("System.Xml.dll");
            m_referencedAssemblies.Add("ESRI.ArcGIS.Geoprocessor.dll");
        }

        // Executes the command-line arg parser and sets the 'global' variables based on the command-line input
        // Also sets sceeral arguments to defaults if they were not specified on the command-line.
        private void ProcessCommandLineArguments(string[] args)
        {
            GPCommandLineParser cmdLine = new GPCommandLineParser();
            cmdLine.SetArgs(args);
            m_bAllESRI = cmdLine.AllESRI;
            m_assemblyName = cmdLine.AssemblyName;
            m_bDelaySign = cmdLine.DelaySign;
            m_keyFile = cmdLine.KeyFile;
            m_namespaceName = cmdLine.Namespace;
            m_outputDirectory = cmdLine.OutputDirectory;
            m_bOutputFiles = cmdLine.OutputFiles;
            m_bSilent = cmdLine.Silent;
            m_toolboxName = cmdLine.Toolbox;
            m_toolboxFullName = cmdLine.ToolboxFullName;
            m_version = cmdLine.Version;

            // In all-ESRI mode GenerateAllESRI sets the name and namespace per toolbox, so
            // defaults from a single toolbox name would be overwritten anyway.
            if (!m_bAllESRI)
            {
                SetUnspecifiedDefaults();
            }
        }

        // If values to these variables were not provided by the user on the command-line, set them to a default value.
        private void SetUnspecifiedDefaults()
        {
            // Only the empty string counts as unspecified here; a null value from the parser would
            // be kept as is.
            if (m_assemblyName == "")
               m_assemblyName = GPUtils.DefaultAssemblyName(m_toolboxName);
            if (m_namespaceName == "")
                m_namespaceName = GPUtils.DefaultNamespaceName(m_toolboxName);
        }

        private bool Compile()
        {
            m_compileError = "";
            Microsoft.CSharp.CSharpCodeProvider objCSharpCodeProvider = new Microsoft.CSharp.CSharpCodeProvider();
            System.CodeDom.Compiler.CompilerParameters cplrParams = new System.CodeDom.Compiler.CompilerParameters();

            // Set the common referenced assemblies
            bool geoprocFound = false;
            foreach (string assem in m_referencedAssemblies)
            {
                // The geoprocessor reference is given by name rather than path, so when that name
                // is not an existing file the copy this library itself references is located and
                // its loaded path used; only the first such entry gets this handling.
                if (!geoprocFound && !File.Exists(assem) && string.Compare(Path.GetFileNameWithoutExtension(assem), "ESRI.ArcGIS.Geoprocessor", true) == 0)
                {
                    foreach (AssemblyName assemName in this.GetType().Assembly.GetReferencedAssemblies())
                    {
                        if (string.Compare(assemName.Name, "ESRI.ArcGIS.Geoprocessor", true) == 0)
                        {
                            cplrParams.ReferencedAssemblies.Add(Assembly.Load(assemName).Location);
                            geoprocFound = true;
                            break;
                        }
                    }
                    // If this library has no such reference, the bare name is passed to the
                    // compiler as it stands.
                    if (!geoprocFound)
                        cplrParams.ReferencedAssemblies.Add(assem);
                    geoprocFound = true;
                }
                else
                    cplrParams.ReferencedAssemblies.Add(assem);

            }

            // If all assembly option has been selected, all assemblies need to be strong-named with ESRI public key.
            if (m_bAllESRI && !m_bOutputFiles)
            {
                // All-ESRI builds without /f are delay-signed with the key file from the install
                // directory, whatever /k and /d said.
                m_codeCompileUnit.AssemblyCustomAttributes.Add(new System.CodeDom.CodeAttributeDeclaration("System.Reflection.AssemblyDelaySignAttribute", new System.CodeDom.CodeAttributeArgument(new System.CodeDom.CodePrimitiveExpression(true))));
                m_codeCompileUnit.AssemblyCustomAttributes.Add(new System.CodeDom.CodeAttributeDeclaration("System.Reflection.AssemblyKeyFileAttribute", new System.CodeDom.CodeAttributeArgument(new System.CodeDom.CodePrimitiveExpression(GPUtils.GetInstallDirectory() + @"\SharedArcGIS\DepFiles\ArcGIS\KeyFiles\esriPublicKey.snk"))));
            }
            else if (m_keyFile.Length > 0)
            {
                // With /k the key file is applied, delay-signed only if /d was given; without a
                // key file the assembly is left unsigned.
                m_codeCompileUnit.AssemblyCustomAttributes.Add(new System.CodeDom.CodeAttributeDeclaration("System.Reflection.AssemblyDelaySignAttribute", new System.CodeDom.CodeAttributeArgument(new System.CodeDom.CodePrimitiveExpression(m_bDelaySign))));
                m_codeCompileUnit.AssemblyCustomAttributes.Add(new System.CodeDom.CodeAttributeDeclaration("System.Reflection.AssemblyKeyFileAttribute", new System.CodeDom.CodeAttributeArgument(new System.CodeDom.CodePrimitiveExpression(m_keyFile))));
            }

            // Determine the version number
            if (m_version.Length > 0)
            {
                // The version attribute is added in every case except all-ESRI mode combined with
                // /f.
                if (!m_bAllESRI || !m_bOutputFiles) // Version must be specified in a file later for all ESRI assemblies so don't set it here.
                    m_codeCompileUnit.AssemblyCustomAttributes.Add(new System.CodeDom.CodeAttributeDeclaration("System.Reflection.AssemblyVersionAttribute", new System.CodeDom.CodeAttributeArgument(new System.CodeDom.CodePrimitiveExpression(m_version))));
            }

            // If the output directory has been specified, then prepend that to the assembly output filename.
            if (!string.IsNullOrEmpty(m_outputDirectory))
                cplrParams.OutputAssembly = Path.Combine(m_outputDirectory, m_assemblyName + ".dll");
            else
                cplrParams.OutputAssembly = m_assemblyName + ".dll";

            // Add xml doc option to compiler params.
            cplrParams.CompilerOptions += @"""/Doc:" + cplrParams.OutputAssembly.Replace(".dll", ".xml") + @"""";
            cplrParams.GenerateInMemory = false;

            System.CodeDom.Compiler.CompilerResults cr = null;

            if (m_bOutputFiles)
            {
                // Spaces are removed from the source file name, e.g. assembly "My Tools" with the
                // C# provider's "cs" extension gives "My Tools" → "MyTools.cs".
                string outputFileName = m_assemblyName.Replace(" ", "") + "." + objCSharpCodeProvider.FileExtension;
                string sourceFile;
                if (string.IsNullOrEmpty(m_outputDirectory))
                    sourceFile = outputFileName;
                else
                    sourceFile = Path.Combine(m_outputDirectory, outputFileName);

                // The StreamWriter is opened with append false, so an existing source file of the
                // same name is overwritten.
                System.CodeDom.Compiler.IndentedTextWriter writer = new System.CodeDom.Compiler.IndentedTextWriter(new StreamWriter(sourceFile, false), "    ");
                System.CodeDom.Compiler.CodeGeneratorOptions opts = new System.CodeDom.Compiler.CodeGeneratorOptions();
                opts.BlankLinesBetweenMembers = true;
                opts.ElseOnClosing = false;
                opts.BracingStyle = "C";

                // Create the source files from the DOM
                objCSharpCodeProvider.GenerateCodeFromCompileUnit(m_codeCompileUnit, writer, opts);
                // The writer must be closed before compiling so the generated source is flushed to
                // disk for the compiler to read.
                writer.Close();

                // Compile the source files into a cs/dll file
                cr = objCSharpCodeProvider.CompileAssemblyFromFile(cplrParams, sourceFile);
            }
            else
                cr = objCSharpCodeProvider.CompileAssemblyFromDom(cplrParams, m_codeCompileUnit);

            if (!m_bSilent)
            {
                if (cr.Errors.HasErrors)
                {
                    // HasErrors guarantees at least one non-warning entry, so First finds one; the
                    // text after the last colon plus a space is kept, e.g. "...: error CS0103: The
                    // name 'x' does not exist" gives "The name 'x' does not exist".
                    string errText = cr.Errors.Cast<System.CodeDom.Compiler.CompilerError>().First(ce => !ce.IsWarning).ToString();
                    m_compileError = errText.Substring(errText.LastIndexOf(":") + 2);

                    // Display compilation errors.
                    System.Console.WriteLine("Errors building {0} ", cr.PathToAssembly);
                    foreach (System.CodeDom.Compiler.CompilerError ce in cr.Errors)
                    {
                        System.Console.WriteLine("  {0}", ce.ToString());
                        System.Console.WriteLine();
                    }
                }
                else
                    System.Console.WriteLine("Built {0} successfully.", cr.PathToAssembly);
            }
            // The error text is taken again outside the silent check so the IDE path, which always
            // runs silent, still gets m_compileError.
            if (cr.Errors.HasErrors)
            {
                string errText = cr.Errors.Cast<System.CodeDom.Compiler.CompilerError>().First(ce => !ce.IsWarning).ToString();
                m_compileError = errText.Substring(errText.LastIndexOf(":") + 2);
                return false;
            }
            // The config file sits next to the assembly with ".config" appended, e.g.
            // "Tools.dll.config".
            CreateConfigFile(cplrParams.OutputAssembly + ".config");
            return true;
        }

        /// <summary>
        /// Writes a config file holding one toolbox element whose directory attribute tells where
        /// the toolbox lives.
        /// </summary>
        private void CreateConfigFile(string filename)
        {
            // Create app.config file for assembly
            string toolLoc = m_bAllESRI ? "[SYSTEMTOOLBOXLOCATION]" : Path.GetDirectoryName(Path.GetFullPath(m_toolboxFullName));
            XmlDocument config = new XmlDocument();
            // Escape turns characters such as quotes and ampersands in the path into entities so
            // the XML stays well formed.
            config.LoadXml(string.Format("<configuration><toolbox directory=\"{0}\"/></configuration>", System.Security.SecurityElement.Escape(toolLoc)));
            XmlDeclaration xmldecl = config.CreateXmlDeclaration("1.0", null, null);            
            config.InsertBefore(xmldecl, config.DocumentElement);
            config.Save(filename);
            
        }

        // Attempts to create the Assembly.
        // returns true if successful
        private bool GenerateAssembly()
        {
            // The short-circuit && means Compile is skipped when no tool class could be generated.
            return CreateClassesFromToolbox() && Compile();
        }

        private void DisplayUsage()
        {
            System.Console.WriteLine("ToolAssemblyBuilder -");
            System.Console.WriteLine("  Utility to generate .Net assemblies for ArcGIS tools.");
            System.Console.WriteLine();
            System.Console.WriteLine("GPAssemblyBuilder <toolbox name> [/s] [/t:] [/a:] [/n:] [/o:] [/k:] [/v:] [/f] [/d]");
            System.Console.WriteLine();
            System.Console.WriteLine("  - OPTIONS -");
            System.Console.WriteLine();
            System.Console.WriteLine("/s");
            System.Console.WriteLine("  Run silently. This should be the first option specified.");
            System.Console.WriteLine();
            System.Console.WriteLine("/a");
            System.Console.WriteLine("  The name for the generated assembly. The default");
            System.Console.WriteLine("  is the name of the tool(box).");
            System.Console.WriteLine();
            System.Console.WriteLine("/n");
            System.Console.WriteLine("  The namespace for the generated classes. The default");
            System.Console.WriteLine("  is the name of the tool(box).");
            System.Console.WriteLine();
            System.Console.WriteLine("/o");
            System.Console.WriteLine("  The output directory to create files in. The default is the");
            System.Console.WriteLine("  current directory.");
            System.Console.WriteLine();
            System.Console.WriteLine("/k");
            System.Console.WriteLine("  The full name of the key file to sign the generated assembly.");
            System.Console.WriteLine("  Use \"/d\" to use delay signing. By default, the generated assembly is not signed.");
            System.Console.WriteLine();
            System.Console.WriteLine("/v");
            System.Console.WriteLine("  The version to use for the generated assembly.");
            System.Console.WriteLine(@"  e.g. ""9.2"" or ""9.2.0.0"".");
            System.Console.WriteLine();
            System.Console.WriteLine("/f");
            System.Console.WriteLine("  Specify this option to have code files generated along with");
            System.Console.WriteLine("  the assembly.");
            System.Console.WriteLine();
            System.Console.WriteLine("/d");
            System.Console.WriteLine("  Specify this option to use delay signing.  \"/k\" must be specified.");
            System.Console.WriteLine();
        }

        // Creates classes based on each tool
        // Returns true if any tool classes are created
        private bool CreateClassesFromToolbox()
        {
            bool bClassesAdded = false;

            GPClassBuilder classBuilder = new GPClassBuilder(m_referencedAssemblies);
            string toolboxAlias = GPUtils.GetToolboxAlias(m_toolboxFullName);
            // A null alias is turned into an empty string before it is passed to the class builder
            // for each tool.
            if (toolboxAlias == null)         
                toolboxAlias = "";

            StringCollection toolNames = GPUtils.GetToolList(m_toolboxFullName);
            foreach (string toolName in toolNames)
            {
                // Add the tool to the class

                bool bAdded = classBuilder.AddClassToCodeCompileUnit(m_codeCompileUnit, m_namespaceName, m_toolboxFullName, toolName, toolName, toolboxAlias, m_bAllESRI);
                if (!bAdded)
                {
                    if (!m_bSilent)
                        System.Console.WriteLine("Failed to add tool {0}:{1}", m_toolboxName, toolName);
                }
                else
                    bClassesAdded = true;
            }
            return bClassesAdded;
        }
            
        // Puts the tool classes into the CodeCompileUnit and then compiles.
        // Returns true if assembly is sucessfully created.
        public bool GenerateAssemblyFromToolboxIDE(GPAssemblyIDEUtilArgs args, out ArrayList unaddedTools, out ArrayList referencedAssemblies)
        {
            Reset();
            // Cancelled, hasError and errorMessage are outputs in args; cancelled is cleared here
            // and set below from the dialog's result.
            args.cancelled = false;
            m_version = args.version;
            m_remoteMachine = args.remoteMachine;
            // Key file and delay signing are applied only when signing was requested, otherwise
            // Reset leaves the key file empty and Compile adds no signing attributes.
            if (args.signAssembly)
            {
                m_keyFile = args.keyfile;
                m_bDelaySign = args.delaySign;
            }
            m_progUI = new GenAssemProgress();

            GPIDEWorkerThread oWorkerTh = new GPIDEWorkerThread(args, m_progUI, this);
            System.Threading.Thread thWorker = new System.Threading.Thread(new System.Threading.ThreadStart(oWorkerTh.WorkerThreadProc));
            // The dialog's handle must exist before the worker can reach Invoke.
            IntPtr progHandle = m_progUI.Handle;
            thWorker.Start();
            
            // ShowDialog blocks here until the worker calls Done or the user cancels, and it runs
            // the message loop the worker's Invoke calls depend on.
            m_progUI.ShowDialog(args.form);
            // Waits at most one second for the worker to finish after the dialog closes before its
            // results are read.
            thWorker.Join(1000);
            
            if (m_progUI.DialogResult == DialogResult.Cancel)
                args.cancelled = true;

            // These are read from the worker object, so they hold whatever the worker stored by
            // now, including null if it had not returned.
            unaddedTools = oWorkerTh.UnaddedTools;
            referencedAssemblies = oWorkerTh.ReferencedAssemblies;
            return oWorkerTh.Result;
        }

        // Called from the 'worker' thread.
        internal bool IDEWorkerThreadInner(GPAssemblyIDEUtilArgs args, out ArrayList unaddedTools, out ArrayList referencedAssemblies)
        {
            // Silence error displaying in compilation.
            m_bSilent = true;

            // Check arguments.
            m_assemblyName = args.assemblyName;
            m_outputDirectory = args.outputDirectory;
            string toolboxAlias = null;
            StringCollection toolNames = null;

            unaddedTools     = new ArrayList();
            // Stays null unless classes were generated, so the caller sees null on every early
            // failure.
            referencedAssemblies = null;
            bool bToolAdded  = false;
            bool bClassesAdded = false;

            m_toolboxFullName = args.toolbox;
            FileInfo fi = new FileInfo(args.toolbox);
            // The short toolbox name drops ".tbx", e.g. "Spatial.tbx" gives "Spatial".
            m_toolboxName = fi.Name.Replace(".tbx", "");
            m_namespaceName = args.namespaceName;

            // Name checks run before any server connection or tool lookup, so an invalid name
            // fails fast with a message in args.
            if (!GPUtils.IsValidAssemblyName(m_assemblyName))
            {
                SetIdeError(args, m_assemblyName + " is not a valid assembly name.");
                return false;
            }

            if (!GPUtils.IsValidNamespaceName(m_namespaceName))
            {
                SetIdeError(args, m_namespaceName + " is not a valid namespace name.");
                return false;
            }

            GPClassBuilder classBuilder = new GPClassBuilder(m_referencedAssemblies);

            if (m_remoteMachine != null)
            {
                try
                {
                    // Connection failures are turned into an IDE error naming the machine and the
                    // exception message.
                    AGSServerConnection serverConnector = new AGSServerConnection(m_remoteMachine, (ESRI.ArcGIS.ADF.Identity)null, true);   
                    // The context is stored on the class builder and passed to the alias and
                    // tool-list lookups below, and it is released in the finally block.
                    classBuilder.ServerContext = serverConnector.ServerObjectManager.CreateServerContext("","");
                }
                catch (Exception ex)
                {
                    SetIdeError(args, String.Format("Could not connect to {0}.\n{1}", args.remoteMachine, ex.Message));
                    return false;
                }
                toolboxAlias = GPUtils.GetToolboxAlias(m_toolboxFullName, classBuilder.ServerContext);
                toolNames = GPUtils.GetToolList(m_toolboxFullName, classBuilder.ServerContext);
            }
            else
            {
                toolboxAlias = GPUtils.GetToolboxAlias(m_toolboxFullName);
                toolNames = GPUtils.GetToolList(m_toolboxFullName);
            }
            // The server context is released however the tool loop ends.
            try
            {
                if (toolboxAlias == null)         
                    toolboxAlias = "";
                // An empty toolbox is reported as an error; returning here still runs the finally
                // block that releases the server context.
                if (toolNames.Count == 0)
                {
                    SetIdeError(args, "No tools found in toolbox.");
                    return false;
                }
                if (m_progUI != null)
                    m_progUI.SetToolCount(toolNames.Count);

                foreach (string toolName in toolNames)
                {
                    // Add the tool to the class
                    if (m_progUI != null)
                    {
                        // Cancel is polled once per tool, so a cancel takes effect before the next
                        // tool starts, and the context is still released.
                        if (m_progUI.DialogResult == DialogResult.Cancel)
                            return false;
                        // Next must run on the dialog's thread, hence Invoke instead of a direct
                        // call from this worker thread.
                        m_progUI.Invoke(new MethodInvoker(m_progUI.Next));
                    }   

                    // Unlike the command-line path, spaces are stripped from the class name, e.g.
                    // tool "Clip Raster" becomes class "ClipRaster".
                    bToolAdded = classBuilder.AddClassToCodeCompileUnit(m_codeCompileUnit, m_namespaceName, args.toolbox, toolName, toolName.Replace(" ", ""), toolboxAlias, false);
                    if (!bToolAdded)
                    {
                        // Failed tools are collected for the caller instead of stopping the build.
                        unaddedTools.Add(toolName);
                    }
                    else
                        bClassesAdded = true;
                }
            }
            finally
            {
                if (classBuilder.ServerContext != null)
                {
                    classBuilder.ServerContext.ReleaseContext();
                    classBuilder.ServerContext = null;
                }
            }
            // Compiling is only attempted if at least one tool class was generated.
            if (!bClassesAdded)
            {   
                SetIdeError(args, "Failed to generate classes from geoprocessing tools.");
                return false;
            }
            referencedAssemblies = m_referencedAssemblies;

            if (m_progUI != null)
            {   if (m_progUI.DialogResult == DialogResult.Cancel)
                    return false;
                m_progUI.SetStatus("Compiling Assembly...");
            }
            bool bBuilt = Compile();
            
            if (!bBuilt)
                SetIdeError(args, m_compileError);

            return bBuilt;
        }

        /// <summary>
        /// Marks args as failed; the message is shown by the IDE after the dialog closes.
        /// </summary>
        private void SetIdeError(GPAssemblyIDEUtilArgs args, string errorMessage)
        {
            args.hasError = true;
            args.errorMessage = errorMessage;
        }

        /// <summary>
        /// Builds one assembly per .tbx file in the install's toolbox folder, writing them to the
        /// install's DotNet\Toolboxes folder, then registers and installs each built one.
        /// </summary>
        private void GenerateAllESRI()
        {
            string installDir = GPUtils.GetInstallDirectory();
            m_outputDirectory = Path.Combine(installDir, @"DotNet\Toolboxes");

            DirectoryInfo di = new DirectoryInfo(Path.Combine(installDir, @"ArcToolbox\Toolboxes"));
            FileInfo[] fi = di.GetFiles("*.tbx");

            // Save off the key settings.
            string version = m_version;
            // Reset at the end of each pass clears the version, the source-file flag, the key file
            // and the delay-sign flag, so they are saved here and restored at the start of every pass.
            bool bOutputFiles = m_bOutputFiles;
            string keyFile = m_keyFile;
            bool bDelaySign = m_bDelaySign;

            if (!Directory.Exists(m_outputDirectory))
                Directory.CreateDirectory(m_outputDirectory);

            // Each pass sets every per-toolbox field itself, because Reset at the end of the
            // previous pass cleared the compile unit and the references.
            foreach (FileInfo tbxFileInfo in fi)
            {
                m_bSilent = false;
                string assemblyName = tbxFileInfo.Name.Replace(".tbx", "").Replace(" ", "");
                // Two toolbox names are mapped to fixed assembly names; "3DAnalystTools" starts
                // with a digit and cannot be used as a C# namespace part.
                if (assemblyName == "3DAnalystTools")
                    assemblyName = "Analyst3DTools";
                else if (assemblyName == "Samples")
                    assemblyName = "SampleTools";

                // Spaces are already removed, so e.g. "Data Management Tools.tbx" gives
                // "ESRI.ArcGIS.DataManagementTools".
                m_assemblyName = "ESRI.ArcGIS." + assemblyName;
                m_namespaceName = "ESRI.ArcGIS." + assemblyName;
                m_toolboxFullName = tbxFileInfo.FullName;
                m_toolboxName = tbxFileInfo.Name.Replace(".tbx", "");
                m_version = version;
                m_bOutputFiles = bOutputFiles;
                m_keyFile = keyFile;
                m_bDelaySign = bDelaySign;

                CreateClassesFromToolbox();

                if (Compile())
                {
                    try
                    {
                        // If the environment variable is not set, Path.Combine throws and the
                        // catch below reports that toolbox as failed without stopping the loop.
                        string netSDKLoc = Path.Combine(Environment.GetEnvironmentVariable("VS90COMNTOOLS"), @"..\..\..\Microsoft.NET\SDK\v2.0\Bin\");
                        // Register the assembly for verification skipping
                        Process proc = new Process();
                        proc.StartInfo.FileName = Path.Combine(netSDKLoc, "sn.exe");
                        proc.StartInfo.Arguments = " -Vr \"" + Path.Combine(m_outputDirectory, m_assemblyName + ".dll") + "\"";
                        proc.StartInfo.UseShellExecute = false;
                        proc.StartInfo.CreateNoWindow = true;
                        proc.StartInfo.RedirectStandardError = true;
                        proc.StartInfo.RedirectStandardOutput = true;
                        proc.Start();
                        // Output is read to the end before waiting, since a redirected output
                        // stream that is never read can block the child process.
                        proc.StandardOutput.ReadToEnd();
                        proc.WaitForExit();

                        // Install the assembly into the GAC.
                        proc.StartInfo.FileName = Path.Combine(netSDKLoc, "gacutil.exe");
                        // The same Process object is reused with new arguments; /f forces
                        // reinstalling over an assembly already in the GAC.
                        proc.StartInfo.Arguments = " /i \"" + Path.Combine(m_outputDirectory, m_assemblyName + ".dll") + "\" /f";
                        proc.Start();
                        proc.StandardOutput.ReadToEnd();
                        proc.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine("Failed to build tool {0} - {1}", m_assemblyName, ex.Message); 
                    }
                }

                // Without this reset the next toolbox's classes would be added to this compile
                // unit and compiled together.
                Reset();
            }
        }
    }
    
    // Interface between application and the assembly builder for the assembly IDE utility
    public class GPAssemblyIDEUtilArgs
    {
        public string assemblyName;
        public string namespaceName;
        public string outputDirectory;
        public string toolbox;
        public string version;
        public bool signAssembly;
        public bool delaySign; // Only used if signAssembly is true
        public string keyfile; // Only used is signAssembly is true
        public string remoteMachine;
        /// <summary>
        /// Owner window for the modal progress dialog.
        /// </summary>
        public Form form;
        public bool cancelled;
        public bool hasError;
        public string errorMessage;
    }

    /// <summary>
    /// Runs IDEWorkerThreadInner on a background thread and keeps its results for the UI thread to
    /// read after the dialog closes.
    /// </summary>
    class GPIDEWorkerThread
    {
        private GPAssemblyIDEUtilArgs args;
        private GPAssemblyBuilderImpl builder;
        private GenAssemProgress progressUI;
        private bool result;
        private ArrayList unaddedTools;
        private ArrayList referencedAssemblies;

        public GPIDEWorkerThread(GPAssemblyIDEUtilArgs args, GenAssemProgress progressUI, GPAssemblyBuilderImpl builder)
        {
            this.args = args;
            this.progressUI = progressUI;
            this.builder = builder;
            result = false;
        }

        /// <summary>
        /// On success the dialog is closed through Done unless the user already cancelled; on an
        /// exception the message goes to args and Done is always invoked so the modal dialog
        /// returns.
        /// </summary>
        public void WorkerThreadProc()
        {
            try
            {
                result = builder.IDEWorkerThreadInner(args, out unaddedTools, out referencedAssemblies);
                if (progressUI.DialogResult != DialogResult.Cancel)
                    progressUI.Invoke(new MethodInvoker(progressUI.Done));
            }
            catch (Exception ex)
            {
                args.hasError = true;
                args.errorMessage = ex.Message;
                progressUI.Invoke(new MethodInvoker(progressUI.Done));
            }
        }

        public bool Result
        {
            get { return result; }
        }
        public ArrayList UnaddedTools
        {
            get { return unaddedTools; }
        }
        public ArrayList ReferencedAssemblies
        {
            get { return referencedAssemblies; }
        }
    }

    /// <summary>
    /// Entry point for the IDE; each call uses a new builder, so no field state carries between
    /// builds.
    /// </summary>
    public class GPAssemblyIDEUtil
    { 
        public bool CreateAssemblyFromToolbox(GPAssemblyIDEUtilArgs args, out ArrayList unaddedTools, out ArrayList referencedAssemblies)
        {
            GPAssemblyBuilderImpl assemblyBuilder = new GPAssemblyBuilderImpl();
            return assemblyBuilder.GenerateAssemblyFromToolboxIDE(args, out unaddedTools, out referencedAssemblies);
        }
    }
}
