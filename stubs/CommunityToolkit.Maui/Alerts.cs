// Stand-in for CommunityToolkit.Maui (no registry here serves it): only the members SolriVex calls.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }

    public enum StatusBarStyle { Default, LightContent, DarkContent }
}

namespace CommunityToolkit.Maui.Alerts
{
    /// <summary>A toast: shown here by printing its text on standard output.</summary>
    public class Toast
    {
        public string Text { get; private set; } = "";

        public static Toast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
        {
            return new Toast { Text = message };
        }

        public Task Show(CancellationToken token = default)
        {
            Console.WriteLine("[提示] " + Text);
            return Task.CompletedTask;
        }
    }
}
