/*
 * Lists a directory as an array of strings, files first and then subdirectories, with each
 * subdirectory marked by a trailing '/'. Relative paths are resolved against the current
 * directory. A missing or non-string argument leaves the path empty, which fails the existence
 * check and returns an error. A truthy second argument keeps the paths as the framework returns
 * them; otherwise TakeLastName cuts each one down to its last segment.
 */
using System.Runtime.InteropServices;
using Qing.Lang;

namespace Qing.Std
{
    class Fls : Native
    {
        public override string Name { get; set; } = "目录列表";
        public override string Desc { get; set; } = "参数1-字符串，可选参数2-逻辑，返回字符串数组；根据参数1对应的路径找到目录，返回目录下所有的文件名，如果参数2为真则返回的是绝对路径";
        /// <summary>
        /// Returns the text after the last separator, and on Windows '\' counts as a separator too,
        /// so C:\x\y.txt gives y.txt there.
        /// </summary>
        public static string TakeLastName(string path)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                var parts = path.Split('\\', '/');
                return parts[parts.Length - 1];
            }
            else
            {
                var parts = path.Split('/');
                return parts[parts.Length - 1];
            }
        }
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            var path = "";
            if (args.Count > 0 && args[0].Tp == TP.Str)
            {
                path = args[0].Str();
                if (!args[0].Str().StartsWith('/') && !args[0].Str().Contains(':'))
                {
                    path = Directory.GetCurrentDirectory() + "/" + args[0].Str();
                }
            }
            if (!Directory.Exists(path)) return Expr.Err("目录列表函数的参数目录路径不存在");
            var files = Directory.GetFiles(path);
            var dirs = Directory.GetDirectories(path);
            var list = new List<Expr>();
            var arr = new Expr(TP.Arr, list) { List = list };
            if (args.Count > 1 && args[1].ToBool())
            {
                foreach (var file in files)
                {
                    arr.List.Add(new Expr(TP.Str, file));
                }
                foreach (var dir in dirs)
                {
                    // The appended '/' matches the trailing slash that the directory natives in
                    // this document require.
                    arr.List.Add(new Expr(TP.Str, dir + "/"));
                }
            }
            else
            {
                foreach (var file in files)
                {
                    arr.List.Add(new Expr(TP.Str, TakeLastName(file)));
                }
                foreach (var dir in dirs)
                {
                    arr.List.Add(new Expr(TP.Str, TakeLastName(dir) + "/"));
                }
            }
            return arr;
        }
    }
}
