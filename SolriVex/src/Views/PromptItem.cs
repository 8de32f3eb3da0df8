/*
 * Builds a tappable suggestion chip: a semi-transparent button inside a 30-high horizontal stack,
 * with clicks forwarded to OnClick.
 */
namespace SolriVex.Views;

//输入提示按钮
public class PromptItem : ContentView {
    /// <summary>
    /// Defaults to a no-op, so clicks before assignment do nothing.
    /// </summary>
    public EventHandler OnClick = (s, e) => { };

    public PromptItem(string text) {
        var btn = new Button { Text = text, Padding = new Thickness(5, 3), BackgroundColor = Color.Parse("#99FFFFFF"), TextColor = Color.Parse("#ff6633"), Margin = new Thickness(3, 1) };
        // OnClick is read at click time, so a handler assigned after construction still runs.
        btn.Clicked += (s, e) => {
            OnClick(s, e);
        };
        var layout = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 30 };
        layout.Children.Add(btn);
        Content = layout;
    }
}
