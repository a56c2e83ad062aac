// Stand-in for the Prism library, written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Prism.Mvvm
{
    /// <summary>
    /// AutoWireViewModel="True" sets the view's DataContext to its view model, built by the container:
    /// the one registered for the view, else <c>ViewModels.&lt;View&gt;ViewModel</c> in the view's assembly
    /// (the namespace with its "Views" part replaced by "ViewModels").
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireViewModelChanged));

        private static readonly Dictionary<Type, Type> Registered = new Dictionary<Type, Type>();

        internal static Func<Type, object> Resolver { get; set; }

        public static bool GetAutoWireViewModel(DependencyObject obj) => (bool)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool value) => obj.SetValue(AutoWireViewModelProperty, value);

        internal static void Register(Type viewType, Type viewModelType) => Registered[viewType] = viewModelType;

        internal static void Wire(FrameworkElement view)
        {
            if (Resolver == null)
                return;
            Type viewType = view.GetType();
            if (!Registered.TryGetValue(viewType, out Type viewModelType))
            {
                string ns = string.Join(".", viewType.Namespace.Split('.').Select(p => p == "Views" ? "ViewModels" : p));
                viewModelType = viewType.Assembly.GetType(ns + "." + viewType.Name + "ViewModel");
            }
            if (viewModelType != null)
                view.DataContext = Resolver(viewModelType);
        }

        private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && d is FrameworkElement view)
                Wire(view);
        }
    }
}
