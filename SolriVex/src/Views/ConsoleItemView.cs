/*
 * Builds one chat-style message bubble for a console list. The message label sits in a two-column
 * grid: a tp of 0 puts it on the left with a blue tint, and any other tp puts it on the right with
 * a green tint. Only a tp of 1 adds a time heading above the bubble. AppendText later adds lines
 * to the same bubble.
 */
using Microsoft.Maui.Controls.Shapes;

namespace SolriVex.Views;

public class ConsoleItemView : ContentView
{
    public int TP
    {
        get;
        set;
    }
    public Label lbl
    {
        get;
        set;
    }

    public ConsoleItemView(string msg, int tp)
    {
        TP = tp;
        StackLayout stackLayout = new StackLayout()
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };
        this.Content = stackLayout;
        if (tp == 1)
        {
            stackLayout.Add(new Label()
            {
                Text = DateTime.Now.ToShortTimeString(),
                Margin = new Thickness(0, 15, 0, 10),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Colors.Black
            });

        }
        Grid grid = new Grid()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };
        // The 85/15 star widths split the row by proportion; for example, on a 400-unit-wide grid
        // the bubble column gets 340 and the empty column gets 60.
        if (tp == 0)
        {
            grid.ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition{Width=new GridLength(85,GridUnitType.Star)},
                new ColumnDefinition{Width=new GridLength(15,GridUnitType.Star)},
            };
        }
        else
        {
            grid.ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition{Width=new GridLength(15,GridUnitType.Star)},
                new ColumnDefinition{Width=new GridLength(85,GridUnitType.Star)},
            };
        }
        stackLayout.Add(grid);

        StackLayout stackLayout1 = new StackLayout()
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };
        if (tp == 0)
            grid.Add(stackLayout1, 0, 0);
        else
            grid.Add(stackLayout1, 1, 0);
        lbl = new Label()
        {
            Text = msg,
            TextColor = Colors.Black,
            Padding = new Thickness(8, 5),
            MinimumWidthRequest = 80,
            MaximumWidthRequest = 300,
            LineBreakMode = LineBreakMode.WordWrap,
        };
        if (tp == 0)
        {
            lbl.BackgroundColor = Color.Parse("#B2DFEE");
            lbl.Margin = new Thickness(5, 10, 0, 10);
            stackLayout1.Add(lbl);
            // The empty filler label comes after the bubble and expands to push it left. The early
            // return skips the shared add at the end, so the bubble is not added twice.
            stackLayout1.Add(new Label() { HorizontalOptions = LayoutOptions.FillAndExpand });
            return;
        }
        else
        {
            lbl.BackgroundColor = Color.Parse("#9BCD9B");
            lbl.Margin = new Thickness(0, 0, 5, 10);
            // Here the filler goes first, so the bubble added after it is pushed to the right
            // edge.
            stackLayout1.Add(new Label() { HorizontalOptions = LayoutOptions.FillAndExpand });
        }
        stackLayout1.Add(lbl);
    }

    public void AppendText(string text)
    {
        // Joins with a newline, so each call adds a line inside the same bubble. The label's
        // 300-unit width cap makes long lines wrap.
        lbl.Text = lbl.Text + "\n" + text;
    }
}
