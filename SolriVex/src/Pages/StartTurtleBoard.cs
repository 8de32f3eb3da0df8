/*
 * Script-callable native that opens the turtle drawing page and returns true. It queues the page
 * push on the UI thread, then blocks the calling script thread until that push has finished.
 */
using Qing.Lang;

namespace SolriVex.Pages;
//脚本启动画板
internal class StartTurtleBoard : Native {
    public override string Name { get; set; } = "启动画板";
    public override string Desc { get; set; } = "无参，返回逻辑；启动小乌龟画板";

    public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null) {
        bool finish = false;
        MainThread.BeginInvokeOnMainThread(async () => {
            //打开画板页面
            await MainPage.Instance.Navigation.PushAsync(new TurtlePaintPage());
            finish = true;
        });
        // Polls every 50 ms until the UI-thread callback sets finish.
        while (!finish) {
            Thread.Sleep(50);
        }
        return new Expr(TP.Bool, true);
    }
}
