/*
 * Deletes a file or, when the path ends in '/', a whole directory tree, and reports the outcome as
 * a boolean expression. A path with no leading '/' and no ':' counts as relative and is prefixed
 * with the current directory before the existence checks run.
 */
using Qing.Lang;

namespace Qing.Std
{
    class DeleteFile : Native
    {
        public override string Name { get; set; } = "删除文件";
        public override string Desc { get; set; } = "参数1-字符串，返回逻辑；删除参数1路径对应的文件，删除成功返回真，否则返回假";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count < 1) return Expr.Err("删除文件函数调用参数不足");
            if (args[0].Tp != TP.Str) return Expr.Err("删除文件函数的参数文件名必须为字符串");
            var path = args[0].Str();
            if (!args[0].Str().StartsWith('/') && !args[0].Str().Contains(':'))
            {
                path = Directory.GetCurrentDirectory() + "/" + args[0].Str();
            }
            // A trailing '/' selects directory mode, and Delete(true) also removes everything
            // inside the directory.
            if (path.EndsWith('/') && Directory.Exists(path))
            {
                try
                {
                    var info = new DirectoryInfo(args[0].Str());
                    info.Delete(true);
                }
                catch (Exception e)
                {
                    // Exceptions thrown by the delete come back as an error expression carrying
                    // the exception message, not as false.
                    return Expr.Err(e.Message);
                }
                return new Expr(TP.Bool, true);
            }
            else if (!path.EndsWith('/') && File.Exists(path))
            {
                try
                {
                    var info = new FileInfo(args[0].Str());
                    info.Delete();
                }
                catch (Exception e)
                {
                    return Expr.Err(e.Message);
                }
                return new Expr(TP.Bool, true);
            }
            else
            {
                // A missing target yields false rather than an error, as does a file path ending
                // in '/' or a directory path without one.
                return new Expr(TP.Bool, false);
            }
        }
    }
}
