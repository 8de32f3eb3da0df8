/*
 * Represents both runtime values and syntax-tree nodes as one Expr type. Tp decides how Val and
 * List are read, and the typed accessors cast Val. ToStr, ToBool and Eq give the language's
 * printing, truthiness and equality rules. Eval turns a node into a value: it copies literals,
 * resolves name chains through Names, Owner and Member, binds unbound blocks to the current
 * context and hands operator nodes to Op.Eval. Errors travel as ordinary Err values rather than
 * exceptions, so callers check Tp after each step.
 */
using System.Globalization;

namespace Qing.Lang
{
    /// <summary>值，也是语法树的节点</summary>
    public class Expr
    {
        public static readonly Expr NoneExpr = new Expr();

        public TP Tp { get; set; }
        public object Val { get; set; }
        public List<Expr> List { get; set; }
        /// <summary>
        /// Line and Path hold the source position used in error messages; Copy leaves them
        /// unchanged.
        /// </summary>
        public int Line;
        public string Path;

        /// <summary>
        /// Each node made here gets its own empty List, so List is not null for values built this
        /// way.
        /// </summary>
        public Expr(TP tp, object val, int line = 0, string path = "") : this(tp, val, new List<Expr>(), line, path) { }

        public Expr(TP tp, object val, List<Expr> list, int line = 0, string path = "")
        {
            Tp = tp;
            Val = val;
            List = list;
            Line = line;
            Path = path;
        }

        public Expr(Native native, int line = 0, string path = "") : this(TP.Native, native, line, path) { }

        /// <summary>
        /// The None value stores 0 in Val, not null.
        /// </summary>
        public Expr(int line = 0, string path = "") : this(TP.None, 0, line, path) { }

        public static Expr Err(string msg, int line = 0, string path = "")
        {
            return new Expr(TP.Err, msg, line, path);
        }

        /// <summary>
        /// Values that are not strings fall back to ToString, so Int 5 gives "5". ToStr instead
        /// picks its format from Tp.
        /// </summary>
        public string Str() => Val is string s ? s : Val?.ToString();
        /// <summary>
        /// Int and Float convert, so an Int value can be read through Float. The accessors below
        /// are direct casts and throw when Val has another type.
        /// </summary>
        public int Int() => Convert.ToInt32(Val);
        public decimal Float() => Convert.ToDecimal(Val);
        public bool Bool() => (bool)Val;
        public byte[] Bin() => (byte[])Val;
        public char Char() => (char)Val;
        public DateTime Date() => (DateTime)Val;
        public Obj Obj() => (Obj)Val;
        public Ctx Ctx() => (Ctx)Val;
        public Func Func() => (Func)Val;
        public Native Native() => (Native)Val;
        public Prop Prop() => (Prop)Val;
        public Tag Tag() => (Tag)Val;

        public bool IsNum => Tp == TP.Int || Tp == TP.Float;

        /// <summary>
        /// Converts to display text by type. Strings inside arrays are wrapped in quotes, so an
        /// array of 1 and "a" prints as 【1，“a”】. Numbers use the invariant culture so the decimal
        /// point stays ".".
        /// </summary>
        public string ToStr()
        {
            switch (Tp)
            {
                case TP.None: return "空";
                case TP.Bool: return Bool() ? "真" : "假";
                case TP.Int:
                case TP.Float: return Convert.ToString(Val, CultureInfo.InvariantCulture);
                case TP.Bin: return Convert.ToHexString(Bin());
                case TP.Arr:
                    return "【" + string.Join("，", List.Select(e => e.Tp == TP.Str ? "“" + e.Str() + "”" : e.ToStr())) + "】";
                case TP.Obj: return Obj().toStr();
                case TP.Native: return "@" + Native().Name;
                case TP.Func: return "#函数";
                // A property is shown by reading its current value through Qget with no context.
                case TP.Prop: return Prop().Qget().ToStr();
                case TP.Brace: return "#代码块";
                case TP.Tag: return "<" + Tag().Name.ToStr() + ">";
                default: return Str();
            }
        }

        /// <summary>
        /// None and Err are false, numbers are false only at zero, strings only when empty and
        /// arrays only with no items. Every other type counts as true.
        /// </summary>
        public bool ToBool()
        {
            switch (Tp)
            {
                case TP.None:
                case TP.Err: return false;
                case TP.Bool: return Bool();
                case TP.Int:
                case TP.Float: return Float() != 0;
                case TP.Str: return Str() != "";
                case TP.Arr: return List.Count > 0;
                default: return true;
            }
        }

        /// <summary>
        /// Numbers compare by value across Int and Float, so 1 equals 1.0. Otherwise the types must
        /// match. Arrays compare item by item, Bin by bytes, and everything else through
        /// object.Equals on Val.
        /// </summary>
        public bool Eq(Expr e)
        {
            if (IsNum && e.IsNum) return Float() == e.Float();
            if (Tp != e.Tp) return false;
            switch (Tp)
            {
                case TP.None: return true;
                case TP.Arr: return List.Count == e.List.Count && List.Zip(e.List).All(p => p.First.Eq(p.Second));
                case TP.Bin: return Bin().SequenceEqual(e.Bin());
                default: return Equals(Val, e.Val);
            }
        }

        /// <summary>
        /// For arrays the copy gets a new list holding the same item Exprs, so adding to one list
        /// leaves the other alone while the items stay shared. For other types the List is shared.
        /// </summary>
        public Expr Dup()
        {
            return new Expr(Tp, Val, Tp == TP.Arr ? new List<Expr>(List) : List, Line, Path);
        }

        /// <summary>
        /// Arrays are copied deeply, recursing into nested arrays. Items that are not arrays are
        /// copied with Dup.
        /// </summary>
        public Expr Clone()
        {
            if (Tp != TP.Arr) return Dup();
            return new Expr(Tp, Val, List.Select(e => e.Clone()).ToList(), Line, Path);
        }

        /// <summary>
        /// Takes type, value and list from e, but keeps this node's Line and Path. The list is
        /// shared, not copied.
        /// </summary>
        public void Copy(Expr e)
        {
            Tp = e.Tp;
            Val = e.Val;
            List = e.List;
        }

        public void Echo()
        {
            Env.ConsoleLog(this);
        }

        /// <summary>
        /// Runs the statements in order and returns the last result, stopping at the first Err. An
        /// empty list yields None.
        /// </summary>
        public static Expr EvalExprs(List<Expr> list, Ctx ctx)
        {
            Expr res = new Expr();
            foreach (var e in list)
            {
                res = e.Eval(ctx);
                if (res.Tp == TP.Err) break;
            }
            return res;
        }

        public Expr Eval(Ctx ctx)
        {
            switch (Tp)
            {
                case TP.None:
                case TP.Bool:
                case TP.Int:
                case TP.Float:
                case TP.Str:
                case TP.Rune:
                case TP.Bin:
                case TP.Date:
                    // Literals return a copy, so a later Copy into the result does not alter the
                    // tree node.
                    return Dup();
                case TP.Dot:
                    return Read(ctx);
                case TP.Brace:
                    // A block parsed with a null Val becomes a new Brace whose Val is the current
                    // context. A block already bound to a context returns itself.
                    return Val == null ? new Expr(TP.Brace, ctx, List, Line, Path) : this;
                case TP.Op:
                    return Op.Eval(this, ctx);
                default:
                    // Arrays, objects, functions and the remaining types evaluate to themselves.
                    return this;
            }
        }

        /// <summary>名称链拆成各段：#窗口#标题 => #窗口, #标题</summary>
        public List<string> Names()
        {
            // Each '#' or '@' starts a new segment, so the text must begin with one of them;
            // otherwise names[^1] is read from an empty list.
            var names = new List<string>();
            foreach (var c in Str())
            {
                if (c == '#' || c == '@') names.Add("");
                names[^1] += c;
            }
            return names;
        }

        /// <summary>读出名称链的所有者对象，单段名称的所有者为空</summary>
        public Expr Owner(Ctx ctx, out string last)
        {
            // Resolves every segment except the last. The first is looked up through ctx.Get, each
            // later one through GetNow on the previous member's context, and Prop members are read
            // with Qget. For "#a#b#c" this looks up #a, then #b inside it, returns that owner and
            // sets last to "#c". If a member is not a context, the loop stops and the check below
            // turns this into an Err.
            var names = Names();
            last = names[^1];
            if (names.Count == 1) return null;
            var cur = Member(ctx.Get(names[0]), ctx);
            for (var i = 1; i < names.Count - 1; i++)
            {
                if (cur.Val is not Lang.Ctx) break;
                cur = Member(cur.Ctx().GetNow(names[i]), ctx);
            }
            if (cur.Val is not Lang.Ctx) return Err(Str() + "：" + last + "的所有者不是对象", Line, Path);
            return cur;
        }

        /// <summary>
        /// A member bound to a property yields the property's value read with the current context,
        /// not the Prop itself.
        /// </summary>
        static Expr Member(Expr m, Ctx ctx) => m.Tp == TP.Prop ? m.Prop().Qget(ctx) : m;

        Expr Read(Ctx ctx)
        {
            // A single segment is looked up with ctx.Get. A longer chain is looked up only in the
            // owner's own context, through GetNow.
            var owner = Owner(ctx, out var last);
            if (owner == null) return Member(ctx.Get(last), ctx);
            if (owner.Tp == TP.Err) return owner;
            return Member(owner.Ctx().GetNow(last), ctx);
        }
    }
}
