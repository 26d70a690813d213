/*
 * Runs script text through the Smartpoint compiler's interpreter after pulling the leading using
 * and LoadAssembly statements out of it. Execute first stores the caller's context in the static
 * Api.Context so that interpreted code can reach it. It then resets the compiler and seeds the
 * assembly list with the running assembly and the using list with this plugin's helper namespace.
 * Next it appends whatever the header regex finds at the head of the script. Any exception is
 * logged and turns into a null result. TextTypesCons holds short codes for kinds of text input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.Compiler;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers
{
    public class CodeExecutionHelper
    {
        /// <summary>
        /// Anchored at the start of the text, this repeatedly matches an optional run of leading
        /// characters followed by a "using ..." or "LoadAssembly ..." statement ending in a
        /// semicolon. Each statement becomes one capture of the matching named group, without its
        /// semicolon.
        /// </summary>
        private static readonly Regex AssemblyUsingsRegex = new Regex(@"^([(\\n)*(\s)*]*((?<usings>using\s.*)|(?<assemblies>LoadAssembly\s.+));)*", RegexOptions.Compiled);

        public static object Execute(string code, object context)
        {
            try
            {
            	// This is static, so it is shared by every script and holds whatever context the
            	// latest call passed in.
            	Api.Context = context;

                SmartpointCompiler.Context.MultiLine = true;
                SmartpointCompiler.Reset();

                // A fresh list is assigned on each call, so assemblies loaded by an earlier script
                // do not carry over.
                ExecutionContext.Assemblies = new List<string> { Assembly.GetExecutingAssembly().Location };
                SmartpointCompiler.Context.UsingStatements = new List<string> { "using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers;" };

                var matches = AssemblyUsingsRegex.Match(code);
                
                // Only the text after the "LoadAssembly " prefix is kept, in the order the
                // statements appear.
                ExecutionContext.Assemblies.AddRange(matches.Groups["assemblies"].Captures.Cast<Capture>().Select(match => match.Value.Replace("LoadAssembly ", string.Empty)).ToList());
                // The group capture stops before the semicolon, so it is added back to form a
                // complete directive.
                SmartpointCompiler.Context.UsingStatements.AddRange(matches.Groups["usings"].Captures.Cast<Capture>().Select(match => match.Value + ";").ToList());

                // Because the pattern is anchored at the start, only the header block is removed
                // and the interpreter sees just the remaining statements.
                code = AssemblyUsingsRegex.Replace(code, string.Empty);
                return SmartpointCompiler.Interpret(code);
            }
            catch(Exception ex)
            {
                Tracing.LogError(ex, "Error executing dynamic code");
            }

        	// Reached only after an exception, so a null result can mean either a failure or a
        	// script that itself returned null.
        	return null;
        }
    }

    public abstract class Api
    {
        public static object Context { get; set; }
        public static string AdditionalInformation { get; set; }
    }

    public abstract class TextTypesCons
    {
        public const string NumericOnly = "N";

        public const string AlphabetOnly = "A";

        public const string AlphaNumeric = "ANO";

        public const string AlphaNumericSpecials = "AN";

        public const string EmailOnly = "E";
    }
}
