/*
 * Resolves a path to its absolute form. Relative paths (no leading '/', no ':') are joined to the
 * current directory, and Path.GetFullPath then collapses the segments, so with current directory
 * /home/a the input ../b becomes /home/b.
 */
using Qing.Lang;

namespace Qing.Std
{
    class Fabs : Native
    {
        public override string Name { get; set; } = "文件绝对路径";
        public override string Desc { get; set; } = "参数1-字符串，返回字符串；返回参数1对应的绝对路径";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count < 1) return Expr.Err("文件绝对路径函数调用参数不足");
            if (args[0].Tp != TP.Str) return Expr.Err("文件绝对路径函数的参数路径必须为字符串");
            var path = args[0].Str();
            if (!path.StartsWith("/") && !path.Contains(":"))
            {
                path = Directory.GetCurrentDirectory() + "/" + path;
            }
            return new Expr(TP.Str, Path.GetFullPath(path));
        }
    }
}
