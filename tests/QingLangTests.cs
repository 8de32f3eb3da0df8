/*
 * Tests the language core through QingHost, mostly with the library left out. It covers operators,
 * arrays, functions, closures, loops and branches, copying on assignment, errors as values, tag
 * parsing, parse error messages and two Parser helpers.
 */
using Qing.Lang;
using Xunit;
using static Tests.QingHost;

namespace Tests;

[Collection("Env")]
public class QingLangTests
{
    /// <summary>
    /// Division keeps a fraction only when needed (7 / 2 = 3.5, 6 / 2 = 3). The last case works out
    /// as -2 + 5 % 3 = -2 + 2 = 0.
    /// </summary>
    [Theory]
    [InlineData("1 + 2 * 3", "7")]
    [InlineData("（1 + 2）* 3", "9")]
    [InlineData("7 / 2", "3.5")]
    [InlineData("6 / 2", "3")]
    [InlineData("2 ^ 10", "1024")]
    [InlineData("“共” + 3 + “个”", "共3个")]
    [InlineData("3 > 2 且 非 假", "真")]
    [InlineData("1 == 1.0", "真")]
    [InlineData("-2 + 5 % 3", "0")]
    public void OperatorsFollowPrecedenceAndKinds(string code, string expected)
    {
        Assert.Equal(expected, Eval(code, false));
    }

    [Fact]
    public void ArraysFunctionsClosuresAndControlFlowRun()
    {
        Assert.Equal("【1，“b”，真】", Eval("#a = 【1，“b”，真】 #a", false));
        Assert.Equal("5", Eval("@加 = @【#x，#y】｛ 返回 #x + #y ｝ @加【2，3】", false));
        // #c：0 makes #c local to each @计数 call. The returned function keeps that #c, so two calls
        // leave 2.
        Assert.Equal("2", Eval("@计数 = @【】｛ #c：0 返回 @【】｛ #c = #c + 1 ｝ ｝ @下一个 = @计数【】 @下一个【】 @下一个【】", false));
        Assert.Equal("6", Eval("#s = 0 遍历【【1，2，3】，#i】｛ #s = #s + #i ｝ #s", false));
        Assert.Equal("5", Eval("#n = 0 循环【#n < 5】｛ #n = #n + 1 ｝ #n", false));
        Assert.Equal("等", Eval("如果【1 > 2】｛ “大” ｝ 否则如果【1 == 1】｛ “等” ｝ 否则｛ “小” ｝", false));
        Assert.Equal("小", Eval("如果【1 > 2】｛ “大” ｝ 否则｛ “小” ｝", false));
    }

    [Fact]
    public void AssignmentCopiesAndLiteralsStayFresh()
    {
        Assert.Equal("1", Eval("#x = 1 #y = #x #y = 5 #x", false));
        // This case needs the library for @取出, which removes the item from the array it is given.
        // The answer xx shows the literal array is made new on each pass.
        Assert.Equal("xx", Eval("#r = “” #n = 0 循环【#n < 2】｛ #r = #r + @取出【【“x”，“y”】，0】 #n = #n + 1 ｝ #r"));
        Assert.Equal("空", Eval("#没有赋值", false));
    }

    [Fact]
    public void ErrorsAreValuesThatStopCalls()
    {
        // Runs against the shared Env directly, so it holds Gate, as Eval does.
        lock (QingHost.Gate)
        {
            Reset(false);
            var err = Run("@没有【1】");
            Assert.Equal(TP.Err, err.Tp);
            Assert.Contains("@没有", err.ToStr());
            // An error passed as an argument stops the call before its body runs, so #跑 stays 假.
            var passed = Run("#跑 = 假 @加 = @【#x，#y】｛ #跑 = 真 返回 #x + #y ｝ @加【1，@没有【】】");
            Assert.Equal(TP.Err, passed.Tp);
            Assert.Contains("@没有", passed.ToStr());
            Assert.Equal("假", Run("#跑").ToStr());
            Assert.Equal(TP.Err, Run("1 / 0").Tp);
            Assert.Equal(TP.Err, Run("“a” * 2").Tp);
        }
    }

    [Fact]
    public void TagsParseIntoNameAttributesAndChildren()
    {
        // The tag evaluates to a Tag. Its one attribute is kept as an = expression over #标题, its
        // children form a Sub, and the self-closing child has None for children.
        var e = new Parser().Parse("<窗口 #标题=“你好”><标签 #文本=“hi”/></窗口>", new Ctx(), "标准输入")[0].Eval(new Ctx());
        Assert.Equal(TP.Tag, e.Tp);
        var tag = e.Tag();
        Assert.Equal("窗口", tag.Name.Str());
        var attr = Assert.Single(tag.Attrs);
        Assert.Equal("=", attr.Str());
        Assert.Equal("#标题", attr.List[0].Str());
        Assert.Equal(TP.Sub, tag.Children.Tp);
        Assert.Equal(TP.Tag, Assert.Single(tag.Children.List).Tp);
        Assert.Equal(TP.None, tag.Children.List[0].Tag().Children.Tp);
    }

    [Theory]
    [InlineData("@【#a】｛ #a")]
    [InlineData("#a = 【1，2")]
    [InlineData("“没有结尾")]
    [InlineData("<窗口></面板>")]
    public void ParseErrorsNamePathAndLine(string code)
    {
        var ex = Assert.ThrowsAny<Exception>(() => new Parser().Parse(code, new Ctx(), "标准输入"));
        Assert.Contains("标准输入", ex.Message);
        Assert.Contains("1", ex.Message);
    }

    [Fact]
    public void NumberAndEscapeHelpers()
    {
        // IsNumberStr gives 0 for an integer, 1 for a decimal and -1 for anything else.
        Assert.Equal(0, Parser.IsNumberStr("12"));
        Assert.Equal(1, Parser.IsNumberStr("1.5"));
        Assert.Equal(-1, Parser.IsNumberStr("1a"));
        Assert.Equal("a\\\"b\\n", Parser.FormStr("a\"b\n"));
    }
}
