/*
 * Registers native extension functions in a script context. InitExt builds one instance of each
 * native and stores it under "@" plus its Name. CreatePort wraps a new PortObj in an object value.
 */
using Qing.Lang;
using Qing.Proto;

namespace Qing.Ext
{
    /// <summary>创建套接字：可选参数为协议名</summary>
    class CreatePort : Native
    {
        public override string Name { get; set; } = "创建套接字";
        public override string Desc { get; set; } = "可选参数1-字符串，返回套接字对象；创建套接字，参数1为协议，默认为tcp";

        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            // A string first argument is passed on as the protocol. A first argument of any other
            // type is ignored, and the no-protocol constructor is used instead.
            var port = args.Count > 0 && args[0].Tp == TP.Str ? new PortObj(args[0].Str(), ctx) : new PortObj(ctx);
            return new Expr(TP.Obj, port);
        }
    }

    public class ExtInit
    {
        public static void InitExt(Ctx ctx)
        {
            foreach (var n in new Native[] { new CreateTimer(), new CreateHashMapObj(), new CreateHashSetObj(), new StrBuilder(), new CreatePort() })
            {
                ctx.PutNow("@" + n.Name, new Expr(n));
            }
        }
    }
}
