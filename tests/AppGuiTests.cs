/*
 * Tests the GUI library from typed code. A window tag opens a QBasePage whose button runs its
 * command, and each control tag builds a MAUI control whose members and change commands work. Read
 * fetches a variable from the page's user context on the main thread.
 */
using Microsoft.Maui.Controls;
using SolriVex.GUI;
using Xunit;
using static Tests.AppHost;

namespace Tests;

[Collection("Env")]
public class AppGuiTests
{
    static Qing.Lang.Expr Read(string name) => Handset.Invoke(() => Main.UsrCtx.Get(name));

    [Fact]
    public void WindowWithAButtonShowsAndRunsItsCommand()
    {
        // #名=“#b” stores the button in #b. Bubbles 3 and 5 are the results of the second and third
        // lines.
        var (bubbles, printed) = Type("#w = @显示窗口【<窗口 #标题=“演示”><按钮 #名=“#b” #文本=“点我” @命令=@【】｛ @显示【“点了”】 ｝/></窗口>】", "#w#标题", "#b#文本");
        Assert.Equal("演示", bubbles[3].Text);
        Assert.Equal("点我", bubbles[5].Text);
        Assert.Contains("[页面] QBasePage", printed);
        var button = (Button)Read("#b").Obj().Raw;
        var before = Bubbles().Count;
        Handset.Invoke(() => button.SendClicked());
        Handset.WaitIdle();
        // Shown text can share a bubble with other lines joined by newlines, so only the last line
        // is compared.
        Assert.Equal("点了", Bubbles()[^1].Text.Split('\n')[^1]);
        Handset.Invoke(() => Main.Navigation.PopAsync());
    }

    [Fact]
    public void TagsBuildControlsWhoseMembersAndCommandsWork()
    {
        // The column gets 14 direct children. The row's two buttons count toward the row, not the
        // column.
        var (bubbles, _) = Type(
            "#g = @生成图形【<列面板 #名=“#列” #间隔=5><标签 #名=“#签” #类=｛ #文本 = “乙” #字号 = 30 ｝/><复选框 #名=“#复” @变更命令=@【#v】｛ #复值 = #v ｝/>" +
            "<开关按钮 #名=“#开” @变更命令=@【#v】｛ #开值 = #v ｝/><下拉框 #名=“#下” #列表=【“a”，“b”】 @变更命令=@【#i，#s】｛ #下值 = #s ｝/>" +
            "<单选框 #名=“#单” #组名=“组” @变更命令=@【#v】｛ #单值 = #v ｝/><面板 #名=“#面” #宽=50 @点击命令=@【】｛ #点 = 真 ｝/>" +
            "<行面板 #名=“#行”><按钮/><按钮/></行面板><滚动面板 #名=“#滚”><标签/></滚动面板><输入框 #文本=“x”/><文本框/><图片 #名=“#图”/><日期选择器/>" +
            "<时间选择器/><列表框 #名=“#框” #列表=【“p”，“q”】 @变更命令=@【#v】｛ #框值 = #v ｝/></列面板>】",
            "#复#选中 = 真", "#开#选中 = 真", "#下#选中序号 = 1", "#单#选中 = 真", "#框#选中项 = “q”",
            "【#签#文本，#签#字号，#列#间隔，#复值，#开值，#下值，#单值，#框值，#单#组名，#面#宽】");
        // Each assignment fires its change command. The drop-down passes #i and #s, so index 1
        // gives “b”.
        Assert.Equal("【“乙”，30，5，真，真，“b”，真，“q”，“组”，50】", bubbles[^1].Text);
        var column = (StackLayout)Read("#列").Obj().Raw;
        Assert.Equal(14, Handset.Invoke(() => column.Children.Count));
        Assert.Equal(2, Handset.Invoke(() => ((StackLayout)Read("#行").Obj().Raw).Children.Count));
        Assert.Equal(StackOrientation.Horizontal, Handset.Invoke(() => ((StackLayout)Read("#行").Obj().Raw).Orientation));
        Assert.IsType<Label>(Handset.Invoke(() => ((ScrollView)Read("#滚").Obj().Raw).Content));
        Handset.Invoke(() => Ui.Tap((View)Read("#面").Obj().Raw));
        Assert.Equal("真", Type("#点").Bubbles[^1].Text);
        // Setting #类 again with only #文本 updates the text. Colors and the image source that were
        // never set read as 空.
        Assert.Equal("【“丙”，空，空，空】", Type("#签#类 = ｛ #文本 = “丙” ｝", "【#签#文本，#签#前景色，#单#前景色，#图#源】").Bubbles[^1].Text);
    }
}
