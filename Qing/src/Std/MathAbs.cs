/*
 * Returns the absolute value of an integer or decimal argument and keeps its type, so -3 gives
 * integer 3 and -2.5 gives decimal 2.5. Any other type is an error.
 */
using Qing.Lang;

namespace Qing.Std
{
    class MathAbs : Native
    {
        public override string Name { get; set; } = "绝对值";
        public override string Desc { get; set; } = "参数1-数字，返回数字；返回参数1数字的绝对值";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count == 0) return Expr.Err("#数学库@绝对值函数参数不足");
            if (args[0].Tp == TP.Int) return new Expr(TP.Int, Math.Abs(args[0].Int()));
            else if (args[0].Tp == TP.Float) return new Expr(TP.Float, Math.Abs(args[0].Float()));
            return Expr.Err("#数学库@绝对值函数参数类型错误");
        }
    }
}
