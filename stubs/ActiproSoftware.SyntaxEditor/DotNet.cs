// Stands in for Actipro SyntaxEditor's .NET languages add-on (C#, VB, the compilation unit and
// the project resolver) as 012's DynamicActionBuilder and the project use them: a semantic
// parse gives a compilation unit with the code's syntax errors, which Roslyn finds.
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.SyntaxEditor.Addons.DotNet.Ast;

namespace ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom
{
	/// <summary>A C# or VB language: parses the document's text into a <see cref="CompilationUnit"/>.</summary>
	public abstract class DotNetSyntaxLanguage : SyntaxLanguage
	{
		public override void PerformSemanticParse(Document document, TextRange parseTextRange, SemanticParseFlags flags)
		{
			string text = document.Text.Substring(parseTextRange.StartOffset, parseTextRange.EndOffset - parseTextRange.StartOffset);
			document.SemanticParseData = new CompilationUnit(GetErrorMessages(text).Select(m => new SyntaxError(m)).ToList());
		}

		protected abstract IEnumerable<string> GetErrorMessages(string code);
	}

	/// <summary>The assemblies that the project's code refers to.</summary>
	public class DotNetProjectResolver
	{
		private List<string> mExternalReferences = new List<string>();

		public void AddExternalReference(string assemblyPath)
		{
			mExternalReferences.Add(assemblyPath);
		}

		public void RemoveExternalReference(string assemblyName)
		{
			mExternalReferences.RemoveAll(path => path == assemblyName || System.IO.Path.GetFileNameWithoutExtension(path) == new System.Reflection.AssemblyName(assemblyName).Name);
		}
	}
}

namespace ActiproSoftware.SyntaxEditor.Addons.DotNet.Ast
{
	/// <summary>The parsed code and its syntax errors.</summary>
	public class CompilationUnit
	{
		public CompilationUnit(List<SyntaxError> syntaxErrors)
		{
			SyntaxErrors = syntaxErrors;
		}

		public List<SyntaxError> SyntaxErrors { get; }
	}

	public class SyntaxError
	{
		public SyntaxError(string message)
		{
			Message = message;
		}

		public string Message { get; }
	}
}

namespace ActiproSoftware.SyntaxEditor.Addons.CSharp
{
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.CSharp;

	public class CSharpSyntaxLanguage : DotNet.Dom.DotNetSyntaxLanguage
	{
		protected override IEnumerable<string> GetErrorMessages(string code)
		{
			return CSharpSyntaxTree.ParseText(code).GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.ToString());
		}
	}
}

namespace ActiproSoftware.SyntaxEditor.Addons.VB
{
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.VisualBasic;

	public class VBSyntaxLanguage : DotNet.Dom.DotNetSyntaxLanguage
	{
		protected override IEnumerable<string> GetErrorMessages(string code)
		{
			return VisualBasicSyntaxTree.ParseText(code).GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.ToString());
		}
	}
}
