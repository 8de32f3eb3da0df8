/*
 * Script native that prompts the user for a line of console input. It checks the prompt argument,
 * prints it, and enables the run button on the UI thread. It then blocks the script thread,
 * polling until other code clears G.ReadingInput and leaves text in G.CommandLineInput. In
 * password mode, the entry text turns white during the wait, its colour is restored afterward, and
 * the input is not echoed.
 */
using SolriVex.Views;
using Qing.Lang;

namespace SolriVex.QingExt;

internal class Ask: Native {
    public override string Name { get; set; } = "获取输入";
    public override string Desc { get; set; } = "参数1-字符串，可选参数2-逻辑，返回字符串；参数1是提示文本，会在控制台输出，然后获取用户输入，参数2为真是是密码模式";

    public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null) {
        if (args.Count == 0) {
            return Expr.Err("获取输入函数调用参数不足");
        }
        if (args[0].Tp != TP.Str) {
            return Expr.Err("获取输入函数提示文本必须为字符串");
        }
        Color lineEntryColorBeforePwd = null;
        if (args.Count > 1 && args[1].ToBool()) {
            lineEntryColorBeforePwd = MainPage.Instance.GetLineEntry().TextColor;
            MainThread.BeginInvokeOnMainThread(() => MainPage.Instance.GetLineEntry().TextColor = Colors.White);
        }
        //先打印提示文本
        MainPage.Instance.ConsoleShow(args[0].Str());
        G.ReadingInput = true;
        //等候输入
        MainThread.BeginInvokeOnMainThread(() => {
            MainPage.Instance.GetRunBtn().IsEnabled = true;
        });
        while (G.ReadingInput) {
            Thread.Sleep(50);
        }
        string rs = G.CommandLineInput;
        // Clearing the input prevents the next prompt from reading stale text.
        G.CommandLineInput = "";
        if (args.Count > 1 && args[1].ToBool()) {
            MainThread.BeginInvokeOnMainThread(() => MainPage.Instance.GetLineEntry().TextColor = lineEntryColorBeforePwd);
        } else {
            //回填进控制台
            MainPage.Instance.ConsoleShow(rs, 1);
        }
        return new Expr(TP.Str, rs);
    }
}
