/*
 * Computes the tangent of an angle given in degrees by converting it to radians and casting the
 * double result to decimal. For example, 45 degrees gives a value close to 1 but not necessarily
 * exactly 1.
 */
using Qing.Lang;

namespace Qing.Std
{
    class MathTan : Native
    {
        public override string Name { get; set; } = "tan";
        public override string Desc { get; set; } = "参数1-整数|小数，返回小数；传入角度，计算tan值";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count == 0) return Expr.Err("#数学库@tan函数参数不足");
            if (args[0].Tp == TP.Int)
                return new Expr(TP.Float, (decimal)Math.Tan(args[0].Int() * Math.PI / 180));
            else if (args[0].Tp == TP.Float)
                return new Expr(TP.Float, (decimal)Math.Tan((double)args[0].Float() * Math.PI / 180));
            return Expr.Err("#数学库@tan函数参数错误");
        }
    }
}
