// Stand-in for the host's C# script engine. The engine is not part of this repository: interpreting a script
// fails here, and the plug-in's own error handling takes that path.
using System;
using System.Collections.Generic;

namespace Fenvato.Smartpoint.Helpers.Compiler
{
    public class CompilerContext
    {
        public bool MultiLine { get; set; }
        public List<string> UsingStatements { get; set; } = new List<string>();
    }

    public static class SmartpointCompiler
    {
        public static CompilerContext Context { get; private set; } = new CompilerContext();

        public static void Reset() => Context = new CompilerContext { MultiLine = Context.MultiLine };

        public static object Interpret(string code) => throw new NotSupportedException("The host's script engine is not available here.");
    }

    public static class ExecutionContext
    {
        public static List<string> Assemblies { get; set; } = new List<string>();
    }
}
