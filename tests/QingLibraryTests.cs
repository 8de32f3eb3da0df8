/*
 * Tests the standard and extension libraries with them loaded. It covers output without a console
 * page, files, JSON, array and string functions, binary values, math, time, timers, hash tables
 * and sets, buffered strings and sockets. Eval resets Env under Gate; tests that call Run several
 * times take Gate and call Reset themselves.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Qing.Lang;
using Xunit;
using static Tests.QingHost;

namespace Tests;

[Collection("Env")]
public class QingLibraryTests
{
    [Fact]
    public void DisplayWritesToStandardOutputWithoutConsole()
    {
        var saved = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            // Reset leaves Env.ConsoleGUI null. So @显示 writes its arguments, joined by a space, to
            // standard output and returns 空.
            Assert.Equal("空", Eval("@显示【“你好”，1】"));
            lock (Gate)
            {
                // The timer has a 20 ms interval and runs for 300 ms, yet the failing block's
                // error text must appear exactly once in the output.
                Run("#t = @创建定时器【20，｛ @没有【】 ｝，假】 #t@启动【】");
                Thread.Sleep(300);
                Env.ConsoleLog("记录");
            }
        }
        finally
        {
            Console.SetOut(saved);
        }
        Assert.Contains("你好 1", output.ToString());
        Assert.Single(output.ToString().Split("函数@没有未定义").Skip(1));
        Assert.Contains("记录", output.ToString());
    }

    [Fact]
    public void FilesAreMadeListedAndDeletedInAFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "qing-" + Guid.NewGuid().ToString("N")) + "/";
        var saved = Directory.GetCurrentDirectory();
        try
        {
            Assert.Equal("真", Eval($"@创建目录【“{dir}”】"));
            File.WriteAllText(dir + "a.txt", "x");
            Assert.Equal("真", Eval($"@切换目录【“{dir}”】"));
            // After 切换目录, an empty path lists the current folder and relative names resolve
            // against it.
            Assert.Equal("【“a.txt”】", Eval("@目录列表【“”】"));
            Assert.Equal(Path.GetFullPath(dir + "a.txt"), Eval("@文件绝对路径【“a.txt”】"));
            Assert.Equal("真", Eval($"@删除文件【“{dir}a.txt”】"));
            Assert.Equal("假", Eval($"@删除文件【“{dir}a.txt”】"));
            Assert.Equal("创建目录函数的参数必须是合法的目录路径", Eval("@创建目录【“x”】"));
        }
        finally
        {
            // The working folder is restored before the folder it was switched into is deleted.
            Directory.SetCurrentDirectory(saved);
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void JsonRoundTrips()
    {
        // Output uses ", " and ": " as separators. Commas and colons inside strings survive the
        // round trip.
        Assert.Equal("{\"a\": 1}", Eval("@转Json【@解析Json【“{\"a\": 1}”】】"));
        Assert.Equal("[1, \"b\\n\", true]", Eval("@转Json【【1，“b\\n”，真】】"));
        Assert.Equal("解析Json函数参数错误", Eval("@解析Json【1】"));
        Assert.Equal("[[1, 2], [], {\"a\": \"x,y:z\", \"b\": {\"c\": [3]}}]", Eval("@转Json【@解析Json【“ [[1, 2], [], {\"a\": \"x,y:z\", \"b\": {\"c\": [3]}}]”】】"));
        Assert.Equal("真", Eval("#a = 【“q\\\"x\\ny”，真，假，空】 @解析Json【@转Json【#a】】 == #a"));
    }

    [Theory]
    [InlineData("#a = 【1，2，3，4】 @取出【#a，1，2】 #a", "【1，4】")]
    [InlineData("@替换【“a-b-c”，“-”，“+”】", "a+b+c")]
    [InlineData("@分割【“a，b”，“，”】", "【“a”，“b”】")]
    [InlineData("@范围【1，9，4】", "【1，5，9】")]
    [InlineData("@查找【“abcabc”，“c”，2】", "5")]
    [InlineData("@裁切【“  a ”】", "a")]
    [InlineData("@切片【【1，2，3】，1，2】", "【2，3】")]
    [InlineData("@切片【“abc”，5】", "切片函数的范围参数越界")]
    [InlineData("@取出【1】", "取出函数参数不足")]
    [InlineData("@替换【【1，2，1，2】，【1，2】，【9】】", "【9，9】")]
    [InlineData("@替换【【1，1】，1，【2，3】】", "【2，3，2，3】")]
    [InlineData("@替换【“ab”，“”，“”】", "ab")]
    [InlineData("@范围【1，5，0】", "范围函数参数错误")]
    public void CollectionsChangeAndSearch(string code, string expected)
    {
        Assert.Equal(expected, Eval(code));
    }

    [Fact]
    public void BinaryValuesAreTakenAndSlicedAsBinary()
    {
        // Bin values print as two hex digits per byte. @取出 returns 02 03 and leaves 01 04 in #b.
        // @切片 copies, so slicing from 1 gives 04 and #b stays 0104.
        lock (Gate)
        {
            Reset();
            Env.UsrCtx.PutNow("#b", new Expr(TP.Bin, new byte[] { 1, 2, 3, 4 }));
            Assert.Equal("0203", Run("@取出【#b，1，2】").ToStr());
            Assert.Equal("0104", Run("#b").ToStr());
            Assert.Equal("04", Run("@切片【#b，1】").ToStr());
            Assert.Equal("0104", Run("@切片【#b，0，2】").ToStr());
        }
    }

    /// <summary>
    /// The sin case needs degrees: sin 90° + cos 0 = 2 passes, while radians would give about 1.89.
    /// Reseeding with 7 repeats the same random number.
    /// </summary>
    [Theory]
    [InlineData("#数学库@最大值【3，9.5，2】", "9.5")]
    [InlineData("#数学库@最小值【【3，9.5，2】】", "2")]
    [InlineData("#数学库@四舍五入【2.567，2】", "2.57")]
    [InlineData("#数学库@乘方【2，3】", "8")]
    [InlineData("#数学库@平方根【9】", "3")]
    [InlineData("#数学库@向上取整【1.2】 + #数学库@向下取整【1.8】", "3")]
    [InlineData("#数学库@随机数种子【7】 #a = #数学库@随机数【10】 #数学库@随机数种子【7】 #a == #数学库@随机数【10】", "真")]
    [InlineData("#数学库@sin【90】 + #数学库@cos【0】 > 1.99", "真")]
    [InlineData("#数学库@绝对值【】", "#数学库@绝对值函数参数不足")]
    [InlineData("#数学库@绝对值【“a”】", "#数学库@绝对值函数参数类型错误")]
    public void MathLibraryComputes(string code, string expected)
    {
        Assert.Equal(expected, Eval(code));
    }

    [Fact]
    public void TimeIsReadFormattedAndCreated()
    {
        Assert.Equal("2024-05-06", Eval("#时间@格式化【#时间@创建【“2024-05-06 10:00”】，“yyyy-MM-dd”】"));
        Assert.Equal(DateTime.Now.Year.ToString(), Eval("#时间@格式化【#时间@系统【】，“yyyy”】"));
        Assert.Equal("时间·格式化函数参数错误", Eval("#时间@格式化【1】"));
        Assert.Equal("时间·创建函数参数错误", Eval("#时间@创建【“不是日期”】"));
    }

    [Fact]
    public void TimerRunsItsBlockUntilStopped()
    {
        lock (Gate)
        {
            Reset();
            // After a second at 50 ms, the count only has to be above 0, not a set number of
            // ticks.
            Run("#k = 0 #t = @创建定时器【50，｛ #k = #k + 1 ｝】 #t@启动【】");
            Thread.Sleep(1000);
            Run("#t@停止【】");
            Assert.True(Run("#k").Int() > 0);
            Assert.Equal("50", Run("#t#间隔").ToStr());
            Assert.Equal("创建定时器的参数类型错误", Run("@创建定时器【“a”，1】").ToStr());
            ThreadPool.SetMinThreads(8, 8); // as on a phone, ticks need not wait for a free thread
            // Each 5 ms tick raises #在, spins 2000 loops, then lowers #在 again. #重叠 turns 真 only
            // if two ticks of this timer run at once, which must not happen.
            Run("#在 = 0 #重叠 = 假 #t = @创建定时器【5，｛ #在 = #在 + 1 如果【#在 > 1】｛ #重叠 = 真 ｝ #i = 0 循环【#i < 2000】｛ #i = #i + 1 ｝ #在 = #在 - 1 ｝】 #t@启动【】");
            Thread.Sleep(500);
            Run("#t@停止【】");
            Assert.Equal("假", Run("#重叠").ToStr());
        }
    }

    [Fact]
    public void HashMapSetsGetsAndRemoves()
    {
        // @设 on a key that is already there replaces its value. @删除 of a missing key changes
        // nothing, and @数量 is 0 after the removal.
        Assert.Equal("1", Eval("#m = @创建哈希表【】 #m@设【“k”，1】 #m@取【“k”】"));
        Assert.Equal("【【“k”，2】】", Eval("#m = @创建哈希表【【【“k”，1】】】 #m@设【“k”，2】 #m@删除【“x”】 #m@转数组【】"));
        Assert.Equal("0", Eval("#m = @创建哈希表【】 #m@设【1，1】 #m@删除【1】 #m@包含【1】 #m@数量【】"));
        Assert.Equal("哈希表@设 函数需要至少2个参数", Eval("#m = @创建哈希表【】 #m@设【1】"));
    }

    [Fact]
    public void HashSetKeepsDistinctValues()
    {
        // Duplicates in the starting array collapse to a single 1.
        Assert.Equal("【1，“a”】", Eval("#s = @创建哈希集【【1，1】】 #s@添加【“a”】 #s@转数组【】"));
        Assert.Equal("假", Eval("#s = @创建哈希集【】 #s@添加【1】 #s@删除【1】 #s@包含【1】"));
        Assert.Equal("哈希表@包含 函数需要至少1个参数", Eval("#s = @创建哈希集【】 #s@删除【】"));
    }

    [Fact]
    public void BufferedStringEdits()
    {
        Assert.Equal("axb", Eval("#t = @创建缓冲字符串【】 #t@追加【“ab”】 #t@插入【1，“x”】 #t@转字符串【】"));
        // @移除【1】 drops everything from index 1 on, so "abc" becomes "a".
        Assert.Equal("a", Eval("#t = @创建缓冲字符串【】 #t@追加【“abc”】 #t@移除【1】 #t@转字符串【】"));
        // Inserting at 3 into an empty buffer is out of range.
        Assert.Equal("缓冲字符串@插入 方法的位置参数越界", Eval("#t = @创建缓冲字符串【】 #t@插入【3，“x”】"));
    }

    [Fact]
    public void SocketServerAnswersAClient()
    {
        // Port 0 lets the system pick a free port. The probe is stopped so the Qing server can
        // bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        lock (Gate)
        {
            Reset();
            Run($"#服 = @创建套接字【】 #服@绑定【“127.0.0.1:{port}”】 #服@监听【】");
            // The handler echoes back what it receives, then closes the connection.
            Run("#服@处理连接 = @【#连】｛ #连@发送【#连@接收【】】 #连@关闭【】 ｝");
            // @启动 runs on a pool task so this thread can act as the client; @停止 later returns 真.
            var server = Task.Run(() => Run("#服@启动【】"));
            Run($"#客 = @创建套接字【“tcp”】 #客@连接【“127.0.0.1:{port}”】 #客@发送【“你好”】");
            var answer = Run("#客@接收【】");
            Assert.Equal("你好", Encoding.UTF8.GetString(answer.Bin()));
            Assert.Equal("真", Run("#服@停止【】").ToStr());
            Assert.Contains("套接字绑定端口失败", Run("#服@绑定【“x”】").ToStr());
            Run("#客@关闭【】 #服@关闭【】");
            Run($"#收 = @创建套接字【“udp”】 #收@绑定【“127.0.0.1:{port}”】 #发 = @创建套接字【“udp”】 #发@连接【“127.0.0.1:{port}”】 #发@发送【“嗨”】");
            Assert.Equal("嗨", Encoding.UTF8.GetString(Run("#收@接收【】").Bin()));
            Run("#收@关闭【】 #发@关闭【】");
        }
    }
}
