/*
 * Changes the process working directory, which the other file natives here read through
 * Directory.GetCurrentDirectory when they resolve relative paths.
 */
using Qing.Lang;

namespace Qing.Std
{
    class Fcd : Native
    {
        public override string Name { get; set; } = "切换目录";
        public override string Desc { get; set; } = "参数1-字符串，返回逻辑；将当前程序运行所处的目录改为参数1对应的路径";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count < 1) return Expr.Err("切换目录函数调用参数不足");
            if (args[0].Tp != TP.Str) return Expr.Err("切换目录函数的参数路径必须为字符串");
            var path = args[0].Str();
            // A directory path must end in '/', and anything else is an error rather than false.
            if (!path.EndsWith('/')) return Expr.Err("切换目录函数的参数必须是合法的目录路径");
            // A relative path here is checked and applied against the current directory by the
            // framework.
            var v = Directory.Exists(path);
            if (v)
            {
                Directory.SetCurrentDirectory(path);
                return new Expr(TP.Bool, true);
            }
            else
            {
                return new Expr(TP.Bool, false);
            }
        }
    }
}
