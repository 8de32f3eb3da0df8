using Microsoft.Maui.Controls;
using Phone;
using Qing.Lang;
using SolriVex;
using SolriVex.Views;

namespace Tests;

/// <summary>Starts the app as the phone stand-in does and drives its pages as a user would.</summary>
public static class AppHost
{
    public static PhoneHost Phone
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

    public static MainPage Page => Phone.Page;

    public static T Find<T>(string name) where T : Element => Phone.Invoke(() => Page.FindByName<T>(name));

    /// <summary>The texts of the console's bubbles, code (1) and results (0).</summary>
    public static List<(int Tp, string Text)> Bubbles() => Phone.Invoke(() =>
        Find<StackLayout>("ConsoleView").Children.Cast<ConsoleItemView>().Select(c => (c.TP, c.lbl.Text)).ToList());

    /// <summary>Types each line and waits for its run; returns the bubbles they added and what was printed.</summary>
    public static (List<(int Tp, string Text)> Bubbles, string Printed) Type(params string[] lines)
    {
        var phone = Phone;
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
