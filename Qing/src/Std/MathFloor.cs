/*
 * Rounds a decimal argument down to an integer, so 2.9 gives 2 and -2.1 gives -3. Integer
 * arguments are rejected with an error rather than passed through.
 */
using Qing.Lang;

namespace Qing.Std
{
    class MathFloor : Native
    {
        public override string Name { get; set; } = "向下取整";
        public override string Desc { get; set; } = "参数1-小数，返回整数；返回参数1数字向下取整的整数";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count == 0) return Expr.Err("#数学库@向下取整函数参数不足");
            if (args[0].Tp == TP.Float)
                return new Expr(TP.Int, (int)Math.Floor(args[0].Float()));
            return Expr.Err("#数学库@向下取整函数参数错误");
        }
    }
}
