/*
 * Finds the largest number, either among the elements of an array passed first or among all the
 * arguments, and returns a copy of that element, so an integer stays an integer and a decimal
 * stays a decimal. Both paths keep the running maximum as a decimal together with its index mi,
 * and they stop with an error at the first non-numeric value.
 */
using Qing.Lang;

namespace Qing.Std
{
    class MathMax : Native
    {
        public override string Name { get; set; } = "最大值";
        public override string Desc { get; set; } = "不定参数-数字，返回数字；传入任意个数的数字，返回其中的最大值";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count == 0) return Expr.Err("#数学库@最大值函数参数不足");
            var i = 0;
            var mi = 0;
            // Starting at the smallest decimal means the first element normally sets max, and
            // because mi starts at 0 the first element is returned if nothing beats it.
            var max = decimal.MinValue;
            // When the first argument is an array, any later arguments are ignored.
            if (args.Count > 0 && args[0].Tp == TP.Arr)
            {
                if (args[0].List.Count == 0) return Expr.Err("#数学库@最大值函数参数不足");
                var e0 = args[0].List;
                for (; i < args[0].List.Count; i++)
                {
                    if (e0[i].Tp != TP.Int && e0[i].Tp != TP.Float)
                    {
                        return Expr.Err("#数学库@最大值函数参数类型错误");
                    }
                    if (e0[i].Tp == TP.Int)
                    {
                        if (e0[i].Int() > max)
                        {
                            max = e0[i].Int();
                            mi = i;
                        }
                    }
                    else if (e0[i].Tp == TP.Float)
                    {
                        if (e0[i].Float() > max)
                        {
                            max = e0[i].Float();
                            mi = i;
                        }
                    }
                }
                return e0[mi].Dup();
            }
            while (i < args.Count)
            {
                if (args[i].Tp != TP.Int && args[i].Tp != TP.Float)
                {
                    return Expr.Err("#数学库@最大值函数参数类型错误");
                }
                if (args[i].Tp == TP.Int)
                {
                    if (args[i].Int() > max)
                    {
                        max = args[i].Int();
                        mi = i;
                    }
                }
                else if (args[i].Tp == TP.Float)
                {
                    // The strict > keeps the earliest of equal maxima, so for (7, 7.0) the integer
                    // 7 at index 0 is returned.
                    if (args[i].Float() > max)
                    {
                        max = args[i].Float();
                        mi = i;
                    }
                }
                i++;
            }
            return args[mi].Dup();
        }
    }
}
