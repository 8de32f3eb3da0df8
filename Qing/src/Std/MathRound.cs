/*
 * Rounds a decimal argument. On its own it becomes an integer; with an integer second argument it
 * keeps that many decimal places and stays a decimal.
 */
using Qing.Lang;

namespace Qing.Std
{
    class MathRound : Native
    {
        public override string Name { get; set; } = "四舍五入";
        public override string Desc { get; set; } = "参数1-小数，返回整数；返回参数1数字四舍五入的整数";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count == 0) return Expr.Err("#数学库@四舍五入函数参数不足");
            if (args[0].Tp == TP.Float)
                if (args.Count == 1) return new Expr(TP.Int, (int)Math.Round(args[0].Float()));
                else if (args.Count > 1 && args[1].Tp == TP.Int)
                    return new Expr(TP.Float, Math.Round(args[0].Float(), args[1].Int()));
            return Expr.Err("#数学库@四舍五入函数参数错误");
        }
    }
}
