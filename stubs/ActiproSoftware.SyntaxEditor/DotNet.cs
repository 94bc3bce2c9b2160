// Stands in for Actipro SyntaxEditor's .NET languages add-on (C#, VB, the compilation unit and
// the project resolver) as 012's DynamicActionBuilder and the project use them: a semantic
// parse gives a compilation unit with the code's syntax errors and its classes, which Roslyn finds.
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
			document.SemanticParseData = new CompilationUnit(GetErrorMessages(text).Select(m => new SyntaxError(m)).ToList(), GetTypes(text).ToList());
		}

		protected abstract IEnumerable<string> GetErrorMessages(string code);

		protected abstract IEnumerable<TypeDeclaration> GetTypes(string code);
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
		public CompilationUnit(List<SyntaxError> syntaxErrors, List<TypeDeclaration> types)
		{
			SyntaxErrors = syntaxErrors;
			Types = types;
		}

		public List<SyntaxError> SyntaxErrors { get; }

		/// <summary>The classes the code declares, nested ones included.</summary>
		public List<TypeDeclaration> Types { get; }
	}

	/// <summary>A class of the code: its full name, its base types as written, and whether it is public and abstract.</summary>
	public class TypeDeclaration
	{
		public TypeDeclaration(string fullName, IEnumerable<string> baseTypeNames, bool isPublic, bool isAbstract)
		{
			FullName = fullName;
			BaseTypeNames = baseTypeNames.ToList();
			IsPublic = isPublic;
			IsAbstract = isAbstract;
		}

		public string FullName { get; }

		public List<string> BaseTypeNames { get; }

		public bool IsPublic { get; }

		public bool IsAbstract { get; }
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
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using ActiproSoftware.SyntaxEditor.Addons.DotNet.Ast;

	public class CSharpSyntaxLanguage : DotNet.Dom.DotNetSyntaxLanguage
	{
		protected override IEnumerable<string> GetErrorMessages(string code)
		{
			return CSharpSyntaxTree.ParseText(code).GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.ToString());
		}

		protected override IEnumerable<TypeDeclaration> GetTypes(string code)
		{
			foreach (ClassDeclarationSyntax c in CSharpSyntaxTree.ParseText(code).GetRoot().DescendantNodes().OfType<ClassDeclarationSyntax>())
			{
				IEnumerable<string> outer = c.Ancestors().Reverse().Select(a => a is NamespaceDeclarationSyntax ? ((NamespaceDeclarationSyntax)a).Name.ToString() : a is TypeDeclarationSyntax ? ((TypeDeclarationSyntax)a).Identifier.Text : null).Where(n => n != null);
				yield return new TypeDeclaration(string.Join(".", outer.Concat(new[] { c.Identifier.Text })),
					(c.BaseList == null) ? Enumerable.Empty<string>() : c.BaseList.Types.Select(b => b.Type.ToString()),
					c.Modifiers.Any(SyntaxKind.PublicKeyword), c.Modifiers.Any(SyntaxKind.AbstractKeyword));
			}
		}
	}
}

namespace ActiproSoftware.SyntaxEditor.Addons.VB
{
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.VisualBasic;
	using Microsoft.CodeAnalysis.VisualBasic.Syntax;
	using ActiproSoftware.SyntaxEditor.Addons.DotNet.Ast;

	public class VBSyntaxLanguage : DotNet.Dom.DotNetSyntaxLanguage
	{
		protected override IEnumerable<string> GetErrorMessages(string code)
		{
			return VisualBasicSyntaxTree.ParseText(code).GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.ToString());
		}

		protected override IEnumerable<TypeDeclaration> GetTypes(string code)
		{
			foreach (ClassBlockSyntax c in VisualBasicSyntaxTree.ParseText(code).GetRoot().DescendantNodes().OfType<ClassBlockSyntax>())
			{
				IEnumerable<string> outer = c.Ancestors().Reverse().Select(a => a is NamespaceBlockSyntax ? ((NamespaceBlockSyntax)a).NamespaceStatement.Name.ToString() : a is TypeBlockSyntax ? ((TypeBlockSyntax)a).BlockStatement.Identifier.Text : null).Where(n => n != null);
				yield return new TypeDeclaration(string.Join(".", outer.Concat(new[] { c.ClassStatement.Identifier.Text })),
					c.Inherits.SelectMany(i => i.Types).Select(b => b.ToString()),
					c.ClassStatement.Modifiers.Any(SyntaxKind.PublicKeyword), c.ClassStatement.Modifiers.Any(SyntaxKind.MustInheritKeyword));
			}
		}
	}
}
