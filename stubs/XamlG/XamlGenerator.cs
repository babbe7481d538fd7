// Stand-in for Xamarin.Forms' build-time XamlG (not available here): for every *.xaml AdditionalFile with an
// x:Class, generates the partial class with its base (root element + x:TypeArguments), one field per x:Name
// of the root scope (names inside a DataTemplate belong to the template) and InitializeComponent(), which
// loads the XAML (Xamarin.Forms.Xaml.Extensions.LoadFromXaml) and fetches the named elements (FindByName).
// The base is left out when a code-behind part of the class already names one (its part decides).
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace XamlG
{
    /// <summary>
    /// Generates the code-behind partial class of each XAML file.
    /// </summary>
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        #region Constants
        const string FormsNamespace = "http://xamarin.com/schemas/2014/forms";
        const string XamlNamespace = "http://schemas.microsoft.com/winfx/2009/xaml";

#pragma warning disable RS2008
        static readonly DiagnosticDescriptor InvalidXaml = new DiagnosticDescriptor(
            "XAMLG001", "Invalid XAML", "{0}: {1}", "XamlG", DiagnosticSeverity.Warning, true);
#pragma warning restore RS2008
        #endregion

        #region Pipeline
        /// <summary>
        /// Wires the XAML files and the classes whose code-behind already names a base class.
        /// </summary>
        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var xamls = context.AdditionalTextsProvider
                .Where(t => t.Path.EndsWith(".xaml", System.StringComparison.OrdinalIgnoreCase))
                .Select((t, ct) => Parse(t.Path, t.GetText(ct)?.ToString()));

            var classesWithBase = context.SyntaxProvider
                .CreateSyntaxProvider(
                    (node, ct) => node is ClassDeclarationSyntax c && c.BaseList != null,
                    (ctx, ct) => DeclaredBaseOwner(ctx, ct))
                .Where(n => n != null)
                .Collect();

            context.RegisterSourceOutput(xamls.Combine(classesWithBase), (spc, pair) => Emit(spc, pair.Left, pair.Right));
        }

        /// <summary>
        /// Full name of the class if this declaration names a base class (not only interfaces), else null.
        /// </summary>
        static string DeclaredBaseOwner(GeneratorSyntaxContext ctx, System.Threading.CancellationToken ct)
        {
            var decl = (ClassDeclarationSyntax)ctx.Node;
            var first = decl.BaseList.Types.First().Type;
            var baseType = ctx.SemanticModel.GetTypeInfo(first, ct).Type;
            if (baseType != null && baseType.TypeKind == TypeKind.Interface)
                return null;
            return ctx.SemanticModel.GetDeclaredSymbol(decl, ct)?.ToDisplayString();
        }
        #endregion

        #region Parsing
        /// <summary>
        /// What the generated class needs from one XAML file.
        /// </summary>
        sealed class XamlClass
        {
            public string Path;
            public string Error;
            public string Namespace;
            public string Name;
            public string BaseType;
            public List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        }

        static XamlClass Parse(string path, string text)
        {
            var result = new XamlClass { Path = path };
            try
            {
                var root = XDocument.Parse(text ?? string.Empty).Root;
                var xClass = (string)root.Attribute(XName.Get("Class", XamlNamespace));
                if (xClass == null)
                    return null;

                var dot = xClass.LastIndexOf('.');
                result.Namespace = dot < 0 ? null : xClass.Substring(0, dot);
                result.Name = xClass.Substring(dot + 1);
                result.BaseType = TypeOf(root);
                foreach (var child in root.Elements())
                    CollectNames(child, result.Fields);
            }
            catch (System.Exception ex)
            {
                result.Error = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Adds the x:Name of the element and its descendants, stopping at DataTemplates (their own scope).
        /// </summary>
        static void CollectNames(XElement element, List<KeyValuePair<string, string>> fields)
        {
            if (element.Name.LocalName == "DataTemplate" || element.Name.LocalName == "ControlTemplate")
                return;

            var name = (string)element.Attribute(XName.Get("Name", XamlNamespace));
            if (name != null)
                fields.Add(new KeyValuePair<string, string>(name, TypeOf(element)));

            foreach (var child in element.Elements())
                CollectNames(child, fields);
        }

        /// <summary>
        /// C# type of an element, with its x:TypeArguments.
        /// </summary>
        static string TypeOf(XElement element)
        {
            var type = ClrNamespace(element.Name.NamespaceName) + element.Name.LocalName;
            var typeArguments = (string)element.Attribute(XName.Get("TypeArguments", XamlNamespace));
            if (typeArguments == null)
                return type;

            var arguments = typeArguments.Split(',').Select(a => a.Trim()).Select(a =>
            {
                var colon = a.IndexOf(':');
                var ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(a.Substring(0, colon));
                return ClrNamespace(ns?.NamespaceName ?? string.Empty) + a.Substring(colon + 1);
            });
            return type + "<" + string.Join(", ", arguments) + ">";
        }

        /// <summary>
        /// "global::Ns." for an XML namespace (forms default, x:, clr-namespace:Ns;assembly=...).
        /// </summary>
        static string ClrNamespace(string xmlns)
        {
            if (xmlns == FormsNamespace)
                return "global::Xamarin.Forms.";
            if (xmlns == XamlNamespace)
                return "global::System.";
            if (xmlns.StartsWith("clr-namespace:"))
                return "global::" + xmlns.Substring("clr-namespace:".Length).Split(';')[0].Trim() + ".";
            throw new System.FormatException("unknown XML namespace '" + xmlns + "'");
        }
        #endregion

        #region Emit
        static void Emit(SourceProductionContext spc, XamlClass xaml, ImmutableArray<string> classesWithBase)
        {
            if (xaml == null)
                return;
            if (xaml.Error != null)
            {
                spc.ReportDiagnostic(Diagnostic.Create(InvalidXaml, Location.None, xaml.Path, xaml.Error));
                return;
            }

            var fullName = xaml.Namespace == null ? xaml.Name : xaml.Namespace + "." + xaml.Name;
            var baseList = classesWithBase.Contains(fullName) ? string.Empty : " : " + xaml.BaseType;
            var indent = xaml.Namespace == null ? string.Empty : "    ";

            var sb = new StringBuilder();
            sb.AppendLine("// <auto-generated>XamlG: " + System.IO.Path.GetFileName(xaml.Path) + "</auto-generated>");
            sb.AppendLine("using Xamarin.Forms;");
            sb.AppendLine();
            if (xaml.Namespace != null)
                sb.AppendLine("namespace " + xaml.Namespace).AppendLine("{");
            sb.AppendLine(indent + "partial class " + xaml.Name + baseList);
            sb.AppendLine(indent + "{");
            foreach (var field in xaml.Fields)
                sb.AppendLine(indent + "    private " + field.Value + " " + field.Key + ";");
            sb.AppendLine();
            sb.AppendLine(indent + "    private void InitializeComponent()");
            sb.AppendLine(indent + "    {");
            sb.AppendLine(indent + "        global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(" + xaml.Name + "));");
            foreach (var field in xaml.Fields)
                sb.AppendLine(indent + "        " + field.Key + " = this.FindByName<" + field.Value + ">(\"" + field.Key + "\");");
            sb.AppendLine(indent + "    }");
            sb.AppendLine(indent + "}");
            if (xaml.Namespace != null)
                sb.AppendLine("}");

            spc.AddSource(fullName + ".xaml.g.cs", SourceText.From(sb.ToString(), Encoding.UTF8));
        }
        #endregion
    }
}
