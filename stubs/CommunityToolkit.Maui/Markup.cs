// Stand-in for CommunityToolkit.Maui and its Markup package (no registry here serves them): only the members SolriVex calls.
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Layouts;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui.Markup
{
    /// <summary>Sets the AbsoluteLayout and FlexLayout values of a view.</summary>
    public static class ElementExtensions
    {
        public static T LayoutFlags<T>(this T view, AbsoluteLayoutFlags flags) where T : BindableObject
        {
            AbsoluteLayout.SetLayoutFlags(view, flags);
            return view;
        }

        // -1 is AbsoluteLayout.AutoSize: without a size the view keeps its own.
        public static T LayoutBounds<T>(this T view, double x, double y, double width = -1, double height = -1) where T : BindableObject
        {
            AbsoluteLayout.SetLayoutBounds(view, new Rect(x, y, width, height));
            return view;
        }

        public static T Basis<T>(this T view, float length, bool isRelative = false) where T : BindableObject
        {
            FlexLayout.SetBasis(view, new FlexBasis(length, isRelative));
            return view;
        }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>The status bar's colour and style; the phone's status bar is not drawn here.</summary>
    public class StatusBarBehavior : Behavior<Page>
    {
        public Color StatusBarColor { get; set; }
        public StatusBarStyle StatusBarStyle { get; set; }
    }
}

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}
