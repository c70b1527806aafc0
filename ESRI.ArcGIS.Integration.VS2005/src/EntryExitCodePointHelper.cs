using System;
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using VSLangProj;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace ESRI.ArcGIS.Integration.VS2005
{
  internal class EntryExitCodePointHelper
  {
    private const string VBAppBaseName = "Microsoft.VisualBasic.ApplicationServices.ApplicationBase";
    private const string VBWinFormAppBaseName = "Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase";

    private Project m_prj;
    private string m_startObjectName;
    private List<CodeElement> m_startElementCandidates;

    public EntryExitCodePointHelper(Project p)
    {
      m_prj = p;
      if (m_prj != null)
      {
        m_startObjectName = DTEProperties.GetStartObject(p);
      }
    }

    /// <summary>
    /// This runs at most once. The non-null list marks it as done, even when the project is null or
    /// nothing matches, so an empty result is cached too.
    /// </summary>
    private void Process()
    {
      if (m_startElementCandidates == null)
      {
        m_startElementCandidates = new List<CodeElement>();
        if (m_prj == null)
          return;
        List<ProjectItem> codeItems = IDEWorker.GetCodeProjectItems(m_prj);
        CodeElement foundType = null;
        // A start object of "Sub Main" names no type, so discovery falls back to searching the
        // code for Main methods.
        if (!string.IsNullOrEmpty(m_startObjectName) && !m_startObjectName.Equals("sub main", StringComparison.InvariantCultureIgnoreCase))
        {
          foundType = FindCodeElement(m_startObjectName, codeItems);
        }
        if (foundType != null)
        {
          m_startElementCandidates.Add(foundType);
          // For a VB project whose start object is a class, such as My.MyApplication, the main
          // form it sets is added as a second candidate, but only when that form is found and is a
          // Windows Form.
          if (m_prj.Kind == PrjKind.prjKindVBProject
              && foundType is CodeClass)
          {
            string mainFormName = GetVBMyApplicationMainForm(foundType as CodeClass);
            if (!string.IsNullOrEmpty(mainFormName))
            {
              CodeElement mainForm = FindCodeElement(mainFormName, codeItems);
              if (mainForm != null
                && IsFormClass(mainForm as CodeClass))
              {
                m_startElementCandidates.Add(mainForm);
                return;
              }
            }
          }
          return;
        }

        List<CodeElement> elements = FindMainTypes(codeItems);
        if (elements == null || elements.Count == 0)
        {
          // A VB WinExe project may start from a form and have no Main method, so every form class
          // becomes a candidate.
          if (m_prj.Kind == PrjKind.prjKindVBProject
            && DTEProperties.ProjectOutputType(m_prj) == prjOutputType.prjOutputTypeWinExe)
          {
            // try to find vb.net winform classes marked as startup form
            elements = FindFormTypes(codeItems);
          }
        }
        if (elements != null && elements.Count > 0)
        {
          m_startElementCandidates.AddRange(elements);
        }
      }
    }

    public List<CodeElement> EligibleStartTypes
    {
      get
      {
        if (m_startElementCandidates == null)
        {
          Process();
        }
        // The caller gets a copy, so changes to the returned list never alter the cached
        // candidates.
        return new List<CodeElement>(m_startElementCandidates);
      }
    }

    #region Static matching

    /// <summary>
    /// Test if the code function matches common pattern of entry point element of an application.
    /// </summary>
    /// <param name="testFunc">The function to test.</param>
    /// <returns>True, if the code element is a main function, a BaseApplication.Startup event handler, 
    /// or a Form.Load event handler of a Windows form.</returns>
    public static bool MatchEntryPoint(CodeFunction testFunc)
    {
      if (testFunc == null || testFunc.ProjectItem == null)
        return false;
      return (MatchMainSignature(testFunc)
        || IsFormOnLoad(testFunc)
        || IsVBAppOnStartup(testFunc));
    }

    /// <summary>
    /// Test if specified function is a contructor.
    /// </summary>
    /// <param name="testFunc">Function to test.</param>
    /// <returns>True, if the specified function is a contructor.</returns>
    public static bool IsConstructor(CodeFunction testFunc)
    {
      if (testFunc == null)
        return false;
      return testFunc.FunctionKind == vsCMFunction.vsCMFunctionConstructor ;
    }

    /// <summary>
    /// Test if specified function is an event handler for Form.Load event.
    /// </summary>
    /// <param name="testFunc">Function to test.</param>
    /// <returns>True, if the specified function is a Form.Load event handler.</returns>
    public static bool IsFormOnLoad(CodeFunction testFunc)
    {
      if (testFunc == null || testFunc.Parent == null
        || !IsFormClass(testFunc.Parent as CodeClass))
        return false;

      // Check handlers bound in the function header
      CodeClass2 formClass = testFunc.Parent as CodeClass2;
      if (formClass.Language == CodeModelLanguageConstants.vsCMLanguageVB)
      {
        // If same method bound in the header
        string handleStr = ParseVBEventHandles(testFunc);
        // The header remainder must be exactly this text, so a Handles clause that lists several
        // events does not match here. In that case the check falls through to the designer
        // binding.
        if (handleStr == "Me.Load" || handleStr == "MyBase.Load")
          return true;
      }

      // Check the VS designer binding
      ProjectItem item = formClass.ProjectItem;
      // Passing false opens an existing designer only. When no designer window is available, the
      // method returns false even if the method is really bound.
      Window designerWnd = IDEWorker.ActivateDesignerDocument(item, false);
      if (designerWnd == null)
        return false;

      IDesignerHost host = (IDesignerHost)designerWnd.Object;
      IComponent rootComponent = host.RootComponent;

      // The designer's event binding service holds the name of the method wired to Load. That name
      // is compared with this function's name, and the comparison is case-sensitive.
      EventDescriptor onLoadEvent = TypeDescriptor.GetEvents(rootComponent)["Load"];
      IEventBindingService eventBindSvc = (IEventBindingService)host.GetService(typeof(IEventBindingService));
      PropertyDescriptor onLoadProp = eventBindSvc.GetEventProperty(onLoadEvent);
      string method = onLoadProp.GetValue(rootComponent) as string;
      return !string.IsNullOrEmpty(method) && method == testFunc.Name;
    }

    /// <summary>
    /// Test if specified function is the Dispose method of a form.
    /// </summary>
    /// <param name="testFunc">Function to test.</param>
    /// <returns>True, if the specified function is a Form.Dispose method.</returns>
    public static bool IsFormDispose(CodeFunction testFunc)
    {
      if (testFunc == null || testFunc.Parent == null
        || !IsFormClass(testFunc.Parent as CodeClass))
        return false;

      if (testFunc.Name.Equals("Dispose"))
      {
        CodeFunction2 func = testFunc as CodeFunction2;
        if (func.Type.TypeKind == vsCMTypeRef.vsCMTypeRefVoid
          && func.Access == vsCMAccess.vsCMAccessProtected
          && func.OverrideKind == vsCMOverrideKind.vsCMOverrideKindOverride)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Test if specified function is a an appication entry point (Main)
    /// </summary>
    /// <param name="func">Function to test.</param>
    /// <returns>True, if the specified function is a Main method.</returns>
    public static bool MatchMainSignature(CodeFunction func)
    {
      if (func == null)
        return false;
      if (func.Name.Equals("main", StringComparison.InvariantCultureIgnoreCase))
      {
        bool matched = false;
        // check if the function is in a module or is shared
        if (func.Parent is CodeClass && ((CodeClass)func.Parent).Kind == vsCMElement.vsCMElementModule)
        {
          // A Main in a VB module is implicitly shared, so it only has to be non-private. Anywhere
          // else it must be declared shared or static.
          if (func.Access != vsCMAccess.vsCMAccessPrivate)
            matched = true;
        }
        else
        {
          if (func.IsShared)
            matched = true;
        }

        if (matched)
        {
          // Check the return type, should be void or int
          if (func.Type.TypeKind == vsCMTypeRef.vsCMTypeRefVoid || func.Type.TypeKind == vsCMTypeRef.vsCMTypeRefInt)
          {
            int i = func.Parameters.Count;
            if (i == 0)
            {
              // no parameters
              return true;
            }
            if (i == 1)
            {
              // one params, should be string array
              try
              {
                // Code model collections are 1-based. Failures while reading the parameter type
                // are ignored and treated as "no match".
                CodeParameter para = func.Parameters.Item(1) as CodeParameter;
                if (para.Type.TypeKind == vsCMTypeRef.vsCMTypeRefArray
                  && para.Type.ElementType.TypeKind == vsCMTypeRef.vsCMTypeRefString)
                {
                  return true;
                }
              }
              catch { }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Test if specified function is a VB application Startup event handler.
    /// </summary>
    /// <param name="func">Function to test.</param>
    /// <returns>True, if the specified function is VB application Startup event handler.</returns>
    public static bool IsVBAppOnStartup(CodeFunction func)
    {
      return MatchVBEvent(func, VBAppBaseName, "Startup",
        "Microsoft.VisualBasic.ApplicationServices.StartupEventArgs",
        "System.Object");
    }

    /// <summary>
    /// Test if specified function is a VB application Shutdown event handler.
    /// </summary>
    /// <param name="func">Function to test.</param>
    /// <returns>True, if the specified function is VB application Shutdown event handler.</returns>
    public static bool IsVBAppOnShutdown(CodeFunction func)
    {
      return MatchVBEvent(func, VBAppBaseName, "Shutdown",
        "System.EventArgs",
        "System.Object");
    }

    private static bool MatchVBEvent(CodeFunction func,
      string baseType,
      string handleEvent,
      params string[] paraTypeNames)
    {
      if (func == null || func.Parent == null
        || !(func.Parent is CodeClass))
        return false;
      CodeClass testClass = func.Parent as CodeClass;
      if (testClass.Language != CodeModelLanguageConstants.vsCMLanguageVB)
        return false;
      // An empty base type skips the inheritance test. GetVBEventHandler relies on this because it
      // has already checked the class against ApplicationBase.
      bool matched = string.IsNullOrEmpty(baseType)
        || testClass.IsDerivedFrom[baseType];
      if (matched)
      {
        // check function paramters
        List<string> paraList = new List<string>(paraTypeNames);
        if (func.ProjectItem != null)
        {
          string handleStr = ParseVBEventHandles(func);
          if (handleStr == "Me." + handleEvent
            || handleStr == "MyBase." + handleEvent)
          {
            // Parameter types are matched by full name, in any order. When the counts differ,
            // nothing is removed and the list stays non-empty, so the match fails. A duplicate
            // type name in the signature is removed only once.
            if (paraList.Count == func.Parameters.Count)
            {
              foreach (CodeParameter para in func.Parameters)
              {
                if (paraList.Contains(para.Type.AsFullName))
                {
                  paraList.Remove(para.Type.AsFullName);
                }
              }
            }
            if (paraList.Count == 0)
              return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Check if a function can be considered as form loaded function.
    /// </summary>
    /// <param name="formClass">WinForm</param>
    /// <param name="forceCreate">Create a Load functino if not exists</param>
    /// <returns>Matched Form.Load function.</returns>
    public static CodeFunction GetFormOnLoad(CodeClass formClass, bool forceCreate)
    {
      if (!IsFormClass(formClass))
        return null;

      ProjectItem item = formClass.ProjectItem;
      Window designerWnd = IDEWorker.ActivateDesignerDocument(item, forceCreate);
      if (designerWnd == null)
        return null;

      IDesignerHost host = (IDesignerHost)designerWnd.Object;
      IComponent rootComponent = host.RootComponent;

      EventDescriptor onLoadEvent = TypeDescriptor.GetEvents(rootComponent)["Load"];
      IEventBindingService eventBindSvc = (IEventBindingService)host.GetService(typeof(IEventBindingService));
      PropertyDescriptor onLoadProp = eventBindSvc.GetEventProperty(onLoadEvent);
      string method = onLoadProp.GetValue(rootComponent) as string;
      // Only when forceCreate is set and no handler is bound does this create a uniquely named
      // handler, bind it and save the file. Setting the binding through the designer is what
      // generates the method.
      if (string.IsNullOrEmpty(method))
      {
        if (forceCreate)
        {
          // create an event hanlder
          method = eventBindSvc.CreateUniqueMethodName(rootComponent, onLoadEvent);
          onLoadProp.SetValue(rootComponent, method);
          item.Save(string.Empty);
        }
      }
      if (!string.IsNullOrEmpty(method))
      {
        CodeClass2 cc2 = formClass as CodeClass2;
        // The handler can sit in any partial part of the form, such as the designer file, so every
        // part is searched.
        foreach (CodeClass codeClass in cc2.Parts)
        {
          foreach (CodeElement memberCode in codeClass.Members)
          {
            if (memberCode.Name.Equals(method) && memberCode.Kind == vsCMElement.vsCMElementFunction)
            {
              return memberCode as CodeFunction;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Create a contructor for a form class.
    /// </summary>
    /// <param name="formClass">CodeClass object indicating the form.</param>
    /// <returns>The created contructor function.</returns>
    public static CodeFunction CreateFormConstructor(CodeClass formClass)
    {
      // Add new function using IDE wizard offsets highlight line, dont know why
      // So generate the def of the function first and call InitializeComponent
      // inside the function body
      CodeFunction ctor = null;
      // The body is inserted after the function is created, rather than through AddFunction. For
      // C#, a ";" is added below.
      string bodyString = "InitializeComponent()";
      if (formClass.Language == CodeModelLanguageConstants.vsCMLanguageVB)
      {
        ctor = formClass.AddFunction("New", vsCMFunction.vsCMFunctionSub,
          vsCMTypeRef.vsCMTypeRefVoid, null, vsCMAccess.vsCMAccessPublic, null);
        // This extra new line is inserted only for VB, before the common insertion below, which
        // adds one more.
        EditPoint point = ctor.GetStartPoint(vsCMPart.vsCMPartBody).CreateEditPoint();
        ((EditPoint2)point).InsertNewLine();

      }
      else
      {
        ctor = formClass.AddFunction(formClass.Name, vsCMFunction.vsCMFunctionConstructor,
          vsCMTypeRef.vsCMTypeRefVoid, null, vsCMAccess.vsCMAccessPublic, null);
        bodyString += ";";
      }
      if (ctor != null)
      {
        EditPoint point = ctor.GetStartPoint(vsCMPart.vsCMPartBody).CreateEditPoint();
        ((EditPoint2)point).InsertNewLine();
        point.Insert(bodyString);
      }
      return ctor;
    }

    /// <summary>
    /// Get the Windows Form Dipose code function.
    /// </summary>
    /// <param name="formClass">A CodeClass instance.</param>
    /// <returns>Form.Dispose function.</returns>
    public static CodeFunction GetFormDispose(CodeClass formClass)
    {
      if (!IsFormClass(formClass))
        return null;

      CodeClass2 cc2 = formClass as CodeClass2;
      foreach (CodeClass codeClass in cc2.Parts)
      {
        foreach (CodeElement memberCode in codeClass.Members)
        {
          if (IsFormDispose(memberCode as CodeFunction))
          {
            return memberCode as CodeFunction;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Get a class constructor.
    /// </summary>
    /// <param name="inClass">The CodeClass object in which to find the constructor.</param>
    /// <param name="forceCreate">Create one if not exists.</param>
    /// <returns>A constructor.</returns>
    public static CodeFunction GetConstructor(CodeClass inClass, bool forceCreate)
    {
      CodeClass2 cc2 = inClass as CodeClass2;
      foreach (CodeClass codeClass in cc2.Parts)
      {
        foreach (CodeElement memberCode in codeClass.Members)
        {
          if (memberCode.Kind == vsCMElement.vsCMElementFunction)
          {
            CodeFunction func = memberCode as CodeFunction;
            if (func.FunctionKind == vsCMFunction.vsCMFunctionConstructor)
            {
              return func;
            }
          }
        }
      }
      CodeFunction ctor = null;
      if (forceCreate)
      {
        // Form classes get a constructor that calls InitializeComponent. Other classes get an
        // empty one.
        if(IsFormClass(inClass))
        {
          ctor = CreateFormConstructor(inClass);
        }
        else if(inClass.Language == CodeModelLanguageConstants.vsCMLanguageVB)
        {
          ctor = inClass.AddFunction("New", vsCMFunction.vsCMFunctionSub,
            null, null, vsCMAccess.vsCMAccessPublic, null);
        }
        else
        {
          ctor = inClass.AddFunction(inClass.Name, vsCMFunction.vsCMFunctionConstructor,
            vsCMTypeRef.vsCMTypeRefVoid, null, vsCMAccess.vsCMAccessPublic, null);
        }
      }
      return ctor;
    }

    public static CodeFunction GetVBAppStartup(CodeClass inClass, bool forceCreate)
    {
      CodeClass2 cc2 = inClass as CodeClass2;
      if (!cc2.IsDerivedFrom[VBWinFormAppBaseName])
        return null;
      CodeFunction function = GetVBEventHandler(inClass, "Startup");
      if (function == null)
      {
        if (forceCreate)
        {
          // The new Startup handler goes in the same class as any existing Shutdown handler.
          // Otherwise it goes in the My.MyApplication class from ApplicationEvents.vb, which is
          // created when it is missing. GetVBAppShutdown mirrors this. Passing false there keeps
          // the two methods from calling each other without end.
          CodeFunction sdFunc = GetVBAppShutdown(inClass, false);
          CodeClass sdClass = null;
          if (sdFunc != null)
            sdClass = sdFunc.Parent as CodeClass;
          if (sdClass == null)
            sdClass = GetVBApplicationEvent(inClass.ProjectItem.ContainingProject);
          // When the fallback class could not be created, sdClass is null and no handler is made.
          if (sdClass == null)
            return null;
          string eventHandlerName = FindUnusedName(sdClass, sdClass.Name + "_Startup");
          function = sdClass.AddFunction(eventHandlerName, vsCMFunction.vsCMFunctionSub,
            vsCMTypeRef.vsCMTypeRefVoid, -1, vsCMAccess.vsCMAccessPrivate);
          function.AddParameter("e", "Microsoft.VisualBasic.ApplicationServices.StartupEventArgs");
          function.AddParameter("sender", "object");
          // The Handles clause is typed into the header text after the end of the header, because
          // AddFunction has no option to bind a VB event.
          function.GetEndPoint(vsCMPart.vsCMPartHeader).CreateEditPoint().Insert(" Handles Me.Startup");

          sdClass.ProjectItem.Save(string.Empty);
        }
      }
      return function;
    }

    public static CodeFunction GetVBAppShutdown(CodeClass inClass, bool forceCreate)
    {
      CodeClass2 cc2 = inClass as CodeClass2;
      if (!cc2.IsDerivedFrom[VBWinFormAppBaseName])
        return null;
      CodeFunction function = GetVBEventHandler(inClass, "Shutdown");
      if (function == null)
      {
        if (forceCreate)
        {
          CodeFunction stFunc = GetVBAppStartup(inClass, false);
          CodeClass stClass = null;
          if (stFunc != null)
            stClass = stFunc.Parent as CodeClass;
          if (stClass == null)
            stClass = GetVBApplicationEvent(inClass.ProjectItem.ContainingProject);
          if (stClass == null)
            return null;
          string eventHandlerName = FindUnusedName(stClass, stClass.Name + "_Shutdown");
          function = stClass.AddFunction(eventHandlerName, vsCMFunction.vsCMFunctionSub,
            vsCMTypeRef.vsCMTypeRefVoid, -1, vsCMAccess.vsCMAccessPrivate);
          function.AddParameter("e", "System.EventArgs");
          function.AddParameter("sender", "object");
          function.GetEndPoint(vsCMPart.vsCMPartHeader).CreateEditPoint().Insert(" Handles Me.Shutdown");
          stClass.ProjectItem.Save(string.Empty);
        }
      }
      return function;
    }

    private static CodeClass GetVBApplicationEvent(Project vbProject)
    {
      if (vbProject.Kind != PrjKind.prjKindVBProject)
        return null;

      string eventClassName = DTEProperties.GetDefaultNamespace(vbProject) + ".My.MyApplication";
      ProjectItem prjItem = null;
      try
      {
        prjItem = vbProject.ProjectItems.Item("ApplicationEvents.vb");
      }
      catch { }
      if (prjItem != null && prjItem.FileCodeModel != null)
      {
        // Only a project-level partial class with the full name <root namespace>.My.MyApplication
        // is reused. Any other match is skipped.
        List<CodeElement> eventClasses = ProjectItemUtility.GetCodeClasses(prjItem, eventClassName, StringMatchingOptions.Complete);
        if (eventClasses.Count > 0)
        {
          foreach (CodeElement codeElem in eventClasses)
          {
            if ((codeElem is CodeClass2) == false)
              continue;
            CodeClass2 codeClass = (CodeClass2)codeElem;
            if (codeClass.Access == vsCMAccess.vsCMAccessProject
              && codeClass.ClassKind == vsCMClassKind.vsCMClassKindPartialClass)
            {
              return codeClass;
            }
          }
        }
      }
      // no event class found, add one
      string prjPath = System.IO.Path.GetDirectoryName(vbProject.FullName);
      string eventClassFile = System.IO.Path.Combine(prjPath, "ApplicationEvents.vb");
      int i = 0;
      // The first unused name is chosen, so an existing file is never overwritten. For example,
      // ApplicationEvents.vb, then ApplicationEvents1.vb, and so on.
      while (System.IO.File.Exists(eventClassFile))
      {
        i++;
        eventClassFile = System.IO.Path.Combine(prjPath, "ApplicationEvents" + i.ToString() + ".vb");
      }
      try
      {
        // try to add a ApplicationEvents.vb file in project root
        // any error would cause to make add this file in project folder directly
        Solution2 sln = vbProject.DTE.Solution as Solution2;
        // no zip file template
        // maybe locating in the standard IDE dir or not there at all
        string template = string.Empty;
        try
        {
          template = sln.GetProjectItemTemplate("CodeFile.zip", "VisualBasic");
        }
        catch { }
        // The CodeFile.zip item template is used when it can be found. Otherwise an empty file is
        // written to disk and added.
        if (!string.IsNullOrEmpty(template))
        {
          eventClassFile = System.IO.Path.GetFileName(eventClassFile);
          prjItem = vbProject.ProjectItems.AddFromTemplate(template, eventClassFile);
        }
        else
        {
          using (System.IO.StreamWriter file = System.IO.File.CreateText(eventClassFile))
          { }

          prjItem = vbProject.ProjectItems.AddFromFile(eventClassFile);
          eventClassFile = System.IO.Path.GetFileName(eventClassFile);
        }
        // When the add call returns null, the item is looked up by its file name. Both branches
        // have already reduced eventClassFile to a file name for this reason.
        if (prjItem == null)
        {
          prjItem = vbProject.ProjectItems.Item(eventClassFile);
          IDEWorker.ActivateCodeDocument(prjItem, true /* break locked mode*/);
        }
        prjItem.Save(string.Empty);
        vbProject.Save(string.Empty);
      }
      catch { }
      if (prjItem != null)
      {
        // first create the My namespace
        CodeNamespace myNs = prjItem.FileCodeModel.AddNamespace("My");
        prjItem.Save(string.Empty);
        // then create the MyApplication class
        CodeClass myAppEventClass = myNs.AddClass("MyApplication", Access: vsCMAccess.vsCMAccessProject);
        CodeClass2 codeClass = (CodeClass2)myAppEventClass;
        // The class is marked as a partial class with project access, which matches the filter
        // used above to find it again on a later call.
        codeClass.DataTypeKind = vsCMDataTypeKind.vsCMDataTypeKindPartial;
        codeClass.ClassKind = vsCMClassKind.vsCMClassKindPartialClass;
        try
        {
          // needed to avoid a non-existing SaveTextView exception
          prjItem.Save(string.Empty);
        }
        catch { }
        return myAppEventClass;
      }

      return null;
    }

    private static CodeFunction GetVBEventHandler(CodeClass inClass, string eventName, params string[] parameters)
    {
      CodeFunction function = null;
      CodeClass2 cc2 = inClass as CodeClass2;
      if (cc2.IsDerivedFrom[VBAppBaseName])
      {
        foreach (CodeClass codeClass in cc2.Parts)
        {
          foreach (CodeElement memberCode in codeClass.Members)
          {
            if (memberCode.Kind == vsCMElement.vsCMElementFunction)
            {
              CodeFunction func = memberCode as CodeFunction;
              if (MatchVBEvent(func, string.Empty, eventName, parameters))
              {
                function = func;
              }
            }
            if (function != null)
              break;
          }
          if (function != null)
            break;
        }
      }
      return function;
    }

    /// <summary>
    /// Get a static method of main from a code class element.
    /// </summary>
    /// <param name="c">Class structure or class.</param>
    /// <returns>A static method of main/Main.</returns>
    public static CodeFunction GetMainMethod(CodeElement c)
    {
      if (c is CodeStruct)
      {
        foreach (CodeElement testMemberCode in ((CodeStruct)c).Members)
        {
          if (MatchMainSignature(testMemberCode as CodeFunction))
          {
            return testMemberCode as CodeFunction;
          }
        }
      }
      else if (c is CodeClass2)
      {
        CodeClass2 cc2 = c as CodeClass2;
        foreach (CodeClass testClass in cc2.Parts)
        {
          foreach (CodeElement testMemberCode in testClass.Members)
          {
            if (MatchMainSignature(testMemberCode as CodeFunction))
            {
              return testMemberCode as CodeFunction;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Get a static method of main from a code class element.
    /// </summary>
    /// <param name="c">Class structure or class.</param>
    /// <param name="forceCreate">Create a Main function if none</param>
    /// <returns>A static method of main/Main.</returns>
    public static CodeFunction GetMainMethod(CodeElement c, bool forceCreate)
    {
      CodeFunction mainMethod = GetMainMethod(c);
      if (mainMethod == null)
      {
        if (forceCreate)
        {
          bool isVB = c.Language == CodeModelLanguageConstants.vsCMLanguageVB;
          vsCMFunction mainFuncType = isVB ? vsCMFunction.vsCMFunctionSub : vsCMFunction.vsCMFunctionFunction;

          if (c is CodeClass2)
          {
            // class
            CodeClass2 cc = c as CodeClass2;
            mainMethod = cc.AddFunction("Main", mainFuncType, vsCMTypeRef.vsCMTypeRefVoid, null,
              vsCMAccess.vsCMAccessDefault, null);
            // AddFunction does not make the function shared, so it is set afterwards, since a Main
            // entry point must be static.
            if (!mainMethod.IsShared)
              mainMethod.IsShared = true;

            // Check if this class is a form and add STAThread statement
            // only for Windows.Forms application
            if (IsFormClass(cc))
            {
              mainMethod.AddAttribute("STAThread", "");
              EditPoint point = mainMethod.GetStartPoint(vsCMPart.vsCMPartBody).CreateEditPoint();
              // A form class gets a Main that runs a new instance of itself, marked STAThread as
              // Windows Forms requires. The ";" is added only for C#.
              point.Insert("Application.Run (new " + c.Name + "())" + (isVB ? "" : ";"));
              mainMethod.GetStartPoint(vsCMPart.vsCMPartBody).CreateEditPoint().SmartFormat(mainMethod.EndPoint);
            }
          }
          else if (c is CodeStruct)
          {
            // structure
            CodeStruct cs = c as CodeStruct;
            mainMethod = cs.AddFunction("Main", mainFuncType, vsCMTypeRef.vsCMTypeRefVoid, null,
              vsCMAccess.vsCMAccessDefault);
            if (!mainMethod.IsShared)
              mainMethod.IsShared = true;
          }
        }
      }
      return mainMethod;
    }
    #endregion

    /// <summary>
    /// Check if a CodeClass is a windows form.
    /// </summary>
    /// <param name="inClass">Code element to test.</param>
    /// <returns>True if specified CodeClass instance is derived from
    /// System.Windows.Forms.Form.</returns>
    public static bool IsFormClass(CodeClass inClass)
    {
      if (inClass == null)
        return false;
      // System.Windows.Forms.Form.IsDerivedFrom[string type]
      CodeClass2 cc2 = inClass as CodeClass2;
      // IsDerivedFrom also finds indirect bases. The fallback for a plain CodeClass checks direct
      // bases only.
      if (cc2 != null)
        return cc2.IsDerivedFrom["System.Windows.Forms.Form"];

      // System.Windows.Forms.Form.Bases.Item(1).FullName
      CodeElements inheritingCodes = inClass.Bases;
      foreach (CodeElement c in inheritingCodes)
      {
        if (c.FullName.Equals("System.Windows.Forms.Form"))
        {
          return true;
        }
      }
      return false;
    }

    public static bool IsVBMyApplicationClass(CodeClass inClass)
    {
      if (inClass == null)
        return false;
      return inClass.IsDerivedFrom[VBWinFormAppBaseName];
    }

    private static List<CodeElement> FindMainTypes(List<ProjectItem> codeItems)
    {
      List<CodeElement> types = new List<CodeElement>();
      foreach (ProjectItem item in codeItems)
      {
        // retrieve all classes/structs in the project item file
        List<CodeElement> topLevelElements = ProjectItemUtility.GetCodeClasses(item, "", StringMatchingOptions.Anywhere);
        foreach (CodeElement c in topLevelElements)
        {
          CodeFunction mainMethod = GetMainMethod(c);
          if (mainMethod != null)
          {
            types.Add(c);
          }
        }
      }
      return types;
    }

    private static List<CodeElement> FindFormTypes(List<ProjectItem> codeItems)
    {
      List<CodeElement> types = new List<CodeElement>();
      foreach (ProjectItem item in codeItems)
      {
        // retrieve all classes/structs in the project item file
        List<CodeElement> topLevelElements = ProjectItemUtility.GetCodeClasses(item, "", StringMatchingOptions.Anywhere);
        foreach (CodeElement c in topLevelElements)
        {
          if (IsFormClass(c as CodeClass))
          {
            types.Add(c);
          }
        }
      }
      return types;
    }

    public static List<CodeElement> ElementsOfType(CodeElement parentElem, vsCMElement type)
    {
      List<CodeElement> elements = new List<CodeElement>();
      if (parentElem is CodeClass2)
      {
        CodeClass2 cc2 = (CodeClass2)parentElem;
        foreach (CodeClass testClass in cc2.Parts)
        {
          foreach (CodeElement testMemberCode in testClass.Members)
          {
            if (testMemberCode.Kind == type)
            {
              elements.Add(testMemberCode);
            }
          }
        }
      }
      else if (parentElem is CodeStruct)
      {
        CodeStruct classStruct = (CodeStruct)parentElem;
        foreach (CodeElement testMemberCode in classStruct.Members)
        {
          if (testMemberCode.Kind == type)
          {
            elements.Add(testMemberCode);
          }
        }
      }
      return elements;
    }

    private static CodeElement FindCodeElement(string typeName, List<ProjectItem> codeItems)
    {
      CodeElement foundType = null;
      foreach (ProjectItem item in codeItems)
      {
        List<CodeElement> elements = ProjectItemUtility.GetCodeClasses(item, typeName, StringMatchingOptions.Complete);
        if (elements != null && elements.Count > 0)
        {
          // The first item that has a class with exactly this full name wins, following the order
          // of codeItems.
          foundType = elements[0];
          break;
        }
      }
      return foundType;
    }

    private static string GetVBMyApplicationMainForm(CodeClass testClass)
    {
      string mainFormCtorName = string.Empty;
      if (testClass != null)
      {
        int defaultFindFlags = (int)vsFindOptions.vsFindOptionsRegularExpression +
          (int)vsFindOptions.vsFindOptionsMatchInHiddenText +
          (int)vsFindOptions.vsFindOptionsFromStart;
        // is a VB winform application
        CodeClass2 cc2 = testClass as CodeClass2;
        if (cc2.IsDerivedFrom[VBWinFormAppBaseName])
        {
          foreach (CodeClass codeClass in cc2.Parts)
          {
            ProjectItem item = codeClass.ProjectItem;
            // Only a class in a file nested under another project item is checked; the nesting
            // parent must use the MyApplicationCodeGenerator custom tool before its text is
            // searched.
            if (item != null && item.Collection.Parent != null && item.Collection.Parent is ProjectItem)
            {
              // this class is structed in a file in a folder
              // check that this file is associated with MyApplication.Designer.vb
              // using ProjectItem.Properties.Item("CustomTool")
              ProjectItem parentItem = (ProjectItem)item.Collection.Parent;
              try
              {
                Property prop = parentItem.Properties.Item("CustomTool");
                if (prop != null && prop.Value != null && prop.Value.ToString() == "MyApplicationCodeGenerator")
                {
                  EditPoint matchEnd = null;
                  TextRanges subPatterns = null;
                  EditPoint p = codeClass.StartPoint.CreateEditPoint();
                  // Matches a line such as "Me.MainForm = Global.<name>"; the braces capture the
                  // text after "Global." as a tagged sub-expression, and this capture is read back
                  // on the next step.
                  if (p.FindPattern(@"^:Wh*Me\.MainForm:Zs*=:Zs*Global\.{.*}", defaultFindFlags, ref matchEnd, ref subPatterns))
                  {
                    // take the name of the MainForm type
                    mainFormCtorName = subPatterns.Item(2).StartPoint.GetText(subPatterns.Item(1).EndPoint).Trim();
                    break;
                  }
                }
              }
              catch { }
            }
          }
        }
      }
      return mainFormCtorName;
    }

    /// <summary>
    /// Get a new name that would not cause conflicts by simply appending a numeric
    /// to the given starting name.
    /// </summary>
    /// <param name="inClass">The class in which to search for the same name.</param>
    /// <param name="startWithName">The name matching pattern.</param>
    /// <returns>An unused named.</returns>
    private static string FindUnusedName(CodeClass inClass, string startWithName)
    {
      List<string> names = SimilarMemberNames(inClass, startWithName);
      string newName = startWithName;
      int i = 0;
      while (names.Contains(newName))
      {
        i++;
        newName = startWithName + i.ToString();
      }
      return newName;
    }

    /// <summary>
    /// Check if there are  members with similar names to the given pattern.
    /// </summary>
    /// <param name="inClass">The class in which to search.</param>
    /// <param name="startWithName">The matching pattern.</param>
    /// <returns>List of matching member names.</returns>
    private static List<string> SimilarMemberNames(CodeClass inClass, string startWithName)
    {
      List<string> names = new List<string>();
      CodeClass2 cc2 = inClass as CodeClass2;
      foreach (CodeClass testClass in cc2.Parts)
      {
        foreach (CodeElement testMemberCode in testClass.Members)
        {
          // The check is a prefix check and case-sensitive. It gathers every name that
          // FindUnusedName might produce.
          if (testMemberCode.Name.StartsWith(startWithName))
            names.Add(testMemberCode.Name);
        }
      }
      return names;
    }

    private static string ParseFunctionHeader(CodeFunction func)
    {
      try
      {
        EditPoint ep = func.GetEndPoint(vsCMPart.vsCMPartName).CreateEditPoint();
        TextPoint byPoint = func.GetEndPoint(vsCMPart.vsCMPartHeader);
        string result = string.Empty;
        // Walks the text from the end of the function name to the end of its header one line at a
        // time. Each piece is clipped at the header end, so text past the header is never read.
        while (ep.LessThan(byPoint))
        {
          EditPoint ep1 = ep.CreateEditPoint();
          ep.EndOfLine();
          if (ep.GreaterThan(byPoint))
          {
            ep.MoveToPoint(byPoint);
          }
          string line = ep1.GetText(ep).Trim();
          // A VB line continuation " _" is dropped so that a header spread over several lines
          // joins into one string.
          if (line.EndsWith(" _"))
            line = line.Substring(0, line.Length - 2);
          result = result + line.Trim();
          ep.LineDown();
          ep.StartOfLine();
        }

        // A result ending in ")" has nothing after its parameter list, so there is no Handles
        // clause and an empty string is returned. Otherwise the text after the last ")" is kept
        // and runs of spaces are collapsed. For example, "(ByVal s As Object)  Handles  Me.Load"
        // gives "Handles Me.Load".
        if (!result.EndsWith(")"))
        {
          int i = result.LastIndexOf(')');
          if (i > -1 && i < result.Length)
            result = result.Substring(i + 1);
          while (result.Contains("  "))
            result = result.Replace("  ", " ");
          return result.Trim();
        }
      }
      catch { }
      return string.Empty;
    }

    private static string ParseVBEventHandles(CodeFunction func)
    {
      string result = string.Empty;

      string header = ParseFunctionHeader(func);
      if (!string.IsNullOrEmpty(header)
        && header.StartsWith("Handles "))
      {
        string handlestring = header.Substring("Handles ".Length).Trim();

        // Splitting on "." and rejoining the trimmed, non-empty pieces removes spaces around the
        // dot. For example, "Me . Startup" becomes "Me.Startup".
        string[] handleEvents = handlestring.Split('.');
        foreach (string s in handleEvents)
        {
          if (!string.IsNullOrEmpty(s.Trim()))
          {
            if (result != string.Empty)
              result += ".";
            result += s.Trim();
          }
        }
      }

      return result;
    }
  }
}
