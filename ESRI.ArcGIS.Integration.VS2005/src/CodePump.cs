using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using EnvDTE;

using VSLangProj;
using VSLangProj80;
using EnvDTE80;

namespace ESRI.ArcGIS.Integration.VS2005
{
    [ComVisible(false)]
    public class CodePump
    {
        /// <summary>
        /// Tagged group 1 is the condition and group 2 the braced body; TextRanges item 1 is the
        /// whole match, so they are read as items 2 and 3.
        /// </summary>
        private const string REGEXP_IF_BLOCK_CS = @"^:Wh*if:Wh*\({.*}\)(:Zs|:Wh)*\{:Zs*{(.|:Wh)#}\}";
        private const string REGEXP_IF_BLOCK_CS_SINGLE = @"^:Wh*if:Wh*\({.*}\):Wh*{[^\{](.#)};";
        private const string REGEXP_IF_BLOCK_CS_SINGLE_SIMPLE = @"^:Wh*if:Wh*\({.*}\):Zs*{[^\{](.#)};";
        private const string REGEXP_IF_BLOCK_VB = @"^:Wh*If:Zs+{.*}:Zs+Then\n{(.|:Wh)#}\n:Zs*End If";
        private const string REGEXP_IF_BLOCK_VB_SINGLE = @"^:Wh*If:Zs+{.*}:Zs+Then:Zs+{[^']+}";

        ///<summary>Add a no's of using (imports) statements - but check first for duplicate using/import, and if nos of namespaces is greater than 1 it takes in account that the start of the search
        ///should be after the last loaded namespace</summary>
        internal static void AddUsingStatements(string[] namespaces, ProjectItem prjItem, bool noDuplicates)
        {
            List<string> nmsToAdd = new List<string>();

            FileCodeModel2 fileCodeModel = null;
            // The code model route is used only when duplicates are to be checked and a
            // FileCodeModel2 exists; otherwise text insertion below is used.
            if (noDuplicates && null != prjItem.FileCodeModel
                &&  (prjItem.FileCodeModel is FileCodeModel2))
            {
                fileCodeModel = prjItem.FileCodeModel as FileCodeModel2;

                // Check what namespace is already added, do not need to redundantly add the same thing
                foreach (string nmspace in namespaces)
                {
                    try
                    {
                        // Item throws when no element has that name, so the catch falls through
                        // and the namespace is added.
                        CodeElement importElement = fileCodeModel.CodeElements.Item(nmspace);
                        if (null != importElement && importElement.Kind == vsCMElement.vsCMElementImportStmt)
                            continue;
                    }
                    catch { }

                    if (!nmsToAdd.Contains(nmspace))
                        nmsToAdd.Add(nmspace);
                }
            }
            else
            {
                foreach (string nmspace in namespaces) // clean up any duplicates in array
                {
                    if (!nmsToAdd.Contains(nmspace))
                        nmsToAdd.Add(nmspace);
                }
            }

            if (null != fileCodeModel)
            {
                // Batching groups the added imports into a single code model update.
                fileCodeModel.BeginBatch();
                foreach (string nmspace in nmsToAdd)
                    fileCodeModel.AddImport(nmspace, null, string.Empty);
                fileCodeModel.EndBatch();
            }
            else
            {
                TextDocument txtDoc = IDEWorker.ActivateCodeDocument(prjItem, false);

                // just use the normal route
                // A null limit makes the duplicate search run to the end of the file.
                AddUsingStatements(nmsToAdd.ToArray(), txtDoc, null, noDuplicates);
            }
        }

        internal static void AddUsingStatements(string[] namespaces, CodeClass cclass)
        {
            AddUsingStatements(namespaces, cclass.ProjectItem, true);
        }

        // if no limit pts we search to the end of the file - use this when we want using's added in a specific part of the file
        // Adds using/import statements to the <i>top</i> of a code file.
        // <param name="txtDoc">The textdocuemnt to add the statemtns to</param>
        // <param name="namespaces">The using namespaces to add</param>
        // <remarks>When checkBeforeAdd is set this method will not add a using statement that already exists in the code file</remarks>
        private static void AddUsingStatements(string[] namespaces, TextDocument doc, TextPoint limitPt, bool checkBeforeAdd)
        {
            string keyword = string.Empty;
            string end = string.Empty;
            string commentMarker = string.Empty;
            string keywordPattern = string.Empty;

            if (doc.Language.Equals("CSharp"))
            {
                keyword = "using";
                keywordPattern = "<using";
                end = ";";
                commentMarker = @"//";
            }
            else if (doc.Language.Equals("Basic"))
            {
                keyword = "Imports";
                keywordPattern = "<Imports";
                end = "";
                commentMarker = "'";
            }
            else
            {
                return;
            }

            TextSelection sel = doc.Selection;

            TextRanges tr_f = null;

            foreach (string nmspace in namespaces)
            {
                bool alreadyinlist = false;

                // ok now we have to find text that has this text
                // pick the comments up<-- cannot make a pattern for this - testing this is much quicker than using a regexp
                if (checkBeforeAdd == true)
                {
                    sel.StartOfDocument(false);
                    // The '<' anchors the keyword at a word start, e.g. "<using:Whsystem[:Zs]*;"
                    // for the namespace System.
                    string pat = keywordPattern + @":Wh" + nmspace + @"[:Zs]*" + end;
                    while (sel.FindPattern(pat, (int)vsFindOptions.vsFindOptionsRegularExpression, ref tr_f))
                    {
                        if (limitPt != null && sel.ActivePoint.GreaterThan(limitPt))
                            break;// done to examining rest of document - exit with alreadyinlist set to false

                        VirtualPoint keep = sel.BottomPoint;
                        // Extends the selection to the start of the match's line so the text
                        // before the match on that line can be checked for a comment marker.
                        sel.StartOfLine(vsStartOfLineOptions.vsStartOfLineOptionsFirstColumn, true);
                        // Any comment marker before the match means it is in a comment, so the
                        // search continues from the end of that line.
                        if (sel.Text.IndexOf(commentMarker) < 0)
                        {
                            alreadyinlist = true;
                            sel.MoveTo(keep.Line, keep.DisplayColumn, false);
                            break;
                        }
                        else
                        {
                            sel.EndOfLine(false);
                        }
                    }
                }

                if (alreadyinlist == false)
                {
                    EditPoint firstpt = doc.StartPoint.CreateEditPoint();
                    // Each statement is inserted at the very top of the document, so later
                    // namespaces end up above earlier ones.
                    firstpt.Insert(string.Format(@"{0} {1}{2}{3}", keyword, nmspace, end, Environment.NewLine));
                }
            }
        }

        /// <summary>
        /// Get the nearest outher level if statement
        /// </summary>
        /// <param name="language"></param>
        /// <param name="startPt"></param>
        /// <param name="endPt"></param>
        /// <param name="condition"></param>
        /// <param name="statements"></param>
        /// <returns></returns>
        public static bool FetchIfBlock(string language, ref EditPoint startPt, ref EditPoint endPt, out string condition, out string statements)
        {
            EditPoint limitPt = null;
            if (endPt != null)
                limitPt = endPt.CreateEditPoint();

            vsFindOptions findOptions = vsFindOptions.vsFindOptionsRegularExpression | vsFindOptions.vsFindOptionsMatchInHiddenText;

            EditPoint startPt1 = startPt.CreateEditPoint();
            EditPoint endPt1 = null;
            TextRanges tr = null;
            switch (language)
            {
                case CodeModelLanguageConstants.vsCMLanguageCSharp: //cs
                case PrjKind.prjKindCSharpProject:
                case "{20D4826A-C6FA-45db-90F4-C717570B9F32}":
                    // Tries the braced form first, then the single-line forms, so a braced if is
                    // never read as a single statement.
                    if (startPt1.FindPattern(REGEXP_IF_BLOCK_CS, (int)findOptions, ref endPt1, ref tr))
                    {
                        // A match ending past endPt is rejected and the next pattern is tried from
                        // the original start.
                        if (limitPt == null || endPt1.GreaterThan(limitPt) == false)
                        {
                            condition = tr.Item(2).StartPoint.GetText(tr.Item(2).EndPoint);
                            statements = tr.Item(3).StartPoint.GetText(tr.Item(3).EndPoint);
                            startPt = startPt1;
                            endPt = endPt1;
                            return true;
                        }
                        else
                        {
                            //wait until next time
                            startPt1 = startPt.CreateEditPoint();
                        }
                    }

                    if (startPt1.FindPattern(REGEXP_IF_BLOCK_CS_SINGLE_SIMPLE, (int)findOptions, ref endPt1, ref tr))
                    {
                        if (limitPt == null || endPt1.GreaterThan(limitPt) == false)
                        {
                            condition = tr.Item(2).StartPoint.GetText(tr.Item(2).EndPoint);
                            statements = tr.Item(3).StartPoint.GetText(tr.Item(3).EndPoint);
                            startPt = startPt1;
                            endPt = endPt1;
                            return true;
                        }
                        else
                        {
                            //wait until next time
                            startPt1 = startPt.CreateEditPoint();
                        }
                    }

                    if (startPt1.FindPattern(REGEXP_IF_BLOCK_CS_SINGLE, (int)findOptions, ref endPt1, ref tr))
                    {
                        if (limitPt == null || endPt1.GreaterThan(limitPt) == false)
                        {
                            condition = tr.Item(2).StartPoint.GetText(tr.Item(2).EndPoint);
                            statements = tr.Item(3).StartPoint.GetText(tr.Item(3).EndPoint);
                            startPt = startPt1;
                            endPt = endPt1;
                            return true;
                        }
                        else
                        {
                            //wait until next time
                            startPt1 = startPt.CreateEditPoint();
                        }
                    }
                    break;

                case CodeModelLanguageConstants.vsCMLanguageVB: //vb
                case PrjKind.prjKindVBProject:
                case "{CB4CE8C6-1BDB-4dc7-A4D3-65A1999772F8}":
                    if (startPt1.FindPattern(REGEXP_IF_BLOCK_VB, (int)findOptions, ref endPt1, ref tr))
                    {
                        if (limitPt == null || endPt1.GreaterThan(limitPt) == false)
                        {
                            condition = tr.Item(2).StartPoint.GetText(tr.Item(2).EndPoint).Trim();
                            statements = tr.Item(3).StartPoint.GetText(tr.Item(3).EndPoint).Trim();
                            startPt = startPt1;
                            endPt = endPt1;
                            return true;
                        }
                        else
                        {
                            //wait until next time
                            startPt1 = startPt.CreateEditPoint();
                        }
                    }

                    if (startPt1.FindPattern(REGEXP_IF_BLOCK_VB_SINGLE, (int)findOptions, ref endPt1, ref tr))
                    {
                        if (limitPt == null || endPt1.GreaterThan(limitPt) == false)
                        {
                            statements = tr.Item(3).StartPoint.GetText(tr.Item(3).EndPoint).Trim();

                            // may be in a line scope
                            while (statements.EndsWith(" _"))
                            {
                                endPt1.LineDown(1);
                                endPt1.EndOfLine();

                                // Running off the document or past the limit while following
                                // continuations gives no block at all.
                                if (endPt1.AtEndOfDocument || (limitPt != null && endPt1.GreaterThan(limitPt)))
                                {
                                    condition = statements = string.Empty;
                                    return false;
                                }

                                statements += Environment.NewLine + endPt1.GetLines(endPt1.Line, endPt1.Line + 1).Trim();
                            }

                            condition = tr.Item(2).StartPoint.GetText(tr.Item(2).EndPoint).Trim();
                            startPt = startPt1.CreateEditPoint();
                            endPt = endPt1;
                            return true;
                        }
                    }
                    break;
            }
            // Both out strings are empty whenever no block is found, including for unknown
            // languages.
            condition = statements = string.Empty;
            return false;
        }
    }
}
