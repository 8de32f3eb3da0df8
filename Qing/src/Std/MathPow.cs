/*
 * Exposes exponentiation to scripts. After checking that at least two arguments are present, it
 * passes the whole argument list, extra arguments included, to Op.Power.
 */
using Qing.Lang;

namespace Qing.Std
{
    class MathPow : Native
    {
        public override string Name { get; set; } = "乘方";
        public override string Desc { get; set; } = "参数1-数字，参数2-数字，返回数字；返回参数1数字的参数2数字的幂";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count < 2) return Expr.Err("#数学库@乘方函数参数不足");
            return Op.Power(args, ctx);
        }
    }
}
