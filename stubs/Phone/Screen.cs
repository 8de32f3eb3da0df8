// Stand-in for the phone's screen: prints the console's bubbles and the pages pushed on standard output.
using Microsoft.Maui.Controls;
using SolriVex.Views;

namespace Phone;

static class Screen
{
    public static void Watch(PhoneHost host)
    {
        var console = host.Page.FindByName<StackLayout>("ConsoleView");
        console.ChildAdded += (s, e) =>
        {
            if (e.Element is not ConsoleItemView item) return;
            var mark = item.TP == 1 ? "> " : "< ";
            Console.WriteLine(mark + item.lbl.Text);
            var shown = item.lbl.Text;
            item.lbl.PropertyChanged += (s2, e2) =>
            {
                if (e2.PropertyName != nameof(Label.Text) || !item.lbl.Text.StartsWith(shown)) return;
                Console.WriteLine(mark + item.lbl.Text[(shown.Length + 1)..]);
                shown = item.lbl.Text;
            };
        };
        host.Shell.Navigated += (s, e) =>
        {
            var page = host.Shell.Navigation.NavigationStack.LastOrDefault();
            if (page != null) Console.WriteLine("[页面] " + page.GetType().Name + " " + page.Title);
        };
    }
}
