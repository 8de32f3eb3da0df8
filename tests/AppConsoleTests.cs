/*
 * UI tests of the main page, driven as a user would: console runs, completion prompts, symbol
 * buttons, reset, tabs, the back button, the code editor and input prompts. Each control is read
 * or changed through Handset.Invoke, so it runs on the phone's main thread. Type returns the new
 * bubbles in pairs of code (1) and result (0).
 */
using Microsoft.Maui.Controls;
using SolriVex;
using SolriVex.Views;
using Xunit;
using static Tests.AppHost;

namespace Tests;

/// <summary>
/// The shared Env collection keeps xUnit from running these tests alongside the other Env classes,
/// which use the same page and the same static contexts.
/// </summary>
[Collection("Env")]
public class AppConsoleTests
{
    /// <summary>
    /// Fetched on each use. Going through Main also makes Handset point Env's contexts back at the
    /// page's.
    /// </summary>
    static Entry Line => Main.GetLineEntry();

    /// <summary>
    /// Clears the prompt row and sets the text with the cursor at its end. It then polls every 20
    /// ms, up to 100 times (about 2 s), for a first prompt, and waits another 100 ms for the rest.
    /// Finally it reads the text of the first Button in each PromptItem's layout.
    /// </summary>
    static List<string> PromptsAfterTyping(InputView input, string text, Layout prompt)
    {
        Handset.Invoke(() =>
        {
            prompt.Children.Clear();
            input.Text = text;
            input.CursorPosition = text.Length;
        });
        for (var i = 0; i < 100 && Handset.Invoke(() => prompt.Children.Count == 0); i++) Thread.Sleep(20);
        Thread.Sleep(100);
        return Handset.Invoke(() => prompt.Children.Cast<PromptItem>().Select(p => ((Button)((Layout)p.Content).Children[0]).Text).ToList());
    }

    [Fact]
    public void ConsoleShowsCodeResultsErrorsAndDisplayedText()
    {
        // Six bubbles come back. Text shown by @显示 and the value share one result bubble, joined
        // by a newline. The undefined call's error names it, and "1 +" fails citing the source
        // 标准输入.
        var (bubbles, _) = Type("@显示【“中途”】 1 + 1", "@没有【】", "1 +");
        Assert.Equal((1, "@显示【“中途”】 1 + 1"), bubbles[0]);
        Assert.Equal((0, "中途\n2"), bubbles[1]);
        Assert.Contains("@没有", bubbles[3].Text);
        Assert.Contains("标准输入", bubbles[5].Text);
    }

    [Fact]
    public void CompletionOffersWordsAndATapCompletesThem()
    {
        var prompt = Find<StackLayout>("Prompt");
        var offered = PromptsAfterTyping(Line, "#数", prompt);
        Assert.Contains("#数学库", offered);
        // A lone @ gives exactly 6 prompts in the console; the editor's prompt row below gives 9
        // for the same text.
        Assert.True(PromptsAfterTyping(Line, "@", prompt).Count == 6);
        // Only the word after the space is completed, which gives the keyword 如果.
        Assert.Contains("如果", PromptsAfterTyping(Line, "#如甲 如", prompt));
        PromptsAfterTyping(Line, "#数", prompt);
        Handset.Invoke(() => Ui.ButtonOf(prompt, "#数学库").SendClicked());
        Assert.Equal("#数学库", Handset.Invoke(() => Line.Text));
        var editor = Main.EditorBox;
        var editorPrompt = Handset.Invoke(() => editor.FindByName<StackLayout>("Prompt"));
        Assert.Equal(9, PromptsAfterTyping(Handset.Invoke(() => editor.FindByName<Editor>("CodeEditor")), "@", editorPrompt).Count);
        Handset.Invoke(() => Line.Text = "");
    }

    [Fact]
    public void SymbolButtonsInsertAtTheCursor()
    {
        // Cursor 3 sits just after @显示. The 【 】 button inserts both brackets there and leaves the
        // cursor at 4, between them.
        Handset.Invoke(() =>
        {
            Line.Text = "@显示";
            Line.CursorPosition = 3;
            Ui.ButtonOf(Find<StackLayout>("SymbolBox"), "【 】").SendClicked();
        });
        Handset.WaitIdle();
        Assert.Equal(("@显示【】", 4), Handset.Invoke(() => (Line.Text, Line.CursorPosition)));
        var editor = Handset.Invoke(() => Main.EditorBox.FindByName<Editor>("CodeEditor"));
        var symbols = Handset.Invoke(() => Main.EditorBox.FindByName<ScrollView>("SymbolBox").Content as Layout);
        Handset.Invoke(() =>
        {
            // Tab at cursor 2 turns "  a" into "    a" and moves the cursor to 4.
            editor.Text = "  a";
            editor.CursorPosition = 2;
            Ui.ButtonOf(symbols, "Tab").SendClicked();
        });
        Assert.Equal(("    a", 4), Handset.Invoke(() => (editor.Text, editor.CursorPosition)));
        Handset.Invoke(() =>
        {
            // 换行 at the end (5) adds a newline plus the four-space indent, so the cursor lands at
            // 5 + 1 + 4 = 10.
            editor.CursorPosition = 5;
            Ui.ButtonOf(symbols, "换行").SendClicked();
        });
        Assert.Equal(("    a\n    ", 10), Handset.Invoke(() => (editor.Text, editor.CursorPosition)));
        // One undo takes back the newline and the indent together.
        Handset.Invoke(() => Ui.ButtonOf(symbols, "撤销").SendClicked());
        Assert.Equal("    a", Handset.Invoke(() => editor.Text));
        Handset.Invoke(() => { Line.Text = ""; editor.Text = ""; });
    }

    [Fact]
    public void ResetTabsAndBack()
    {
        // The 20 ms timer keeps changing #重置前, so the reset below must also stop it and empty
        // Env.Timers.
        Type("#重置前 = 1 #t = @创建定时器【20，｛ #重置前 = #重置前 + 1 ｝】 #t@启动【】");
        Handset.Invoke(() => Find<ImageButton>("ResetBtn").SendClicked());
        Handset.WaitIdle();
        Assert.Empty(Bubbles());
        Assert.Empty(Qing.Lang.Env.Timers);
        var (bubbles, _) = Type("#重置前");
        Assert.Equal("空", bubbles[1].Text);

        var body = Find<StackLayout>("MainBox");
        Handset.Invoke(() => Ui.Tap(Find<StackLayout>("TabEditor")));
        // Each tab swaps which box is MainBox's second child.
        Assert.Same(Main.EditorBox, Handset.Invoke(() => body.Children[1]));
        Handset.Invoke(() => Ui.Tap(Find<StackLayout>("TabConsole")));
        Assert.Same(Find<StackLayout>("ConsoleBox"), Handset.Invoke(() => body.Children[1]));

        Thread.Sleep(1600);
        var saved = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            // The first back press is handled and shows the exit hint; a second press right after
            // is not handled.
            Assert.True(Handset.Invoke(() => Main.SendBackButtonPressed()));
            Assert.False(Handset.Invoke(() => Main.SendBackButtonPressed()));
        }
        finally
        {
            Console.SetOut(saved);
        }
        Assert.Contains("再按一次退出", output.ToString());
    }

    [Fact]
    public void EditorRunsClearsAndSaves()
    {
        var editor = Handset.Invoke(() => Main.EditorBox.FindByName<Editor>("CodeEditor"));
        var bar = Main.EditorBox.Content as Layout;
        Handset.Invoke(() => Ui.Tap(Find<StackLayout>("TabEditor")));
        // The squares are summed over 1, 2 and 3: 1 + 4 + 9 = 14.
        Handset.Invoke(() => editor.Text = "@平方 = @【#x】｛ 返回 #x * #x ｝\n#s = 0\n遍历【【1，2，3】，#i】｛ #s = #s + @平方【#i】 ｝\n#s");
        var before = Bubbles().Count;
        Handset.Invoke(() => Ui.ButtonOf(bar, "运行").SendClicked());
        Handset.WaitIdle();
        Assert.Same(Find<StackLayout>("ConsoleBox"), Handset.Invoke(() => Find<StackLayout>("MainBox").Children[1]));
        Assert.Equal("14", Bubbles()[^1].Text);
        // Running switches back to the console and adds only the code bubble and the result
        // bubble.
        Assert.Equal(before + 2, Bubbles().Count);

        Handset.Invoke(() => Ui.ButtonOf(bar, "清空").SendClicked());
        Assert.Equal("", Handset.Invoke(() => editor.Text));
        var saved = Console.Out;
        var output = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(output));
        try
        {
            // Running an empty editor is expected to print 请输入代码 instead of running anything.
            Handset.Invoke(() => Ui.ButtonOf(bar, "运行").SendClicked());
            Handset.Invoke(() => Ui.ButtonOf(bar, "保存").SendClicked());
            Assert.Equal(1, Handset.Invoke(() => Main.EditorBox.FindByName<StackLayout>("SaveBox").Scale));
            Handset.Invoke(() => Ui.ButtonOf(bar, "确认保存").SendClicked());
            Handset.WaitIdle();
            Handset.Invoke(() => Ui.ButtonOf(bar, "取消").SendClicked());
        }
        finally
        {
            Console.SetOut(saved);
        }
        Assert.Contains("请输入代码", output.ToString());
        Assert.Contains("请输入保存的文件名", output.ToString());

        var dir = Directory.CreateTempSubdirectory().FullName;
        Assert.True(G.SaveFile(dir, "a.qing", "#a = 1", CancellationToken.None).GetAwaiter().GetResult());
        Assert.Equal("#a = 1", File.ReadAllText(Path.Combine(dir, "a.qing")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void AskReturnsTheNextLineEntered()
    {
        var (bubbles, _) = Type("#名 = @获取输入【“名字？”】", "小青", "#名");
        // The line typed while @获取输入 waits is taken as the answer rather than run. It shows as a
        // code bubble and becomes #名's value.
        Assert.Equal(new[] { (1, "#名 = @获取输入【“名字？”】"), (0, "名字？"), (1, "小青"), (0, "小青"), (1, "#名"), (0, "小青") }, bubbles);
        var entry = Find<Microsoft.Maui.Controls.Entry>("LineEntry");
        var original = entry.TextColor;
        var colors = new List<(bool OnMainThread, Microsoft.Maui.Graphics.Color Color)>();
        entry.PropertyChanged += (s, e) => { if (e.PropertyName == "TextColor") colors.Add((Phone.PhoneHost.Current.IsMainThread, entry.TextColor)); };
        (bubbles, _) = Type("@获取输入【“密码？”，真】", "123");
        Assert.Equal(new[] { (true, Microsoft.Maui.Graphics.Colors.White), (true, original) }, colors);
        Assert.DoesNotContain((1, "123"), bubbles);
        Assert.Equal("密码？\n123", bubbles[^1].Text);
    }
}
