using System.Runtime.InteropServices;
using EnvDTE;
using EnvDTE80;
using System;

namespace ESRI.ArcGIS.Integration.VS2005
{
    [ComVisible(false)]
    public class CodeInsertionPoint
    {
        /// <summary>
        /// Returns the end of the class header, pushed past any Inherits or Implements lines when
        /// bbase is set, so text added here lands after those statements.
        /// </summary>
        internal static EditPoint EndOfClassDeclarationVB(CodeClass vbClass, bool bbase)
        {
            // The header end with attributes is the fallback when the class has no Inherits or
            // Implements children.
            TextPoint code_end = vbClass.GetEndPoint(vsCMPart.vsCMPartHeaderWithAttributes);

            if (bbase)
            {
                // Assumes the VB code model yields a CodeClass2; any other object makes class2
                // null and the loop throws.
                CodeClass2 class2 = vbClass as CodeClass2;
                //use the Inherits/Implements children to work out the end of the declaration
                foreach (CodeElement ele in class2.Children)
                {
                    if (ele.Kind == vsCMElement.vsCMElementImplementsStmt || ele.Kind == vsCMElement.vsCMElementInheritsStmt)
                    {
                        // A child whose EndPoint cannot be read is skipped, leaving code_end at
                        // the last good position.
                        try
                        {
                            if (ele.EndPoint.GreaterThan(code_end))
                                code_end = ele.EndPoint;
                        }
                        catch { }
                    }
                }
            }
    
            // The document is activated before the edit point is made, so callers can edit an open
            // buffer.
            IDEWorker.ActivateCodeDocument(vbClass.ProjectItem, false);
            return code_end.CreateEditPoint();
        }


        ///<summary>Gets the valid code insertion point for an ADDIN. Optionally returns if the code point is at the start or end of the class declaration For VB files it will always return one (start) or (End) minus one (end) </summary>
        public static EditPoint ValidCodeInsertion2(CodeClass cclass, bool last)
        {
            // The document's selection is used for the pattern searches below, which moves the
            // caret in the editor.
            TextDocument txtDoc = IDEWorker.ActivateCodeDocument(cclass.ProjectItem, false);
            TextSelection objTxtSel = txtDoc.Selection;
            TextRanges tr = null;
            //ok now to get the language
            EditPoint ep = cclass.StartPoint.CreateEditPoint();
            EditPoint ep2 = cclass.EndPoint.CreateEditPoint();

            // Formatting the whole class first puts braces and End lines on their own lines, as
            // the line-anchored patterns below expect.
            ep.SmartFormat(ep2);

            switch (cclass.Language)
            {
                case CodeModelLanguageConstants.vsCMLanguageCSharp: //cs
                    if (last == false)
                    {
                        // Searching forward from the class start finds the first line that begins
                        // with optional whitespace and an opening brace; the point after that
                        // brace is inside the class body.
                        objTxtSel.MoveToPoint(cclass.StartPoint, false);
                        if (objTxtSel.FindPattern(@"^:Wh*\{", (int)vsFindOptions.vsFindOptionsRegularExpression | (int)vsFindOptions.vsFindOptionsMatchInHiddenText, ref tr))
                            return tr.Item(1).EndPoint.CreateEditPoint();
                        break;
                    }
                    // Searching backwards from the class end finds the closing brace line; its
                    // start is the last point still inside the body.
                    objTxtSel.MoveToPoint(cclass.EndPoint, false);
                    if (objTxtSel.FindPattern(@"^:Wh*\}", (int)vsFindOptions.vsFindOptionsRegularExpression | (int)vsFindOptions.vsFindOptionsMatchInHiddenText | (int)vsFindOptions.vsFindOptionsBackwards, ref tr))
                        return tr.Item(1).StartPoint.CreateEditPoint();
                    break;
                case CodeModelLanguageConstants.vsCMLanguageVB: //vb
                    if (last == false)
                        return CodeInsertionPoint.EndOfClassDeclarationVB(cclass, true);

                    //return the end point for any valid codedom element in the class
                    objTxtSel.MoveToPoint(cclass.EndPoint, false);
                    // The backward search for a line starting with End finds the class's own End
                    // line, so insertion goes just before it.
                    if (objTxtSel.FindPattern(@"^:Wh*End:Wh", (int)vsFindOptions.vsFindOptionsRegularExpression | (int)vsFindOptions.vsFindOptionsBackwards, ref tr))
                        return tr.Item(1).StartPoint.CreateEditPoint();
                    break;
                default:
                    // Languages other than C# and VB are not handled and give null.
                    return null;
            }

            // return the first or last position within the class
            return ValidCodeInsertion(cclass, last);
        }

        ///<summary>Given a startpoint EditPoint for a code element, return the end line of the method.</summary>
        public static EditPoint EndCodeLineMethod(CodeElement ce)
        {
            // Formatting first makes the closing brace or End statement sit at the start of the
            // member's last line.
            ce.StartPoint.CreateEditPoint().SmartFormat(ce.EndPoint);//so we can find the right end straucture for this member
            EditPoint endpt = ce.EndPoint.CreateEditPoint();
            endpt.StartOfLine();
            // Text from the start of the last line to the element's end, trimmed, e.g. "}" or "End
            // Sub".
            string strgEnd = endpt.GetText(ce.EndPoint).Trim();
            switch (ce.Language)
            {
                case CodeModelLanguageConstants.vsCMLanguageCSharp://cs
                    if (strgEnd.StartsWith("}"))
                    {
                        return endpt;
                    }
                    break;
                case CodeModelLanguageConstants.vsCMLanguageVB:
                    if (strgEnd.StartsWith("End "))
                    {
                        return endpt;
                    }
                    break;
            }

            // Null when the last line does not start with the expected closing token, or the
            // language is neither C# nor VB.
            return null;
        }

        ///<summary>Gets the valid code insertion point for an ADDIN. Optionally returns the last or first line in a class; If it is an empty class - it will add the empty line.</summary>
        public static EditPoint ValidCodeInsertion(CodeClass cclass, bool lastline)
        {
            //an empty class - let us just insert - there has to be a space for the class
            // we will add an empty line if we are in an empty class - less clutter
            EditPoint insertionPoint = null;
            // With no members there is no member edge to use, so the class end is used and a blank
            // line is opened for the new code.
            if (cclass.Members.Count == 0)
            {
                insertionPoint = cclass.EndPoint.CreateEditPoint();
                switch (cclass.Language)
                {
                    case CodeModelLanguageConstants.vsCMLanguageVB:
                        // In VB the class end is after End Class; the newline goes at the start of
                        // that line, above it.
                        insertionPoint.StartOfLine();
                        insertionPoint.Insert(Environment.NewLine);
                        break;
                    case CodeModelLanguageConstants.vsCMLanguageCSharp: //cs
                        // In C# the class end point is just past the closing brace; stepping back
                        // one character puts the newline before it.
                        insertionPoint.CharLeft(1);//the end brace '}'
                        insertionPoint.Insert(Environment.NewLine);
                        break;
                    default:
                        return null;
                }

                return insertionPoint;
            }

            if (lastline == true)
            {
                // Members.Item is 1-based, so Count is the last member and 1 is the first.
                insertionPoint = cclass.Members.Item(cclass.Members.Count).EndPoint.CreateEditPoint();
                // The newline is inserted at the point itself, so the returned point is where new
                // code starts relative to that member.
                insertionPoint.Insert(Environment.NewLine);
            }
            else
            {
                insertionPoint = cclass.Members.Item(1).StartPoint.CreateEditPoint();
                insertionPoint.Insert(Environment.NewLine);
            }

            return insertionPoint;
        }

        ///<summary>Given a startpoint EditPoint for a code element, return the start line of the method.</summary>
        public static EditPoint StartCodeLineMethod(CodeElement ce)
        {
            ce.StartPoint.CreateEditPoint().SmartFormat(ce.EndPoint);//so we can find the right end straucture for this member
            EditPoint strtpt = ce.StartPoint.CreateEditPoint();

            switch (ce.Language)
            {
                case CodeModelLanguageConstants.vsCMLanguageVB://vb
                    //just use the start
                    while (strtpt.LessThan(ce.EndPoint))
                    {
                        strtpt.StartOfLine();
                        string strgStart = strtpt.GetText(strtpt.LineLength).Trim();
                        if (strgStart.Equals(string.Empty)
                            || strgStart.StartsWith("'") || strgStart.EndsWith(" _"))
                        { strtpt.LineDown(1); }
                        else { strtpt.EndOfLine(); break; }
                    }
                    break;

                case CodeModelLanguageConstants.vsCMLanguageCSharp:

                    TextDocument txtDoc = IDEWorker.ActivateCodeDocument(ce.ProjectItem, false);
                    TextSelection objTxtSel = txtDoc.Selection;
                    TextRanges tr = null;
                    {
                        objTxtSel.MoveToPoint(ce.StartPoint, false);
                        // Lands just after the member's opening brace; if none is found the
                        // element start point is kept.
                        if (objTxtSel.FindPattern(@"^:Wh*\{", (int)vsFindOptions.vsFindOptionsRegularExpression | (int)vsFindOptions.vsFindOptionsMatchInHiddenText, ref tr))
                            strtpt = tr.Item(1).EndPoint.CreateEditPoint();
                        // Cancel drops the search selection so it does not stay highlighted in the
                        // editor.
                        objTxtSel.Cancel();
                    }
                    break;
                default:
                    return null;
            }

            return strtpt;
        }
    }
}
