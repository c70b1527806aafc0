/*
 * Finds the license start-up and shut-down code in a user's C# or VB project. Here the start-up
 * code passes the product and extension codes straight to InitializeApplication as array literals.
 * ParseRequestCodes locates that call in an entry-point function, and ParseCallingCode pulls the
 * enum values out of the matched text with .NET Regex. ParseCallingCode also decides whether the
 * call is the condition of an if block whose body handles failure, and moves the bracket ends to
 * match. ShutdownCodeBracket searches Main or shutdown/Dispose functions for the
 * ShutdownApplication call, with or without its generated comment.
 */
namespace ESRI.ArcGIS.Integration.VS2005
{
  using System;
  using System.Collections.Generic;
  using System.Text.RegularExpressions;

  using EnvDTE;

  class PackageSymbols : LicenseSymbolLookup
  {
    #region constants
    /// <summary>
    /// This is Visual Studio find syntax. \{ and \} are literal braces around each array
    /// initializer, and (.*) groups their contents. ParseRequestCodes puts :Zs* and the variable
    /// name in front before the search.
    /// </summary>
    const string RexParseCallingCS = @":Zs*\.:Zs*InitializeApplication:Zs*\(:Zs*" +
      @"new:Zs+esriLicenseProductCode:Zs*\[:Zs*\]:Zs*\{(.*)\}:Zs*,:Wh*" +
      @"new:Zs+esriLicenseExtensionCode:Zs*\[:Zs*\]:Zs*\{(.*)\}:Zs*\)";
    const string RexParseCallingVB = @":Zs*\.:Zs*InitializeApplication:Zs*\(:Zs*" +
      @"New:Zs+esriLicenseProductCode:Zs*\(:Zs*\):Zs*\{(.*)\}:Zs*,:Zs+_:Wh*" +
      @"New:Zs+esriLicenseExtensionCode:Zs*\(:Zs*\):Zs*\{(.*)\}:Zs*\)";
    /// <summary>
    /// The bare call must be preceded by at least one whitespace character, so the match starts on
    /// that whitespace.
    /// </summary>
    const string RexShutdownCodeOnlyCS = @":Wh+{0}:Zs*\.:Zs*ShutdownApplication:Zs*\(:Zs*\):Zs*;";
    const string RexShutdownCodeOnlyVB = @":Wh+{0}:Zs*\.:Zs*ShutdownApplication:Zs*\(:Zs*\)";
    const string RexParseShutdownCS = @"//:Zs*ESRI:Zs+License:Zs+Initializer:Zs+generated:Zs+code\.:Wh+" +
      @"//:Zs*Do:Zs+not:Zs+make:Zs+any:Zs+call:Zs+to:Zs+ArcObjects:Zs+after:Zs+ShutDownApplication\(\):Wh+" +
      @"{0}:Zs*\.:Zs*ShutdownApplication:Zs*\(:Zs*\):Zs*;";
    const string RexParseShutdownVB = @"':Zs*ESRI:Zs+License:Zs+Initializer:Zs+generated:Zs+code\.:Wh+" +
      @"':Zs*Do:Zs+not:Zs+make:Zs+any:Zs+call:Zs+to:Zs+ArcObjects:Zs+after:Zs+ShutDownApplication\(\):Wh+" +
      @"{0}:Zs*\.:Zs*ShutdownApplication:Zs*\(:Zs*\)";
    /// <summary>
    /// These are .NET Regex patterns. They are run by Regex.Matches on the text already found, not
    /// by the editor's find.
    /// </summary>
    const string RexParseProductEnum = @"esriLicenseProductCode\.\w+";
    const string RexParseExtensionEnum = @"esriLicenseExtensionCode\.\w+";
    #endregion

    /// <summary>
    /// This works in the same way as the add-in version. Only the shutdown patterns differ: here
    /// the comment form expects the two generated comment lines, and the bare form needs leading
    /// whitespace.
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

      string parseShutdown = (startupFunction.Language == VBLanguage) ?
        RexParseShutdownVB : RexParseShutdownCS;
      parseShutdown = string.Format(parseShutdown, variable.Name);

      string parseShutdownOnly = (startupFunction.Language == VBLanguage) ?
        RexShutdownCodeOnlyVB : RexShutdownCodeOnlyCS;
      parseShutdownOnly = string.Format(parseShutdownOnly, variable.Name);

      //look for shutdown code
      foreach (CodeFunction func in funcList)
      {
        EditPoint point = func.GetStartPoint(vsCMPart.vsCMPartBody).CreateEditPoint();

        //Find a specific comments plus shutdown code, then find a shutdown code only
        EditPoint foundPoint = null;
        TextRanges tags = null;
        bool foundCode = (point.FindPattern(parseShutdown, (int)vsFindOptions.vsFindOptionsRegularExpression, ref foundPoint, ref tags)
          && foundPoint.LessThan(func.GetEndPoint(vsCMPart.vsCMPartBody)));

        if (!foundCode)
        {
          point = func.GetStartPoint(vsCMPart.vsCMPartBody).CreateEditPoint(); //reset point
          foundCode = (point.FindPattern(parseShutdownOnly, (int)vsFindOptions.vsFindOptionsRegularExpression, ref foundPoint, ref tags)
          && foundPoint.LessThan(func.GetEndPoint(vsCMPart.vsCMPartBody)));
        }

        if (foundCode)
        {
          return new CodeBracket()
          {
            StartPoint = point.CreateEditPoint(),
            EndPoint = foundPoint
          };
        }
      }
      return null;
    }

    public override StartupCodePart ParseRequestCodes(CodeElement parseElement, CodeVariable variable)
    {
      StartupCodePart codePart = null;

      //for get the host proj incase the variable is a member variable access the type variable from the container class
      if (null == parseElement)
        parseElement = variable.Parent as CodeElement;

      string parseCalling = (parseElement.Language == VBLanguage) ?
        RexParseCallingVB : RexParseCallingCS;

      // The name is joined on directly instead of through string.Format. This keeps the pattern's
      // literal braces from being read as format items.
      parseCalling = ":Zs*" + variable.Name + parseCalling;

      List<CodeElement> funcList = EntryExitCodePointHelper.ElementsOfType(parseElement, vsCMElement.vsCMElementFunction);

      foreach (CodeElement cElement in funcList)
      {
        CodeFunction func = (CodeFunction)cElement;

        if (EntryExitCodePointHelper.MatchEntryPoint(func))
        {
          EditPoint point = func.GetStartPoint(vsCMPart.vsCMPartBody).CreateEditPoint();
          TextPoint ptFuncEnd = func.GetEndPoint(vsCMPart.vsCMPartBody);

          //Find a calling code
          EditPoint foundPoint = null;
          TextRanges tags = null;
          // Only one pattern is tried, and the match must end inside the function body.
          bool foundCode = (point.FindPattern(parseCalling, (int)vsFindOptions.vsFindOptionsRegularExpression, ref foundPoint, ref tags)
                          && foundPoint.LessThan(ptFuncEnd));
          if (foundCode)
          {
            string[] prodCodes, extCodes;
            bool shutdown;

            // ParseCallingCode may move point back to the start of an enclosing if line and push
            // foundPoint out to the end of that block. The bracket below is built from those moved
            // points.
            ParseCallingCode(func, ref point, ref foundPoint, out prodCodes, out extCodes, out shutdown);

            // A match that holds no esriLicenseProductCode value is skipped, and the search goes
            // on with the next entry-point function.
            if (prodCodes.Length > 0)
            {
              codePart = new StartupCodePart();
              codePart.ProductCodes = prodCodes;
              codePart.ExtensionCodes = extCodes;
              codePart.ShutdownWhenFail = shutdown;
              codePart.Bracket = new CodeBracket()
              {
                StartPoint = point.CreateEditPoint(),
                EndPoint = foundPoint.CreateEditPoint()
              };
              break;
            }
          }
        }
      }
      return codePart;
    }

    #region protected
    /// <summary>
    /// Fills prodCodes and extCodes with every enum reference found between startPt and endPoint,
    /// such as esriLicenseProductCode.Name, in text order. Both points are moved in place so the
    /// caller's bracket covers the whole start-up construct.
    /// </summary>
    private void ParseCallingCode(CodeFunction parseFunc, ref EditPoint startPt, ref EditPoint endPoint,
      out string[] prodCodes, out string[] extCodes, out bool shutdown)
    {
      //extract the product codes
      string foundCodes = startPt.GetText(endPoint);
      List<string> codeStrings = new List<string>();
      MatchCollection matches = Regex.Matches(foundCodes, RexParseProductEnum);
      if (matches.Count > 0)
      {
        foreach (Match match in matches)
          codeStrings.Add(match.Value);
      }
      prodCodes = codeStrings.ToArray();
      codeStrings.Clear();

      //extract the extension codes
      matches = Regex.Matches(foundCodes, RexParseExtensionEnum);
      if (matches.Count > 0)
      {
        foreach (Match match in matches)
          codeStrings.Add(match.Value);
      }
      extCodes = codeStrings.ToArray();
      shutdown = false;

      #region see if shutdown the app if no license
      EditPoint pt = startPt.CreateEditPoint();
      pt.StartOfLine();
      // The text from the start of the line up to the match is lowercased and stripped of spaces.
      // For example, if (! becomes if(! and If Not becomes ifnot, so only those three forms mark
      // the call as an if condition.
      string textLine = pt.GetText(startPt).Trim().ToLower().Replace(" ", "");

      if (textLine == "if(!" || textLine == "if(not" || textLine == "ifnot")
      {
        //the code in the if function shut the app down
        startPt.MoveToPoint(pt); //move start point to where if be found
        shutdown = true;

        //go to the end of If function
        EditPoint tmpPt = endPoint.CreateEditPoint();
        int bracketCount = 0;
        while (tmpPt.LessThan(parseFunc.EndPoint))
        {
          EditPoint wordPt = tmpPt.CreateEditPoint();
          wordPt.WordRight();
          string word = tmpPt.GetText(wordPt).Trim();

          if (parseFunc.Language == VBLanguage)
          {
            // A Then that is not last on its line belongs to a one-line If, so it opens no level.
            if (word == "Then" && wordPt.AtEndOfLine)
            {//then could appear int the same line with if, so there is no new bracket
              ++bracketCount;
            }
            else if (word == "End")
            {
              EditPoint nextWord = wordPt.CreateEditPoint();
              nextWord.WordRight();
              if (wordPt.GetText(nextWord).Trim() == "If")
              {
                --bracketCount;
                // wordPt is moved past If so the end point falls after End If, not between the two
                // words.
                wordPt.WordRight();
                if (bracketCount == 0)
                {
                  endPoint.MoveToPoint(wordPt); //file the code - move the end point to if block's end
                  break;
                }
              }
            }
          }
          else if (parseFunc.Language == CodeModelLanguageConstants.vsCMLanguageCSharp)
          {
            if (word == "{")
            {
              ++bracketCount;
            }
            else if (word == "}")
            {
              --bracketCount;
              if (bracketCount == 0)
              {
                endPoint.MoveToPoint(wordPt); //file the code - move the end point to if block's end
                break;
              }
            }
          }
          // The scan moves one word per pass. It stops at the block's end or at the function's end
          // point, whichever comes first.
          tmpPt.MoveToPoint(wordPt);
        }
      }
      else if (parseFunc.Language == CodeModelLanguageConstants.vsCMLanguageCSharp)//only find first statement end for C# code
      {
        EditPoint tmpPt = endPoint.CreateEditPoint();
        while (tmpPt.LessThan(parseFunc.GetEndPoint(vsCMPart.vsCMPartBody)))
        {
          tmpPt.WordRight();
          string wordStr = endPoint.GetText(tmpPt).Trim();
          if (wordStr.EndsWith(";"))
          {
            endPoint.MoveToPoint(tmpPt);
            break;
          }
        }
      }
      #endregion

      // This runs last, so it acts on the start point after any move to the if line. The caller
      // receives the point that is returned through the ref parameter.
      startPt = PushThroughComments(parseFunc, startPt, false); //push the start point through the possible comments
    }
    #endregion
  }
}
