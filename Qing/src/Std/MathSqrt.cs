/*
 * Returns the square root of a non-negative integer or decimal as a decimal, so 9 gives 3 and 2
 * gives about 1.414.
 */
using Qing.Lang;

namespace Qing.Std
{
    class MathSqrt : Native
    {
        public override string Name { get; set; } = "平方根";
        public override string Desc { get; set; } = "参数1-数字，返回数字；返回参数1数字开平方根的值";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count == 0) return Expr.Err("#数学库@平方根函数参数不足");
            // Negatives are rejected first because Math.Sqrt would return NaN, and NaN cannot be
            // cast to decimal.
            if (args[0].Tp == TP.Int && args[0].Int() < 0 || args[0].Tp == TP.Float && args[0].Float() < 0) return Expr.Err("#数学库@平方根函数参数错误");
            if (args[0].Tp == TP.Int)
                return new Expr(TP.Float, (decimal)Math.Sqrt(args[0].Int()));
            else if (args[0].Tp == TP.Float)
                return new Expr(TP.Float, (decimal)Math.Sqrt((double)args[0].Float()));
            return Expr.Err("#数学库@平方根函数参数错误");
        }
    }
}
