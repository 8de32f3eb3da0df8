/*
 * Date helpers that return the current local time, format a Date value as text and parse text into
 * a Date, each wrapping the result in an Expr or returning Expr.Err.
 */
using Qing.Lang;
namespace Qing.Std
{
    /// <summary>
    /// 时间·系统
    /// </summary>
    class DateNow : Native
    {
        public override string Name { get; set; } = "系统时间";

        public override string Desc { get; set; } = "弃用，无参，返回对象；获取系统当前时间";

        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            // DateTime.Now gives local time, not UTC.
            return new Expr(TP.Date, DateTime.Now, 0, "标准输入");
        }
    }

    /// <summary>
    /// 时间·格式化
    /// </summary>
    class DateFormat : Native
    {
        public override string Name { get; set; } = "格式化";

        public override string Desc { get; set; } = "弃用，参数1-时间，参数2-字符串，返回字符串；获取时间格式化字符串";

        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            if (args.Count == 0)
            {
                return Expr.Err("时间·格式化函数参数不足", 0, "标准输入");
            }
            if (args[0].Tp == TP.Date)
            {
                // With one argument, the parameterless DateTime.ToString is used, whose output
                // depends on the current culture.
                if (args.Count == 1)
                {
                    return new Expr(TP.Str, args[0].Date().ToString(), 0, "标准输入");
                }
                if (args.Count > 1 && args[1].Tp == TP.Str)
                {
                    try
                    {
                        // The second string is passed as a .NET standard or custom format. A
                        // FormatException from an invalid format is caught and falls through to
                        // the error return.
                        return new Expr(TP.Str, args[0].Date().ToString(args[1].Str()), 0, "标准输入");
                    }
                    catch (FormatException)
                    {
                    }
                }
            }
            return Expr.Err("时间·格式化函数参数错误", 0, "标准输入");
        }
    }

    /// <summary>
    /// 时间·创建
    /// </summary>
    class DateCreate : Native
    {
        public override string Name { get; set; } = "创建";

        public override string Desc { get; set; } = "弃用，参数1-字符串，返回时间；通过字符串创建时间";

        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            if (args.Count == 0)
            {
                // With no arguments, the result is default(DateTime), which is DateTime.MinValue.
                return new Expr(TP.Date, default(DateTime), 0, "标准输入");
            }
            // DateTime.TryParse follows the current culture's rules. Text that does not parse, or
            // a first argument that is not a Str, ends in the error return.
            if (args.Count > 0 && args[0].Tp == TP.Str && DateTime.TryParse(args[0].Str(), out var date))
            {
                return new Expr(TP.Date, date, 0, "标准输入");
            }
            return Expr.Err("时间·创建函数参数错误", 0, "标准输入");
        }
    }
}
