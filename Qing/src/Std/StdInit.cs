/*
 * Registers the built-in native functions in a context: general ones under their names prefixed
 * with @, and the math and time functions grouped into two objects stored as #数学库 and #时间. Show,
 * one of those natives, joins its arguments with spaces and sends the text to the console page or
 * to standard output.
 */
using Qing.Lang;

namespace Qing.Std
{
    /// <summary>显示函数：在控制台页面显示参数，没有控制台时写到标准输出</summary>
    class Show : Native
    {
        public override string Name { get; set; } = "显示";
        public override string Desc { get; set; } = "不定参数-任意，返回空；在控制台显示参数";

        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            var text = string.Join(" ", args.Select(a => a.ToStr()));
            // ConsoleShow is bound at run time through dynamic, so a console object without that
            // method fails only when text is shown.
            if (Env.ConsoleGUI != null) ((dynamic)Env.ConsoleGUI).ConsoleShow(text, 0);
            else System.Console.WriteLine(text);
            return new Expr();
        }
    }

    public class StdInit
    {
        static void Put(Ctx ctx, Native n, string name = null)
        {
            // An explicit name overrides the native's own Name; either way the key gets the @
            // prefix.
            ctx.PutNow("@" + (name ?? n.Name), new Expr(n));
        }

        public static void InitStd(Ctx ctx)
        {
            foreach (var n in new Native[] { new Show(), new DeleteFile(), new Fabs(), new Fcd(), new Fdir(), new Fls(),
                new ParseJson(), new ToJson(), new Take(), new TakeSub(), new Replace(), new Find(), new Split(), new Trim(), new Range() })
            {
                Put(ctx, n);
            }
            var math = new Obj();
            foreach (var n in new Native[] { new MathAbs(), new MathCeil(), new MathFloor(), new MathRound(), new MathMax(), new MathMin(),
                new MathPow(), new MathSqrt(), new MathRandom(), new MathRandomSeed(), new MathSin(), new MathCos(), new MathTan() })
            {
                Put(math, n);
            }
            ctx.PutNow("#数学库", new Expr(TP.Obj, math));
            var time = new Obj();
            // The current-time native is stored as @系统 rather than under its own Name.
            Put(time, new DateNow(), "系统");
            Put(time, new DateFormat());
            Put(time, new DateCreate());
            ctx.PutNow("#时间", new Expr(TP.Obj, time));
        }
    }
}
