// Stand-in for Xamarin.Forms (not available here): the run-time XAML loader. LoadFromXaml finds, in the
// calling type's assembly, the embedded .xaml whose x:Class is that type and builds its element tree into
// the given object: elements of the forms namespace and of clr-namespace: prefixes, attribute values
// converted to the property types, property elements, content properties, attached properties, OnPlatform
// (the Android value), x:Boolean and friends, DataTemplate (built again for each item), x:Name (FindByName,
// x:Reference, one scope per template instance), event attributes hooked to the code-behind's methods, and the
// markup {Binding Path, Source={x:Reference n}, Mode} and {x:Reference n}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Builds the elements of an embedded .xaml into an existing object at run time, using
    /// reflection and parsed XML, and accepts a narrower set of XAML than Xamarin.Forms does.
    /// </summary>
    public static class Extensions
    {
        private static readonly Dictionary<Assembly, Dictionary<string, XDocument>> s_documents = new Dictionary<Assembly, Dictionary<string, XDocument>>();

        /// <summary>
        /// Builds the XAML of callingType (its embedded resource) into view.
        /// </summary>
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var document = FindDocument(callingType);
            if (document == null)
            {
                throw new XamlParseException("No embedded XAML resource found for " + callingType.FullName);
            }
            new XamlBuilder(callingType.Assembly, view, new NameScope(null)).LoadRoot(view, document.Root);
            return view;
        }

        private static XDocument FindDocument(Type type)
        {
            Dictionary<string, XDocument> documents;
            lock (s_documents)
            {
                if (!s_documents.TryGetValue(type.Assembly, out documents))
                {
                    documents = new Dictionary<string, XDocument>();
                    foreach (var name in type.Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        using (var stream = type.Assembly.GetManifestResourceStream(name))
                        {
                            var document = XDocument.Load(stream, LoadOptions.SetLineInfo);
                            var xClass = (string)document.Root.Attribute(XName.Get("Class", XamlBuilder.X2009));
                            if (xClass != null)
                            {
                                documents[xClass] = document;
                            }
                        }
                    }
                    s_documents[type.Assembly] = documents;
                }
            }
            XDocument found;
            return documents.TryGetValue(type.FullName, out found) ? found : null;
        }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A {x:Reference name}, resolved once the whole tree of its scope exists.
    /// </summary>
    internal sealed class ReferenceMarker
    {
        public string Name;
    }

    /// <summary>
    /// Builds one XAML tree (a root or one DataTemplate instance) in one name scope.
    /// </summary>
    internal sealed class XamlBuilder
    {
        #region Fields

        public const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml";
        private const string X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string Forms = "http://xamarin.com/schemas/2014/forms";

        private readonly Assembly _assembly;
        private readonly object _codeBehind;
        private readonly NameScope _scope;
        private readonly List<Action> _deferred = new List<Action>();

        #endregion

        public XamlBuilder(Assembly assembly, object codeBehind, NameScope scope)
        {
            _assembly = assembly;
            _codeBehind = codeBehind;
            _scope = scope;
        }

        #region Entry points

        public void LoadRoot(object root, XElement element)
        {
            var rootElement = root as Element;
            if (rootElement != null)
            {
                rootElement.NameScope = _scope;
            }
            Fill(root, element);
            ResolveDeferred();
        }

        /// <summary>
        /// Builds a template's content (a new tree in its own scope).
        /// </summary>
        public object LoadTemplate(XElement element)
        {
            object content = Create(element);
            var contentElement = content as Element;
            if (contentElement != null)
            {
                contentElement.NameScope = _scope;
            }
            ResolveDeferred();
            return content;
        }

        private void ResolveDeferred()
        {
            foreach (var action in _deferred)
            {
                action();
            }
            _deferred.Clear();
        }

        #endregion

        #region Objects

        private static bool IsX(XNamespace ns)
        {
            return ns.NamespaceName == X2009 || ns.NamespaceName == X2006;
        }

        private object Create(XElement element)
        {
            string name = element.Name.LocalName;
            if (IsX(element.Name.Namespace))
            {
                return CreateXPrimitive(name, element.Value.Trim());
            }
            if (element.Name.NamespaceName == Forms && name == "OnPlatform")
            {
                return CreateOnPlatform(element);
            }
            if (element.Name.NamespaceName == Forms && name == "DataTemplate")
            {
                return CreateDataTemplate(element);
            }
            var type = ResolveType(element.Name);
            object instance;
            try
            {
                instance = Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException ex)
            {
                throw Error(element, "Cannot create " + type.FullName + ": " + ex.InnerException.Message, ex.InnerException);
            }
            Fill(instance, element);
            return instance;
        }

        private static object CreateXPrimitive(string name, string text)
        {
            switch (name)
            {
                case "Boolean":
                    return bool.Parse(text);
                case "String":
                    return text;
                case "Int32":
                    return int.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                case "Double":
                    return double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                default:
                    // Only these four x: primitives are built here. Xamarin.Forms also accepts
                    // others, such as x:Int64, x:Single, x:Char, x:Decimal and x:TimeSpan, and
                    // each of those throws in this stub.
                    throw new XamlParseException("Unsupported x:" + name);
            }
        }

        /// <summary>
        /// The Android value of an OnPlatform (attribute, property element or On child), as x:TypeArguments.
        /// </summary>
        private object CreateOnPlatform(XElement element)
        {
            var typeArguments = (string)element.Attribute(XName.Get("TypeArguments", X2009));
            var type = ResolveTypeName(typeArguments, element);
            string value = (string)element.Attribute("Android");
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName == "OnPlatform.Android")
                {
                    value = child.Value.Trim();
                }
                else if (child.Name.LocalName == "On")
                {
                    var platforms = ((string)child.Attribute("Platform") ?? string.Empty).Split(',').Select(p => p.Trim());
                    if (platforms.Contains(Device.Android))
                    {
                        value = (string)child.Attribute("Value");
                    }
                }
            }
            if (value == null)
            {
                value = (string)element.Attribute("Default");
            }
            return value == null ? null : TypeConversion.ConvertTo(value, type);
        }

        private DataTemplate CreateDataTemplate(XElement element)
        {
            var content = element.Elements().FirstOrDefault();
            var outerScope = _scope;
            var template = new DataTemplate();
            if (content != null)
            {
                template.LoadTemplate = () => new XamlBuilder(_assembly, _codeBehind, new NameScope(outerScope)).LoadTemplate(content);
            }
            return template;
        }

        /// <summary>
        /// Sets the attributes and the children of an element on its object.
        /// </summary>
        private void Fill(object target, XElement element)
        {
            foreach (var attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                {
                    continue;
                }
                if (IsX(attribute.Name.Namespace))
                {
                    if (attribute.Name.LocalName == "Name")
                    {
                        RegisterName(target, attribute.Value);
                    }
                    continue;
                }
                if (attribute.Name.Namespace != XNamespace.None)
                {
                    continue;
                }
                SetMember(target, element, attribute.Name.LocalName, null, attribute.Value, true);
            }

            foreach (var child in element.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot > 0 && !IsX(child.Name.Namespace))
                {
                    var ownerType = ResolveType(child.Name.Namespace + child.Name.LocalName.Substring(0, dot), child);
                    string property = child.Name.LocalName.Substring(dot + 1);
                    foreach (var valueElement in child.Elements())
                    {
                        SetMember(target, child, property, ownerType, Create(valueElement), false);
                    }
                    if (!child.HasElements && child.Value.Trim().Length > 0)
                    {
                        SetMember(target, child, property, ownerType, child.Value.Trim(), true);
                    }
                }
                else
                {
                    AddContent(target, child, Create(child));
                }
            }

            if (!element.HasElements && element.Value.Trim().Length > 0 && !IsX(element.Name.Namespace))
            {
                var contentProperty = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
                if (contentProperty != null)
                {
                    SetMember(target, element, contentProperty.Name, null, element.Value.Trim(), true);
                }
            }
        }

        private void RegisterName(object target, string name)
        {
            _scope.Register(name, target);
            var element = target as Element;
            if (element != null && element.StyleId == null)
            {
                element.StyleId = name;
            }
        }

        private void AddContent(object target, XElement child, object value)
        {
            var contentProperty = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
            if (contentProperty != null)
            {
                SetMember(target, child, contentProperty.Name, null, value, false);
            }
            else if (!AddToCollection(target, value))
            {
                throw Error(child, target.GetType().Name + " has no content property");
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// Sets a property (plain, attached "Owner.Property", or an event) from a text or an object.
        /// </summary>
        private void SetMember(object target, XElement element, string name, Type ownerType, object value, bool isText)
        {
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                ownerType = ResolveTypeName(name.Substring(0, dot), element);
                name = name.Substring(dot + 1);
            }
            bool isAttached = ownerType != null && !ownerType.IsInstanceOfType(target);
            var lookupType = isAttached ? ownerType : target.GetType();

            var text = isText ? (string)value : null;
            if (text != null && !isAttached)
            {
                var eventInfo = target.GetType().GetEvent(name);
                if (eventInfo != null)
                {
                    HookEvent(target, eventInfo, text, element);
                    return;
                }
            }
            if (text != null)
            {
                value = ParseValue(text);
            }

            var bindable = FindBindableProperty(lookupType, name);
            var clrProperty = isAttached ? null : BindingExpression.FindProperty(target.GetType(), name);
            if (bindable == null && clrProperty == null && isAttached && name == "TitleView" && typeof(Page).IsAssignableFrom(ownerType))
            {
                // ContentPage.TitleView stands for NavigationPage.TitleView.
                bindable = NavigationPage.TitleViewProperty;
            }
            if (bindable == null && clrProperty == null)
            {
                throw Error(element, "No property " + name + " on " + lookupType.Name);
            }
            Type propertyType = clrProperty != null ? clrProperty.PropertyType : bindable.ReturnType;

            var binding = value as Binding;
            if (binding != null && !typeof(BindingBase).IsAssignableFrom(propertyType))
            {
                if (bindable == null)
                {
                    throw Error(element, name + " is not bindable on " + lookupType.Name);
                }
                var bindableTarget = (BindableObject)target;
                var marker = binding.Source as ReferenceMarker;
                if (marker != null)
                {
                    _deferred.Add(() =>
                    {
                        binding.Source = Resolve(marker, element);
                        bindableTarget.SetBinding(bindable, binding);
                    });
                }
                else
                {
                    bindableTarget.SetBinding(bindable, binding);
                }
                return;
            }
            var reference = value as ReferenceMarker;
            if (reference != null)
            {
                _deferred.Add(() => Assign(target, element, bindable, clrProperty, propertyType, Resolve(reference, element)));
                return;
            }
            if (text != null && value is string)
            {
                value = ConvertText(text, propertyType, element);
            }
            Assign(target, element, bindable, clrProperty, propertyType, value);
        }

        private void Assign(object target, XElement element, BindableProperty bindable, PropertyInfo clrProperty, Type propertyType, object value)
        {
            if (value != null && !propertyType.IsInstanceOfType(value))
            {
                object current = clrProperty != null ? clrProperty.GetValue(target) : ((BindableObject)target).GetValue(bindable);
                if (current != null && AddToCollection(current, value))
                {
                    return;
                }
                object converted;
                if (!TypeConversion.TryConvert(value, propertyType, out converted))
                {
                    throw Error(element, "Cannot assign " + value.GetType().Name + " to " + propertyType.Name);
                }
                value = converted;
            }
            try
            {
                if (bindable != null)
                {
                    ((BindableObject)target).SetValue(bindable, value);
                }
                else if (clrProperty.CanWrite)
                {
                    clrProperty.SetValue(target, value);
                }
                else
                {
                    throw Error(element, clrProperty.Name + " cannot be set");
                }
            }
            catch (TargetInvocationException ex)
            {
                throw Error(element, ex.InnerException.Message, ex.InnerException);
            }
        }

        private static bool AddToCollection(object collection, object value)
        {
            var list = collection as IList;
            if (list != null && !(collection is Array))
            {
                list.Add(value);
                return true;
            }
            var add = collection.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                                .FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (add != null)
            {
                add.Invoke(collection, new[] { value });
                return true;
            }
            return false;
        }

        private static BindableProperty FindBindableProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null && field.FieldType == typeof(BindableProperty))
                {
                    return (BindableProperty)field.GetValue(null);
                }
            }
            return null;
        }

        private void HookEvent(object target, EventInfo eventInfo, string methodName, XElement element)
        {
            MethodInfo method = null;
            for (var t = _codeBehind.GetType(); t != null && method == null; t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                          .FirstOrDefault(m => m.Name == methodName);
            }
            if (method == null)
            {
                throw Error(element, "No method " + methodName + " on " + _codeBehind.GetType().Name + " for event " + eventInfo.Name);
            }
            eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, _codeBehind, method));
        }

        private object Resolve(ReferenceMarker marker, XElement element)
        {
            var value = _scope.Resolve(marker.Name);
            if (value == null)
            {
                throw Error(element, "Can not find the object referenced by `" + marker.Name + "`");
            }
            return value;
        }

        /// <summary>
        /// A text to the property type; a Type or a BindableProperty is named relative to the element's namespaces.
        /// </summary>
        private object ConvertText(string text, Type propertyType, XElement element)
        {
            if (propertyType == typeof(Type))
            {
                return ResolveTypeName(text, element);
            }
            if (propertyType == typeof(BindableProperty))
            {
                int dot = text.IndexOf('.');
                return dot > 0 ? FindBindableProperty(ResolveTypeName(text.Substring(0, dot), element), text.Substring(dot + 1))
                               : FindBindableProperty(typeof(VisualElement), text);
            }
            try
            {
                return TypeConversion.ConvertTo(text, propertyType);
            }
            catch (Exception ex) when (!(ex is XamlParseException))
            {
                throw Error(element, "Cannot convert \"" + text + "\" to " + propertyType.Name, ex);
            }
        }

        #endregion

        #region Markup

        /// <summary>
        /// A literal, or the object of a markup extension ({Binding ...}, {x:Reference ...}).
        /// </summary>
        private static object ParseValue(string text)
        {
            string s = text.Trim();
            if (!s.StartsWith("{") || s.StartsWith("{}"))
            {
                return s.StartsWith("{}") ? s.Substring(2) : text;
            }
            return ParseMarkup(s);
        }

        private static object ParseMarkup(string s)
        {
            string body = s.Substring(1, s.Length - 2).Trim();
            int space = body.IndexOfAny(new[] { ' ', ',' });
            string extension = space < 0 ? body : body.Substring(0, space);
            string rest = space < 0 ? string.Empty : body.Substring(space).Trim().TrimStart(',');
            var arguments = SplitArguments(rest);

            switch (extension)
            {
                case "Binding":
                    var binding = new Binding();
                    foreach (var argument in arguments)
                    {
                        int eq = IndexOfTopLevel(argument, '=');
                        if (eq < 0)
                        {
                            binding.Path = argument;
                            continue;
                        }
                        string key = argument.Substring(0, eq).Trim();
                        string value = argument.Substring(eq + 1).Trim();
                        switch (key)
                        {
                            case "Path":
                                binding.Path = value;
                                break;
                            case "Mode":
                                binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), value);
                                break;
                            case "Source":
                                binding.Source = ParseValue(value);
                                break;
                            default:
                                // Only Path, Mode and Source are read here. Keys that a
                                // Xamarin.Forms Binding accepts, such as Converter,
                                // ConverterParameter, StringFormat or FallbackValue, throw in this
                                // stub.
                                throw new XamlParseException("Unsupported Binding key " + key);
                        }
                    }
                    return binding;
                case "x:Reference":
                    string name = arguments.Count == 0 ? null : arguments[0];
                    if (name != null && name.StartsWith("Name="))
                    {
                        name = name.Substring(5);
                    }
                    return new ReferenceMarker { Name = name.Trim() };
                default:
                    // Only Binding and x:Reference are understood. Extensions that Xamarin.Forms
                    // provides, such as StaticResource, DynamicResource, x:Static and x:Type,
                    // throw here instead of giving a value.
                    throw new XamlParseException("Unsupported markup extension " + extension);
            }
        }

        private static List<string> SplitArguments(string s)
        {
            var result = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
                else if (s[i] == ',' && depth == 0)
                {
                    result.Add(s.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            if (s.Substring(start).Trim().Length > 0)
            {
                result.Add(s.Substring(start).Trim());
            }
            return result;
        }

        private static int IndexOfTopLevel(string s, char c)
        {
            int depth = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
                else if (s[i] == c && depth == 0) return i;
            }
            return -1;
        }

        #endregion

        #region Types

        private Type ResolveTypeName(string prefixedName, XElement context)
        {
            int colon = prefixedName.IndexOf(':');
            XNamespace ns = colon < 0 ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(prefixedName.Substring(0, colon));
            if (ns == null)
            {
                throw Error(context, "Unknown prefix in " + prefixedName);
            }
            return ResolveType(ns + prefixedName.Substring(colon + 1), context);
        }

        private Type ResolveType(XName name, XElement context = null)
        {
            string ns = name.NamespaceName;
            Type type = null;
            if (ns == Forms)
            {
                type = typeof(Element).Assembly.GetType("Xamarin.Forms." + name.LocalName);
            }
            else if (ns.StartsWith("clr-namespace:"))
            {
                var parts = ns.Substring("clr-namespace:".Length).Split(';');
                var assembly = _assembly;
                foreach (var part in parts.Skip(1))
                {
                    var kv = part.Split('=');
                    if (kv.Length == 2 && kv[0].Trim() == "assembly")
                    {
                        assembly = Assembly.Load(kv[1].Trim());
                    }
                }
                type = assembly.GetType(parts[0].Trim() + "." + name.LocalName);
            }
            if (type == null)
            {
                throw Error(context, "Type " + name.LocalName + " not found in " + ns);
            }
            return type;
        }

        private static XamlParseException Error(XElement element, string message, Exception inner = null)
        {
            var info = element as IXmlLineInfo;
            string where = info != null && info.HasLineInfo() ? " (line " + info.LineNumber + ", " + element.Name.LocalName + ")" : string.Empty;
            return new XamlParseException(message + where, inner);
        }

        #endregion
    }
}
