/*
 * Draws random numbers from one shared generator. One integer N gives 0 to N-1, one decimal N
 * gives a value in [0, N), two integers a and b give a to b-1, and any other call gives a
 * non-negative integer.
 */
using Qing.Lang;

namespace Qing.Std
{
    class MathRandom : Native
    {
        public override string Name { get; set; } = "随机数";
        public override string Desc { get; set; } = "可选参数1-数字，可选参数2-数字，返回数字；传入1个整数或小数N时，返回0到N的随机数；传入2个整数时，返回两个整数之间的随机数";
        /// <summary>
        /// All calls share this generator, which is seeded from the current millisecond (0 to 999).
        /// </summary>
        public static Random random = new Random(DateTime.Now.Millisecond);
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            // Because && binds tighter than ||, this rejects a negative single integer or a first
            // integer above the second, which are the inputs for which Random.Next throws.
            if (args.Count == 1 && args[0].Tp == TP.Int && args[0].Int() < 0 || args.Count == 2 && args[0].Tp == TP.Int && args[1].Tp == TP.Int && args[0].Int() > args[1].Int())
                return Expr.Err("#数学库@随机数函数参数错误");
            if (args.Count == 1)
            {
                if (args[0].Tp == TP.Int)
                    return new Expr(TP.Int, random.Next(args[0].Int()));
                else if (args[0].Tp == TP.Float)
                    return new Expr(TP.Float, (decimal)random.NextDouble() * args[0].Float());
            }
            else if (args.Count == 2 && args[0].Tp == TP.Int && args[1].Tp == TP.Int)
            {
                return new Expr(TP.Int, random.Next(args[0].Int(), args[1].Int()));
            }
            return new Expr(TP.Int, random.Next());
        }
    }
}
