/*
 * Finds the license start-up and shut-down code that an add-in style generator inserts into a
 * user's C# or VB project, using the Visual Studio code model and editor find. ParseRequestCodes
 * looks through entry-point functions for the call that creates the LicenseInitializer and tests
 * InitializeApplication, then widens the match to cover the whole failure branch. It then hands
 * off to ParseProductExtension, which opens the initializer's own class and reads the product and
 * extension enum values from it. ShutdownCodeBracket separately finds the ShutdownApplication call
 * in Main or in shutdown/Dispose functions. Each search returns text points that mark the code
 * found.
 */
namespace ESRI.ArcGIS.Integration.VS2005
{
  using System;
  using System.Collections.Generic;
  using EnvDTE;

  class AddinSymbols : LicenseSymbolLookup
  {
    #region constants
    /// <summary>
    /// These patterns use Visual Studio find syntax rather than .NET Regex: :Zs* and :Zs+ match
    /// runs of space characters, :Wh+ matches whitespace that can cross the line break between the
    /// two comment lines, and {0} is filled with the variable name by string.Format.
    /// </summary>
    const string RexStartupCommentCS = @"//:Zs*Initialize:Zs+the:Zs+application:Zs+with:Zs+a:Zs+license:Wh+" +
                              @"//:Zs*and:Zs+exit:Zs+if:Zs+the:Zs+initialization:Zs+failed:Wh+";
    const string RexStartupCommentVB = @"':Zs*Initialize:Zs+the:Zs+application:Zs+with:Zs+a:Zs+license:Wh+" +
                              @"':Zs*and:Zs+exit:Zs+if:Zs+the:Zs+initialization:Zs+failed:Wh+";
    /// <summary>
    /// The C# form needs both the assignment of a new LicenseInitializer to the variable and the
    /// following if test against false. The VB form matches only the If ... = False Then line.
    /// </summary>
    const string RexParseCallingCS = @"{0}:Zs*=:Zs*new:Zs+LicenseInitializer:Zs*\." +
                              @":Zs*LicenseInitializer:Zs*\(:Zs*\):Zs*;:Wh+" +
                              @"if:Zs*\(:Zs*{0}:Zs*\.:Zs*InitializeApplication:Zs*\(:Zs*\):Zs*" +
                              @"==:Zs*false:Zs*\)";
    const string RexParseCallingVB = @"If:Zs+{0}:Zs*\.:Zs*InitializeApplication:Zs*=:Zs*False" +
                              @":Zs+Then";
    /// <summary>
    /// These variants put the two generated comment lines in front of the call. They are tried
    /// first so that a bracket found with them starts at the comment instead of at the code.
    /// </summary>
    const string RexParseCallingWithCommentsCS = @"//:Zs*Initialize:Zs+the:Zs+application:Zs+with:Zs+a:Zs+license:Wh+" +
                              @"//:Zs*and:Zs+exit:Zs+if:Zs+the:Zs+initialization:Zs+failed:Wh+" +
                              @"{0}:Zs*=:Zs*new:Zs+LicenseInitializer:Zs*\." +
                              @":Zs*LicenseInitializer:Zs*\(:Zs*\):Zs*;:Wh+if:Zs*\(:Zs*{0}:Zs*\.:Zs*InitializeApplication:Zs*\(:Zs*\):Zs*" +
                              @"==:Zs*false:Zs*\)";
    const string RexParseCallingWithCommentsVB = @"':Zs*Initialize:Zs+the:Zs+application:Zs+with:Zs+a:Zs+license:Wh+" +
                              @"':Zs*and:Zs+exit:Zs+if:Zs+the:Zs+initialization:Zs+failed:Wh+" +
                              @"If:Zs+{0}:Zs*\.:Zs*InitializeApplication:Zs*=:Zs*False:Zs+Then";
    const string RexShutdownCommentCS = @"//:Zs*Shut:Zs+down:Zs+the:Zs+AoInitialize:Zs+object:Wh+";
    const string RexShutdownCommentVB = @"':Zs*Shut:Zs+down:Zs+the:Zs+AoInitialize:Zs+object:Wh+";
    const string RexParseShutdownCS = @"{0}\.ShutdownApplication:Zs*\(:Zs*\):Zs*;";
    const string RexParseShutdownVB = @"{0}\.ShutdownApplication:Zs*\(:Zs*\)";
    const string RexParseShutdownWithCommentsCS = @"//:Zs*Shut:Zs+down:Zs+the:Zs+AoInitialize:Zs+object:Wh+{0}\.ShutdownApplication:Zs*\(:Zs*\):Zs*;";
    const string RexParseShutdownWithCommentsVB = @"':Zs*Shut:Zs+down:Zs+the:Zs+AoInitialize:Zs+object:Wh+{0}\.ShutdownApplication:Zs*\(:Zs*\)";
    /// <summary>
    /// These two are not passed through string.Format. Their braces tag the enum text so it can be
    /// read back as the second tagged range after FindPattern; the whole match comes first.
    /// </summary>
    const string RexProductLookup = @"licenseStatus:Zs*=:Zs*CheckOutLicenses:Zs*" +
                                        @"\(:Zs*{esriLicenseProductCode\..*}:Zs*\)";
    const string RexExtensionLookup = @"licenseStatus:Zs*=:Zs*m_AoInitialize\.IsExtensionCodeAvailable:Zs*\(" +
                                        @":Zs*productCode:Zs*,:Zs*{esriLicenseExtensionCode\..*}:Zs*\)";
    #endregion

    /// <summary>
    /// Returns a bracket from the start to the end of the first ShutdownApplication call on the
    /// variable, or null if none is found. If the start-up function is a Main, only Main is
    /// searched. Otherwise the search covers the functions of its parent element that are a VB
    /// application shutdown handler or a form Dispose.
    /// </summary>
    public override CodeBracket ShutdownCodeBracket(CodeFunction startupFunction, CodeVariable variable)
    {
      List<CodeFunction> funcList = new List<CodeFunction>();

      if (EntryExitCodePointHelper.MatchMainSignature(startupFunction))
      {
        funcList.Add(startupFunction);
      }
      else
      {
        CodeElement parent = (CodeElement)startupFunction.Parent;
        List<CodeElement> members = EntryExitCodePointHelper.ElementsOfType(parent, vsCMElement.vsCMElementFunction);

        foreach (CodeElement member in members)
        {
          CodeFunction func = (CodeFunction)member;

          if (EntryExitCodePointHelper.IsVBAppOnShutdown(func) ||
            EntryExitCodePointHelper.IsFormDispose(func))
            funcList.Add(func);
        }
      }

      // Both patterns are built before the loop: one includes the generated comment and one
      // matches the bare call. For a variable named lic, the C# bare pattern matches text such as
      // lic.ShutdownApplication();
      string parseShutdown = (startupFunction.Language == VBLanguage) ?
                RexParseShutdownWithCommentsVB : RexParseShutdownWithCommentsCS;
      parseShutdown = string.Format(parseShutdown, variable.Name);

      string parseShutdownOnly = (startupFunction.Language == VBLanguage) ?
        RexParseShutdownVB : RexParseShutdownCS;
      parseShutdownOnly = string.Format(parseShutdownOnly, variable.Name);

      //look for shutdown code
      foreach (CodeFunction func in funcList)
      {
        EditPoint point = func.GetStartPoint(vsCMPart.vsCMPartBody).CreateEditPoint();

        //Find a specific comments plus shutdown code, then find a shutdown code only
        EditPoint foundPoint = null;
        TextRanges tags = null;
        // FindPattern searches past the function body, so a match is accepted only if it ends
        // before the body's end. On success, point is left at the start of the match and
        // foundPoint at its end.
        bool foundCode = (point.FindPattern(parseShutdown, (int)vsFindOptions.vsFindOptionsRegularExpression, ref foundPoint, ref tags)
          && foundPoint.LessThan(func.GetEndPoint(vsCMPart.vsCMPartBody)));

        if (!foundCode)
        {
          // A fresh point is taken so the second search starts again at the body start, whatever
          // the failed first search did to point.
          point = func.GetStartPoint(vsCMPart.vsCMPartBody).CreateEditPoint(); //reset point
          foundCode = (point.FindPattern(parseShutdownOnly, (int)vsFindOptions.vsFindOptionsRegularExpression, ref foundPoint, ref tags)
          && foundPoint.LessThan(func.GetEndPoint(vsCMPart.vsCMPartBody)));
        }

        if (foundCode)
        {
          // The first function in funcList whose body holds a match decides the result. Later
          // functions are not searched.
          return new CodeBracket()
          {
            StartPoint = point.CreateEditPoint(),
            EndPoint = foundPoint
          };
        }
      }
      return null;
    }

    /// <summary>
    /// Finds the first entry-point function of parseElement that contains the license-initializing
    /// call on the variable. It returns a StartupCodePart whose bracket covers that call and its
    /// failure branch, and whose product and extension codes are filled by ParseProductExtension.
    /// Returns null if no entry point holds the call.
    /// </summary>
    public override StartupCodePart ParseRequestCodes(CodeElement parseElement, CodeVariable variable)
    {
      StartupCodePart codePart = null;

      //for get the host proj incase the variable is a member variable access the type variable from the container class
      if (null == parseElement)
        parseElement = variable.Parent as CodeElement;

      string parseCallingComm = (parseElement.Language == VBLanguage) ?
        RexParseCallingWithCommentsVB : RexParseCallingWithCommentsCS;
      string parseCallingNoComm = (parseElement.Language == VBLanguage) ?
        RexParseCallingVB : RexParseCallingCS;
      parseCallingComm = string.Format(parseCallingComm, variable.Name);
      parseCallingNoComm = string.Format(parseCallingNoComm, variable.Name);

      // Only functions that MatchEntryPoint accepts are searched. The break after a successful
      // parse means that at most one part is produced.
      List<CodeElement> funcList = EntryExitCodePointHelper.ElementsOfType(parseElement, vsCMElement.vsCMElementFunction);

      foreach (CodeElement cElement in funcList)
      {
        CodeFunction func = (CodeFunction)cElement;

        if (EntryExitCodePointHelper.MatchEntryPoint(func))
        {
          EditPoint point = func.GetStartPoint(vsCMPart.vsCMPartBody).CreateEditPoint();
          TextPoint ptFuncEnd = func.GetEndPoint(vsCMPart.vsCMPartBody);

          //Find a specific comments plus calling code, then find a calling code only
          EditPoint foundPoint = null;
          TextRanges tags = null;
          // As in ShutdownCodeBracket, the pattern with the comment comes first, and the bare call
          // is tried only if it is missing.
          bool foundCode = (point.FindPattern(parseCallingComm, (int)vsFindOptions.vsFindOptionsRegularExpression, ref foundPoint, ref tags)
                          && foundPoint.LessThan(ptFuncEnd));
          if (!foundCode)
          {
            point.MoveToPoint(func.GetStartPoint(vsCMPart.vsCMPartBody)); //reset point
            foundCode = (point.FindPattern(parseCallingNoComm, (int)vsFindOptions.vsFindOptionsRegularExpression, ref foundPoint, ref tags)
                      && foundPoint.LessThan(ptFuncEnd));
          }

          if (foundCode)
          {
            codePart = new StartupCodePart();
            // The bracket first ends at the closing parenthesis of the if condition. The word walk
            // below moves EndPoint to the end of the branch that runs on failure.
            CodeBracket bracket = new CodeBracket()
            {
              StartPoint = point.CreateEditPoint(),
              EndPoint = foundPoint.CreateEditPoint()
            };

            // Each step moves pt one word right. Because foundPoint is moved up to pt at the end
            // of every pass, wordStr holds only the newest word.
            EditPoint pt = foundPoint.CreateEditPoint();
            int bracketCount = 0;
            bool isVB = func.Language == VBLanguage;
            while (pt.LessThan(ptFuncEnd))
            {
              pt.WordRight();
              string wordStr = foundPoint.GetText(pt).Trim();
              if (isVB)
              {
                // In VB, an End is joined with the next word. If the pair reads End If, the
                // bracket ends there. Otherwise pt steps back so the word after End is read again
                // on the next pass.
                if (wordStr == "End")
                {
                  pt.WordRight();
                  if (foundPoint.GetText(pt).Trim() == "End If")
                  {
                    foundPoint.MoveToPoint(pt);
                    bracket.EndPoint = foundPoint.CreateEditPoint();
                    break;
                  }
                  else
                  {
                    pt.WordLeft(); //restore
                  }
                }
              }
              else
              {
                // For C#, braces are counted. For example, after if (...) { Show(...); return; },
                // the { makes the count 1, the semicolons inside are skipped because the count is
                // not 0, and the } brings it to 0 and ends the bracket.
                if (wordStr.EndsWith("{"))
                {
                  ++bracketCount;
                }
                else if (wordStr.EndsWith("}"))
                {
                  --bracketCount;
                  if (bracketCount <= 0)
                  {
                    foundPoint.MoveToPoint(pt);
                    bracket.EndPoint = foundPoint.CreateEditPoint();
                    break;
                  }
                }
                // With no braces, as in if (...) return;, the first semicolon at depth 0 ends the
                // bracket.
                if (wordStr.EndsWith(";") && bracketCount == 0)
                {
                  foundPoint.MoveToPoint(pt);
                  bracket.EndPoint = foundPoint.CreateEditPoint();
                  break;
                }
              }
              foundPoint.MoveToPoint(pt);
            }

            codePart.Bracket = bracket;

            // The codes come from the initializer class, not from the calling code, so the part is
            // filled in after its bracket is set.
            ParseProductExtension(variable, codePart);
            break;
          }
        }
      }

      return codePart;
    }

    #region protected
    /// <summary>
    /// Reads the license codes from the class that is the variable's type. It needs both a member
    /// named FuncCheckout and one named FuncInitApp. If either is missing, codePart is left without
    /// codes and ShutdownWhenFail is not changed.
    /// </summary>
    private void ParseProductExtension(CodeVariable variable, StartupCodePart codePart)
    {
      //Extract the possible product enums and extension enums
      ProjectItem prjItem = variable.Type.CodeType.ProjectItem;
      CodeClass classLicenser = (CodeClass)prjItem.FileCodeModel.CodeElementFromPoint(variable.Type.CodeType.StartPoint,
        vsCMElement.vsCMElementClass);

      CodeFunction funcInit = null, funcCheckout = null;
      // The loop stops as soon as both functions have been seen, whatever their order in the
      // class.
      foreach (CodeElement classMember in classLicenser.Members)
      {
        if (classMember.Kind == vsCMElement.vsCMElementFunction)
        {
          if (classMember.Name == FuncCheckout)
          {
            funcCheckout = (CodeFunction)classMember;
            if (funcInit == null)
              continue;
            else
              break;
          }
          else if (classMember.Name == FuncInitApp)
          {
            funcInit = (CodeFunction)classMember;
            if (funcCheckout != null)
              break;
          }
        }
      }

      if (funcInit != null && funcCheckout != null)
      {
        List<string> prodCodeList = new List<string>();
        List<string> extCodeList = new List<string>();
        //Just in case if there are multiple products/extensions - remote or not - we have to go through.
        const int searchOption = (int)vsFindOptions.vsFindOptionsRegularExpression | (int)vsFindOptions.vsFindOptionsMatchInHiddenText;
        // The search starts at the function's full start point, not at its body. It stops at the
        // first match that ends past the function's end point.
        EditPoint idx = funcInit.StartPoint.CreateEditPoint();
        EditPoint foundPoint = null;
        TextRanges tags = null;
        while (idx.FindPattern(RexProductLookup, searchOption, ref foundPoint, ref tags))
        {
          if (!foundPoint.LessThan(funcInit.EndPoint))
            break;
          // The second tagged range is the esriLicenseProductCode value inside the braces of
          // RexProductLookup, trimmed of spaces.
          prodCodeList.Add(tags.Item(2).StartPoint.GetText(tags.Item(2).EndPoint).Trim());
          // The search point moves to the end of the current match, so each CheckOutLicenses call
          // is collected once.
          idx.MoveToPoint(foundPoint);
        }

        // Extension codes are searched only when at least one product code was found. Otherwise
        // ExtensionCodes ends up as an empty array.
        if (prodCodeList.Count > 0)
        {
          foundPoint = null;
          tags = null;
          idx = funcCheckout.StartPoint.CreateEditPoint();
          while (idx.FindPattern(RexExtensionLookup, searchOption, ref foundPoint, ref tags))
          {
            if (!foundPoint.LessThan(funcCheckout.EndPoint))
              break;
            extCodeList.Add(tags.Item(2).StartPoint.GetText(tags.Item(2).EndPoint).Trim());
            idx.MoveToPoint(foundPoint);
          }
        }

        codePart.ProductCodes = prodCodeList.ToArray();
        codePart.ExtensionCodes = extCodeList.ToArray();
        // This is set to true whenever both functions exist, even if both code lists are empty.
        codePart.ShutdownWhenFail = true;
      }
    }
    #endregion
  }
}
