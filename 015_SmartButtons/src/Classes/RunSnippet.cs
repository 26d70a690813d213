/*
 * Runs a C# snippet through SmartpointCompiler and wraps its result for display. RunCode resets
 * the compiler, strips region directives, loads assemblies named by LoadExistingAssembly lines,
 * and moves plain using directives and any supplied type and member declarations into the compiler
 * context. It then interprets what is left. ShowResults fills the ContentControl that RunCode
 * created, so it must be called after RunCode, and both methods share that one static control.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Documents;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Compiler;

namespace SmartButtons.Classes
{
    public class RunSnippet
    {
        /// <summary>
        /// Shared by both methods. RunCode replaces it with a fresh control on every run, and
        /// ShowResults fills and returns it.
        /// </summary>
        static ContentControl _response;

        internal static object RunCode(string code, System.Collections.Generic.List<string> typeDeclarations = null, System.Collections.Generic.List<string> methodDefinations = null)
        {
            _response = new ContentControl();

            // Reset comes first so that usings and declarations from a previous run do not carry
            // into this one.
            SmartpointCompiler.Reset();

            // Drops whole lines that start with #region or #endregion after indentation, then
            // rejoins the rest with CRLF. If every line is such a directive, Aggregate has no
            // element and throws InvalidOperationException.
            code = code
                .Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
                .Where(a => !a.TrimStart().StartsWith("#region", StringComparison.CurrentCultureIgnoreCase) &&
                            !a.TrimStart().StartsWith("#endregion", StringComparison.CurrentCultureIgnoreCase))
                .Select(b => b)
                .Aggregate((i, j) => i + "\r\n" + j);

            // Load External Assembly
            MatchCollection loadAssemblyStatements = new Regex(@"LoadExistingAssembly ([^\;]*\;)", RegexOptions.IgnoreCase).Matches(code);            
            if (loadAssemblyStatements.Count > 0)
            {
                foreach (Match loadAssemblyStatement in loadAssemblyStatements)
                {
                    // The match is the keyword plus everything up to the first semicolon, so
                    // "LoadExistingAssembly ..\libs\X.dll;" leaves "..\libs\X.dll". GetFullPath
                    // then resolves that path against the current directory.
                    string assemblyPath = Path.GetFullPath(loadAssemblyStatement.Value.Replace("LoadExistingAssembly ", "").Replace(";", "").Trim());
                    string assemblyName = Path.GetFileName(assemblyPath);
                    if ("SmartButtons.dll".Equals(assemblyName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // A request for SmartButtons.dll is redirected to the file named after the
                        // running assembly in the same folder.
                        assemblyPath = Path.Combine(Directory.GetParent(assemblyPath).FullName, Assembly.GetExecutingAssembly().GetName().Name + ".dll");
                    }

                    ExecutionContext.LoadAssembly(assemblyPath);
                    // The directive is removed from the code so the interpreter never sees it.
                    code = code.Replace(loadAssemblyStatement.Value, "");
                }
            }

            // Extract Using Statements
            MatchCollection match = new Regex(@"^(\s*)using ([^\;]*\;)", RegexOptions.IgnoreCase | RegexOptions.Multiline).Matches(code);            
            if (match.Count > 0)
            {
                foreach (Match u in match)
                {
                    string usingStatement = u.Value.Trim();

                    // Only plain using directives move into the context, and aliases containing
                    // '=' stay in the code. The pattern is anchored per line, so only usings at a
                    // line start match, and Replace removes every identical occurrence together
                    // with its leading whitespace.
                    if (!usingStatement.Contains("="))
                    {
                        SmartpointCompiler.Context.UsingStatements.Add(usingStatement);
                        code = code.Replace(u.Value, "");
                    }
                }
            }

            // Extract Class and Method definitions
            if (typeDeclarations != null && typeDeclarations.Count > 0)
            {
                typeDeclarations.ForEach(typeDeclaration => SmartpointCompiler.Context.TypeDeclarations.Add(typeDeclaration));
            }
            if (methodDefinations != null && methodDefinations.Count > 0)
            {
                methodDefinations.ForEach(methodDefination => SmartpointCompiler.Context.MemberDeclarations.Add(methodDefination));
            }

            // Finally interpret code:
            return SmartpointCompiler.Interpret(code);
        }

        internal static ContentControl ShowResults(object result)
        {
            // A Control is rendered to a bitmap and shown as an image rather than hosted directly.
            if (result is Control)
            {
                var image = new Image();
                image.Source = ((Control)result).ToBitmapSource();
                _response.Content = image;
            }
            else if (result is string)
            {
                // Strings are checked before IEnumerable because a string is itself enumerable and
                // would otherwise be listed character by character.
                _response.Content = new TextBlock(new Run((string)result)) { TextWrapping = System.Windows.TextWrapping.Wrap, FontSize = 24 };
            }

            else if (result is IEnumerable)
            {
                IEnumerable eResult = result as IEnumerable;
                var sb = new StringBuilder("");
                IEnumerator enumerator = eResult.GetEnumerator();
                int count = 0;

                while (enumerator.MoveNext())
                {
                    sb.Append(enumerator.Current);
                    sb.Append(Environment.NewLine);
                    count++;
                }

                if (count > 0)
                {
                    // Trims the separator after the last item, so a sequence {1, 2} becomes "1", a
                    // newline, then "2". The count check skips this for an empty sequence, which
                    // then shows an empty string.
                    sb.Remove(sb.Length - Environment.NewLine.Length, Environment.NewLine.Length);
                }

                _response.Content = sb.ToString();
            }

            else
            {
                // Any other value, null included, becomes the content unchanged.
                _response.Content = result;
            }

            return _response;
        }
    }
}
