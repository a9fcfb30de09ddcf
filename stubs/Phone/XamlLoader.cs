// Stand-in of Silverlight's XAML reader, as Application.LoadComponent, DataTemplate.LoadContent and
// navigation use it: elements by xmlns, attributes as properties converted from text, x:Name into the
// name scope, events wired to the root object's methods, attached properties through their static SetX
// methods, property elements, content into the type's content property, {Binding Path} and {Binding}
// against the DataContext, and {StaticResource Key} from the app's resources, else the phone theme's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        internal const string X = "http://schemas.microsoft.com/winfx/2006/xaml";
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly Dictionary<XName, Type> types = new Dictionary<XName, Type>();

        /// <summary>The XAML file at path in the assembly, or null.</summary>
        internal static XElement Resource(Assembly assembly, string path)
        {
            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                return stream == null ? null : XElement.Load(stream);
            }
        }

        internal static void LoadComponent(object component, Uri uri)
        {
            string location = uri.OriginalString;
            int split = location.IndexOf(";component/", StringComparison.Ordinal);
            string assemblyName = location.Substring(1, split - 1);
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == assemblyName);
            XElement xaml = Resource(assembly, location.Substring(split + ";component/".Length));
            Dictionary<string, object> scope = new Dictionary<string, object>();
            FrameworkElement element = component as FrameworkElement;
            if (element != null) element.NameScope = scope;
            Fill(component, xaml, component, scope);
        }

        internal static object Create(XElement xaml, object root, Dictionary<string, object> scope)
        {
            Type type = ResolveType(xaml.Name);
            if (type == typeof(DataTemplate))
                return new DataTemplate { Xaml = xaml.Elements().First(), Root = root };
            object instance = Activator.CreateInstance(type);
            Fill(instance, xaml, root, scope);
            return instance;
        }

        static Type ResolveType(XName name)
        {
            Type type;
            if (types.TryGetValue(name, out type)) return type;
            IEnumerable<Type> candidates;
            if (name.NamespaceName == Presentation)
                candidates = typeof(XamlLoader).Assembly.GetTypes().Where(t => t.IsPublic && t.Namespace != null && t.Namespace.StartsWith("System.Windows", StringComparison.Ordinal));
            else
            {
                string ns = name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0];
                candidates = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).Where(t => t.Namespace == ns);
            }
            type = candidates.FirstOrDefault(t => t.Name == name.LocalName);
            if (type == null) throw new InvalidOperationException("Unknown XAML type " + name);
            types[name] = type;
            return type;
        }

        static void Fill(object target, XElement xaml, object root, Dictionary<string, object> scope)
        {
            foreach (XAttribute attribute in xaml.Attributes())
            {
                if (attribute.IsNamespaceDeclaration) continue;
                string name = attribute.Name.LocalName;
                if (attribute.Name.Namespace == X || name == "Name")
                {
                    if (name == "Name")
                    {
                        scope[attribute.Value] = target;
                        if (target is FrameworkElement) ((FrameworkElement)target).Name = attribute.Value;
                    }
                    continue;
                }
                if (name.Contains("."))
                {
                    XNamespace ns = attribute.Name.Namespace == XNamespace.None ? xaml.GetDefaultNamespace() : attribute.Name.Namespace;
                    string[] parts = name.Split('.');
                    MethodInfo setter = ResolveType(ns + parts[0]).GetMethod("Set" + parts[1], BindingFlags.Public | BindingFlags.Static);
                    Type valueType = setter.GetParameters()[1].ParameterType;
                    Assign(target, valueType, v => setter.Invoke(null, new[] { target, v }), attribute.Value);
                    continue;
                }
                EventInfo evt = target.GetType().GetEvent(name);
                if (evt != null)
                {
                    MethodInfo handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    evt.AddEventHandler(target, Delegate.CreateDelegate(evt.EventHandlerType, root, handler));
                    continue;
                }
                PropertyInfo property = target.GetType().GetProperty(name);
                Assign(target, property.PropertyType, v => property.SetValue(target, v), attribute.Value);
            }

            foreach (XElement child in xaml.Elements())
            {
                if (child.Name.LocalName.Contains("."))
                {
                    PropertyInfo property = target.GetType().GetProperty(child.Name.LocalName.Split('.')[1]);
                    object existing = property.GetValue(target);
                    foreach (XElement item in child.Elements())
                        Add(target, property, existing, Create(item, root, scope), item);
                }
                else
                {
                    ContentPropertyAttribute content = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
                    PropertyInfo property = target.GetType().GetProperty(content.Name);
                    Add(target, property, property.GetValue(target), Create(child, root, scope), child);
                }
            }
        }

        static void Add(object target, PropertyInfo property, object existing, object value, XElement xaml)
        {
            IDictionary dictionary = existing as IDictionary;
            IList list = existing as IList;
            if (dictionary != null)
                dictionary[(string)xaml.Attribute(XName.Get("Key", X))] = value;
            else if (list != null && !property.PropertyType.IsInstanceOfType(value))
                list.Add(value);
            else
                property.SetValue(target, value);
        }

        /// <summary>Sets a value given as text, a {Binding} or a {StaticResource}.</summary>
        static void Assign(object target, Type type, Action<object> set, string text)
        {
            // Only a bare path or Path= with nothing after it is read, one property deep, and the
            // value flows only from DataContext to the target; Silverlight also takes dotted
            // paths, Mode, Converter and ElementName, and writes two-way changes back. For
            // example, "{Binding Path=Title}" gives the path "Title", and "{Binding}" gives an
            // empty path, which binds the DataContext itself.
            if (text.StartsWith("{Binding", StringComparison.Ordinal))
            {
                string path = text.Substring("{Binding".Length).TrimEnd('}').Trim();
                if (path.StartsWith("Path=", StringComparison.Ordinal)) path = path.Substring(5);
                FrameworkElement element = (FrameworkElement)target;
                Action binding = () =>
                {
                    object source = element.DataContext;
                    if (source == null) return;
                    object value = path.Length == 0 ? source : source.GetType().GetProperty(path).GetValue(source);
                    set(Convert(value, type));
                };
                element.Bindings.Add(binding);
                binding();
            }
            else if (text.StartsWith("{StaticResource", StringComparison.Ordinal))
            {
                // The key is looked up only in the application's resources and then in Theme, not
                // in the Resources of enclosing elements as Silverlight does first; a key found in
                // neither throws KeyNotFoundException here, where Silverlight throws
                // XamlParseException.
                string key = text.Substring("{StaticResource".Length).TrimEnd('}').Trim();
                object value;
                if (!Application.Current.Resources.TryGetValue(key, out value)) value = Application.Theme[key];
                set(Convert(value, type));
            }
            else
                set(Convert(text, type));
        }

        internal static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            string text = value as string;
            if (type == typeof(string)) return value.ToString();
            if (text == null) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(double)) return text == "Auto" ? double.NaN : double.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (typeof(ImageSource).IsAssignableFrom(type)) return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            // Every brush written as text becomes a default SolidColorBrush and the colour is
            // ignored, while Silverlight parses the text into that colour.
            if (typeof(Brush).IsAssignableFrom(type)) return new SolidColorBrush();
            if (type == typeof(Thickness))
            {
                double[] n = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0], n[0], n[0], n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
            {
                if (text == "Auto") return new GridLength(1, GridUnitType.Auto);
                if (text.EndsWith("*", StringComparison.Ordinal))
                    return new GridLength(text.Length == 1 ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture), GridUnitType.Pixel);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
