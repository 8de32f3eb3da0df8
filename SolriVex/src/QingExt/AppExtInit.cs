/*
 * Registers the app's script natives in a context, each keyed as "@" plus its Name.
 */
using SolriVex.Pages;
using Qing.Lang;

namespace SolriVex.QingExt;

//初始化app的扩展，总入口
public class AppExtInit {
    public static void InitExt(Ctx ctx) {
        //创建app中要用到的脚本扩展
        var ask = new Ask();
        ctx.PutNow("@" + ask.Name, new Expr(ask));
        var startBoard = new StartTurtleBoard();
        ctx.PutNow("@" + startBoard.Name, new Expr(startBoard));
    }
}
