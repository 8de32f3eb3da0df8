/*
 * Three typed lines run in the page's contexts, with the math library available. The empty fourth
 * line adds no bubbles but prints 请输入代码.
 */
using Xunit;
using static Tests.AppHost;

namespace Tests;

[Collection("Env")]
public class AppStartTests
{
    [Fact]
    public void ConsoleRunsTypedCodeWithTheLibraryBuilt()
    {
        var (bubbles, printed) = Type("#a = 2", "#a * 21", "#数学库@乘方【2，3】", "");
        Assert.Equal(new[] { (1, "#a = 2"), (0, "2"), (1, "#a * 21"), (0, "42"), (1, "#数学库@乘方【2，3】"), (0, "8") }, bubbles);
        Assert.Contains("请输入代码", printed);
    }
}
