/*
 * Creates a directory from a path that ends in '/', returning false if it already exists and true
 * after creating it.
 */
using Qing.Lang;

namespace Qing.Std
{
    class Fdir : Native
    {
        public override string Name { get; set; } = "创建目录";
        public override string Desc { get; set; } = "参数1-字符串，返回逻辑；根据参数1对应的路径，创建新的目录";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count < 1) return Expr.Err("创建目录函数调用参数不足");
            if (args[0].Tp != TP.Str) return Expr.Err("创建目录函数的参数路径必须为字符串");
            var path = args[0].Str();
            if (!path.EndsWith('/')) return Expr.Err("创建目录函数的参数必须是合法的目录路径");
            if (Directory.Exists(path)) return new Expr(TP.Bool, false);
            // CreateDirectory also creates any missing parents, so a/b/c/ succeeds even when a/
            // does not exist yet.
            Directory.CreateDirectory(path);
            return new Expr(TP.Bool, true);
        }
    }
}
