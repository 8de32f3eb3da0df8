using Microsoft.Maui.Controls;
using Phone;
using Qing.Lang;
using SolriVex;
using SolriVex.Views;

namespace Tests;

/// <summary>Starts the app as the phone stand-in does and drives its pages as a user would.</summary>
public static class AppHost
{
    public static PhoneHost Handset
    {
        get
        {
            var phone = PhoneHost.Current;
            phone.Invoke(() =>
            {
                Env.ConsoleGUI = phone.Page;
                Env.LibCtx = phone.Page.LibCtx;
                Env.UsrCtx = phone.Page.UsrCtx;
            });
            return phone;
        }
    }

    public static MainPage Main => Handset.Page;

    public static T Find<T>(string name) where T : Element => Handset.Invoke(() => Main.FindByName<T>(name));

    /// <summary>The texts of the console's bubbles, code (1) and results (0).</summary>
    public static List<(int Tp, string Text)> Bubbles() => Handset.Invoke(() =>
        Find<StackLayout>("ConsoleView").Children.Cast<ConsoleItemView>().Select(c => (c.TP, c.lbl.Text)).ToList());

    /// <summary>Types each line and waits for its run; returns the bubbles they added and what was printed.</summary>
    public static (List<(int Tp, string Text)> Bubbles, string Printed) Type(params string[] lines)
    {
        var phone = Handset;
        var before = Bubbles().Count;
        var saved = Console.Out;
        var output = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(output));
        try
        {
            foreach (var line in lines) phone.Type(line);
            phone.WaitIdle();
        }
        finally
        {
            Console.SetOut(saved);
        }
        return (Bubbles().Skip(before).ToList(), output.ToString());
    }
}

public static class Ui
{
    /// <summary>Raises the tap of the view's first tap recognizer, as a finger would.</summary>
    public static void Tap(View view)
    {
        var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First();
        typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
            .Invoke(tap, new object[] { view, null });
    }

    public static Button ButtonOf(Layout layout, string text) => layout.GetVisualTreeDescendants().OfType<Button>().First(b => b.Text == text);
}
