using Qing.Ext;
using Qing.Lang;
using Qing.Std;

namespace Tests;

/// <summary>Contexts made as the app makes them; each line is parsed and evaluated in the user's context.</summary>
public static class QingHost
{
    public static readonly object Gate = new();

    public static void Reset(bool withLibrary = true)
    {
        Env.ConsoleGUI = null;
        Env.LibCtx = new Ctx(CtxTp.Basic);
        if (withLibrary)
        {
            StdInit.InitStd(Env.LibCtx);
            ExtInit.InitExt(Env.LibCtx);
        }
        Env.UsrCtx = new Ctx(Env.LibCtx, CtxTp.Basic);
    }

    public static Expr Run(string code) => Expr.EvalExprs(new Parser().Parse(code, Env.UsrCtx, "标准输入"), Env.UsrCtx);

    /// <summary>Runs the lines in fresh contexts; tests that share Env take this lock.</summary>
    public static string Eval(string code, bool withLibrary = true)
    {
        lock (Gate)
        {
            Reset(withLibrary);
            return Run(code).ToStr();
        }
    }
}
