/*
 * Declares the core types the interpreter shares: the TP tag that says how an Expr's Val and List
 * are read, Obj as a context that also serves as an object, the Native and Prop extension points,
 * script functions with their bound context, ReturnException for unwinding a return, tag and token
 * records, and an encoding lookup. Func.Run and ReturnException work as a pair. The body runs in a
 * fresh context, and a return anywhere inside it ends the run with the carried value.
 */
using System.Text;

namespace Qing.Lang
{
    /// <summary>值的类型，每种一个成员</summary>
    public enum TP
    {
        None, Bool, Int, Float, Str, Rune, Bin, Arr, Obj, Date, Err, Native, Func, Prop, Brace, Tag, Sub, Dot, Op
    }

    public enum CtxTp
    {
        Default, Basic
    }

    /// <summary>对象：成员就是它的上下文</summary>
    public class Obj : Ctx
    {
        public object Raw { get; set; }

        public Obj() { }

        public Obj(Ctx ctx) : base(ctx) { }

        /// <summary>
        /// Returns "#对象" unless a type text is given, in which case that text is returned as is.
        /// </summary>
        public virtual string toStr(string tp = "")
        {
            return tp == "" ? "#对象" : tp;
        }
    }

    /// <summary>内置函数</summary>
    public abstract class Native
    {
        public virtual string Name { get; set; } = "";
        public virtual string Desc { get; set; } = "";

        /// <summary>
        /// Op.Call passes the evaluated arguments, the calling context and the owner as obj, and
        /// leaves namedArgs null.
        /// </summary>
        public abstract Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null);
    }

    /// <summary>属性绑定：读写对象成员时调用</summary>
    public abstract class Prop
    {
        public Obj obj;

        public Prop(Obj obj)
        {
            this.obj = obj;
        }

        /// <summary>
        /// Op reads a Prop member through Qget when it is read or called, and writes through Qset
        /// when it is assigned through an owner. Expr.ToStr calls Qget with no context.
        /// </summary>
        public abstract Expr Qget(Ctx ctx = null);
        public abstract Expr Qset(Expr val, Ctx ctx = null);
    }

    /// <summary>函数：参数名、函数体和定义时的上下文</summary>
    public class Func
    {
        public Ctx BindCtx;
        public List<string> Params;
        public List<Expr> Body;

        public Func(List<string> parms, List<Expr> body, Ctx bindCtx)
        {
            Params = parms;
            Body = body;
            BindCtx = bindCtx;
        }

        /// <summary>
        /// Binds parameters in a new context made from BindCtx, so names resolve from where the
        /// function was defined; the caller's ctx is not used. Missing arguments become None and
        /// extra ones are dropped. With parameters #a and #b, a call with 1 binds #a to 1 and #b to
        /// None.
        /// </summary>
        public Expr Run(List<Expr> args, Ctx ctx)
        {
            var c = new Ctx(BindCtx);
            for (var i = 0; i < Params.Count; i++)
            {
                c.PutNow(Params[i], i < args.Count ? args[i] : new Expr());
            }
            try
            {
                return Expr.EvalExprs(Body, c);
            }
            catch (ReturnException r)
            {
                // A return anywhere in the body ends the run, and its value becomes the result.
                return r.Value;
            }
        }
    }

    /// <summary>返回语句离开函数</summary>
    public class ReturnException : Exception
    {
        public Expr Value;

        /// <summary>
        /// The message is seen only if the exception escapes every Func.Run.
        /// </summary>
        public ReturnException(Expr value) : base("返回只能用在函数中")
        {
            Value = value;
        }
    }

    /// <summary>图形标签：名称、属性和子元素</summary>
    public class Tag
    {
        public Expr Name;
        public List<Expr> Attrs = new();
        /// <summary>
        /// Starts as a None value and is replaced by a Sub node only for tags written with a
        /// closing tag.
        /// </summary>
        public Expr Children = new Expr();
    }

    public class Token
    {
        public string Str;
        public char Kind; // n 名称，w 词，i 整数，f 小数，s 字符串，p 符号
        /// <summary>
        /// For strings this is the decoded content, and for mapped symbols the source char;
        /// otherwise it equals Str.
        /// </summary>
        public string Text;
        public int Line;
        public bool Attached; // 前面没有空白

        public Token(string str, char kind, int line, bool attached, string text = null)
        {
            Str = str;
            Kind = kind;
            Line = line;
            Attached = attached;
            Text = text ?? str;
        }
    }

    public class EncodeUtil
    {
        static EncodeUtil()
        {
            // Registers the code-page encodings so that legacy names such as GBK can be found
            // through Encoding.GetEncoding.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Unknown encoding names fall back to UTF-8 instead of throwing.
        /// </summary>
        public static Encoding parseEncode(string name)
        {
            try
            {
                return Encoding.GetEncoding(name);
            }
            catch (ArgumentException)
            {
                return Encoding.UTF8;
            }
        }
    }
}
