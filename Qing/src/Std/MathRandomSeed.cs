/*
 * Replaces the static MathRandom.random generator with one seeded by the first argument and
 * returns true; further arguments are ignored, and a missing or non-integer first argument returns
 * an error expression.
 */
using Qing.Lang;

namespace Qing.Std
{
    class MathRandomSeed : Native
    {
        public override string Name { get; set; } = "随机数种子";
        public override string Desc { get; set; } = "参数1-数字，返回逻辑；传入1个整数作为随机数种子";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count > 0 && args[0].Tp == TP.Int)
            {
                MathRandom.random = new Random(args[0].Int());
                return new Expr(TP.Bool, true);
            }
            return Expr.Err("#数学库@随机数种子函数只接受整数类型的参数");
        }
    }
}
