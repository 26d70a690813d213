// Stand-in for the host's C# snippet compiler: the snippet is the body of a method (with the given usings, types
// and members), compiled with the framework's C# compiler and run; its return value is the result.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.CSharp;

namespace Fenvato.Smartpoint.Helpers.Compiler
{
    public class CompilerContext
    {
        public bool MultiLine { get; set; }
        public List<string> UsingStatements { get; set; } = new List<string>();
        public List<string> TypeDeclarations { get; } = new List<string>();
        public List<string> MemberDeclarations { get; } = new List<string>();
    }

    public static class ExecutionContext
    {
        public static List<string> Assemblies { get; set; } = new List<string>();

        public static void LoadAssembly(string path)
        {
            Assembly.LoadFrom(path);
            if (!Assemblies.Contains(path)) Assemblies.Add(path);
        }
    }

    public static class SmartpointCompiler
    {
        public static CompilerContext Context { get; private set; } = new CompilerContext();

        public static void Reset() => Context = new CompilerContext { MultiLine = Context.MultiLine };

        /// <summary>Compiles and runs the snippet; compile errors come back as the result text.</summary>
        public static object Interpret(string code)
        {
            string source = string.Join(Environment.NewLine, new[] { "using System;" }.Concat(Context.UsingStatements)) + Environment.NewLine +
                string.Join(Environment.NewLine, Context.TypeDeclarations) + Environment.NewLine +
                "public static class SnippetHost {" + string.Join(Environment.NewLine, Context.MemberDeclarations) + Environment.NewLine +
                "public static object Run() {" + Environment.NewLine + code + Environment.NewLine + "} }";
            var parameters = new CompilerParameters { GenerateInMemory = true };
            parameters.ReferencedAssemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location)).Select(a => a.Location).Concat(ExecutionContext.Assemblies).Distinct().ToArray());
            using (var provider = new CSharpCodeProvider())
            {
                CompilerResults results = provider.CompileAssemblyFromSource(parameters, source);
                if (results.Errors.HasErrors)
                {
                    return string.Join(Environment.NewLine, results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ErrorText));
                }
                return results.CompiledAssembly.GetType("SnippetHost").GetMethod("Run").Invoke(null, null);
            }
        }
    }

    public static class ControlExtensions
    {
        /// <summary>A picture of the control as it is laid out.</summary>
        public static BitmapSource ToBitmapSource(this Control control)
        {
            var bitmap = new RenderTargetBitmap(Math.Max(1, (int)control.ActualWidth), Math.Max(1, (int)control.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(control);
            return bitmap;
        }
    }
}
