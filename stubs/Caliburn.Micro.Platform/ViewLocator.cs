// Stand-in for Caliburn.Micro's WPF part (Caliburn.Micro.Platform): the view locator, which finds a
// view model's view type by naming rules, creates the view and returns it; a model that already has a
// view (other than a window) gets that view back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    public static class ViewLocator
    {
        const string ModelSuffix = "ViewModel";

        static readonly List<Assembly> assemblies = new List<Assembly>();
        static readonly List<string[]> mappings = new List<string[]>();
        static readonly Dictionary<Type, Type> viewTypes = new Dictionary<Type, Type>();

        // Creates the view of a located view type; the program replaces it with its own.
        public static Func<Type, UIElement> GetOrCreateViewType { get; set; } = CreateView;

        internal static void SetAssemblies(IEnumerable<Assembly> source)
        {
            lock (viewTypes)
            {
                assemblies.Clear();
                assemblies.AddRange(source.Where(a => a != null).Distinct());
                viewTypes.Clear();
            }
        }

        // A model in sourceNamespace (or below it) also looks for its view in targetNamespace (or the
        // same sub-namespace below it), named as the model less "ViewModel", plus viewSuffix.
        public static void AddSubNamespaceMapping(string sourceNamespace, string targetNamespace, string viewSuffix = "View")
        {
            lock (viewTypes)
            {
                mappings.Add(new[] { sourceNamespace, targetNamespace, viewSuffix });
                viewTypes.Clear();
            }
        }

        public static void InitializeComponent(object element)
        {
            element?.GetType()
                .GetMethod("InitializeComponent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(element, null);
        }

        public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            if (model is UIElement element)
                return element;
            if (model is IViewAware viewAware && viewAware.GetView(context) is UIElement attached && !(attached is Window))
                return attached;
            var modelType = model?.GetType();
            var viewType = modelType == null ? null : FindViewType(modelType);
            if (viewType == null)
                return new TextBlock { Text = "Cannot find view for " + modelType + "." };
            return GetOrCreateViewType(viewType);
        }

        static UIElement CreateView(Type viewType)
        {
            var view = Activator.CreateInstance(viewType) as UIElement;
            if (view == null)
                return new TextBlock { Text = "Cannot create view " + viewType + "." };
            InitializeComponent(view);
            return view;
        }

        static Type FindViewType(Type modelType)
        {
            lock (viewTypes)
            {
                if (viewTypes.TryGetValue(modelType, out var known))
                    return known;
                var search = assemblies.Contains(modelType.Assembly) ? assemblies : assemblies.Concat(new[] { modelType.Assembly }).ToList();
                var found = ViewNames(modelType).Distinct()
                    .Select(name => search.Select(a => a.GetType(name)).FirstOrDefault(t => t != null))
                    .FirstOrDefault(t => t != null);
                viewTypes[modelType] = found;
                return found;
            }
        }

        // Candidate view type names, best first: the model's own name with "ViewModels" -> "Views" in
        // its namespace and "ViewModel" -> "View" at the end of its name, then each sub-namespace mapping.
        static IEnumerable<string> ViewNames(Type modelType)
        {
            // A generic model is named without its arity: Popup`1 looks for PopupView.
            var name = modelType.Name.Split('`')[0];
            if (!name.EndsWith(ModelSuffix, StringComparison.Ordinal))
                yield break;
            var baseName = name.Substring(0, name.Length - ModelSuffix.Length);
            var ns = modelType.Namespace ?? "";

            var viewNs = string.Join(".", ns.Split('.').Select(part => part == "ViewModels" ? "Views" : part));
            yield return Qualify(viewNs, baseName + "View");

            foreach (var mapping in mappings.ToList())
            {
                var source = mapping[0];
                if (ns == source || ns.StartsWith(source + ".", StringComparison.Ordinal))
                    yield return Qualify(mapping[1] + ns.Substring(source.Length), baseName + mapping[2]);
            }
        }

        static string Qualify(string ns, string name) => ns.Length == 0 ? name : ns + "." + name;
    }
}
