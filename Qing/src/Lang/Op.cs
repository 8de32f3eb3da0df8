/*
 * Evaluates the operator and keyword nodes built by the parser. Eval first handles the forms that
 * control when, or whether, their children run: calls, function literals, array literals,
 * assignment, conditions, loops, return, and the short-circuit 且 and 或. For every other operator
 * it evaluates all operands left to right with Args, then dispatches to the arithmetic and
 * comparison helpers. Errors come back as Err values and are checked after each step. The one
 * exception is return, which travels as a ReturnException up to Func.Run.
 */
namespace Qing.Lang
{
    /// <summary>运算符和关键字的求值；运算符节点的 Val 是符号，List 是操作数</summary>
    public class Op
    {
        public static Expr Eval(Expr e, Ctx ctx)
        {
            var s = e.Str();
            var l = e.List;
            switch (s)
            {
                case "调用": return Call(e, ctx);
                // Keeps the parameter names from the first child, the body statements from the
                // second child and the current context as the binding.
                case "函数": return new Expr(TP.Func, new Func(l[0].List.Select(p => p.Str()).ToList(), l[1].List, ctx), e.Line, e.Path);
                // Args returns null on success, so the array is built only when every item
                // evaluated without error.
                case "【】": return Args(l, ctx, out var items) ?? new Expr(TP.Arr, 0, items, e.Line, e.Path);
                case "=":
                case "：": return Assign(e, ctx);
                case "如果": return If(l, ctx);
                case "循环": return While(l, ctx);
                case "遍历": return Each(l, ctx);
                // A return unwinds by exception. Call lets ReturnException pass so that Func.Run
                // turns it into the function's result. A bare return carries None.
                case "返回": throw new ReturnException(l.Count > 0 ? l[0].Eval(ctx) : new Expr());
                case "且":
                case "或":
                    {
                        var a = l[0].Eval(ctx);
                        // 或 stops when the left side is true, and 且 stops when it is false. The
                        // result is a Bool of the deciding operand, not the operand itself. An Err
                        // on the left is returned unchanged. Example: 0 或 5 goes on to evaluate 5
                        // and yields true.
                        if (a.Tp == TP.Err || a.ToBool() == (s == "或")) return a.Tp == TP.Err ? a : new Expr(TP.Bool, a.ToBool());
                        var b = l[1].Eval(ctx);
                        return b.Tp == TP.Err ? b : new Expr(TP.Bool, b.ToBool());
                    }
            }
            // The remaining operators evaluate every operand first, so an error in any operand is
            // returned before the operator runs.
            var err = Args(l, ctx, out var args);
            if (err != null) return err;
            Expr res = s switch
            {
                "非" => new Expr(TP.Bool, !args[0].ToBool()),
                "负" => Sub(new() { new Expr(TP.Int, 0), args[0] }, ctx),
                "+" => Add(args, ctx),
                "-" => Sub(args, ctx),
                "*" => Mul(args, ctx),
                "/" => Div(args, ctx),
                "%" => Mod(args, ctx),
                "^" => Power(args, ctx),
                "==" => new Expr(TP.Bool, args[0].Eq(args[1])),
                "!=" => new Expr(TP.Bool, !args[0].Eq(args[1])),
                ">" => Gt(args, ctx),
                "<" => Lt(args, ctx),
                ">=" => Ge(args, ctx),
                "<=" => Le(args, ctx),
                _ => Expr.Err("无法识别的运算符" + s)
            };
            // Errors from the helpers carry no position, so they take the operator node's line and
            // path. Errors that already have a line keep it.
            if (res.Tp == TP.Err && res.Line == 0)
            {
                res.Line = e.Line;
                res.Path = e.Path;
            }
            return res;
        }

        /// <summary>依次求值，遇到错误时返回该错误</summary>
        static Expr Args(List<Expr> list, Ctx ctx, out List<Expr> vals)
        {
            vals = new List<Expr>();
            foreach (var a in list)
            {
                var v = a.Eval(ctx);
                if (v.Tp == TP.Err) return v;
                vals.Add(v);
            }
            return null;
        }

        /// <summary>
        /// Arguments are evaluated before the function name is resolved. A bare name is looked up
        /// through ctx.Get; a chained name is looked up in its owner through GetNow, and a Prop
        /// found there is read with Qget. Natives receive the owner as obj when it is an Obj, while
        /// script functions do not see the owner.
        /// </summary>
        static Expr Call(Expr e, Ctx ctx)
        {
            var name = e.List[0];
            var err = Args(e.List.Skip(1).ToList(), ctx, out var args);
            if (err != null) return err;
            var owner = name.Owner(ctx, out var last);
            if (owner?.Tp == TP.Err) return owner;
            var f = owner == null ? ctx.Get(last) : owner.Ctx().GetNow(last);
            if (f.Tp == TP.Prop) f = f.Prop().Qget(ctx);
            // Exceptions raised by the called code become an Err naming the callee. The exception
            // is ReturnException, which must reach the enclosing Func.Run.
            try
            {
                if (f.Tp == TP.Native) return f.Native().Run(args, ctx, owner?.Val as Obj);
                if (f.Tp == TP.Func) return f.Func().Run(args, ctx);
            }
            catch (Exception ex) when (ex is not ReturnException)
            {
                return Expr.Err(name.Str() + "：" + ex.Message, e.Line, e.Path);
            }
            // A None lookup is reported as undefined; any other value that is not callable is
            // reported as not a function.
            if (f.Tp == TP.None) return Expr.Err("函数" + name.Str() + "未定义", e.Line, e.Path);
            return Expr.Err(name.Str() + "不是函数", e.Line, e.Path);
        }

        /// <summary>
        /// Evaluates the right side first. For a bare name, a Dup of the value is stored: through
        /// Put for =, or through PutNow for ：. For a chained name, the value is written into the
        /// owner's own context: through Qset when the existing member is a Prop, otherwise stored
        /// as is without Dup. The result is the assigned value.
        /// </summary>
        static Expr Assign(Expr e, Ctx ctx)
        {
            var val = e.List[1].Eval(ctx);
            if (val.Tp == TP.Err) return val;
            var owner = e.List[0].Owner(ctx, out var last);
            if (owner == null)
            {
                if (e.Str() == "=") ctx.Put(last, val.Dup());
                else ctx.PutNow(last, val.Dup());
                return val;
            }
            if (owner.Tp == TP.Err) return owner;
            var o = owner.Ctx();
            if (o.Map.TryGetValue(last, out var m) && m.Tp == TP.Prop) return m.Prop().Qset(val, ctx);
            o.PutNow(last, val);
            return val;
        }

        /// <summary>
        /// Children alternate condition and block; an odd count means the last child is the else
        /// block. With [c1, b1, c2, b2, b3], c1 and then c2 are tried, and b3 runs if neither
        /// holds. With no match and no else the result is None.
        /// </summary>
        static Expr If(List<Expr> l, Ctx ctx)
        {
            for (var i = 0; i + 1 < l.Count; i += 2)
            {
                var c = l[i].Eval(ctx);
                if (c.Tp == TP.Err) return c;
                if (c.ToBool()) return Expr.EvalExprs(l[i + 1].List, ctx);
            }
            return l.Count % 2 == 1 ? Expr.EvalExprs(l[^1].List, ctx) : new Expr();
        }

        /// <summary>
        /// Repeats until the condition is false or an Err appears. The result is the last body
        /// result, or None if the body never ran.
        /// </summary>
        static Expr While(List<Expr> l, Ctx ctx)
        {
            var res = new Expr();
            while (true)
            {
                var c = l[0].Eval(ctx);
                if (c.Tp == TP.Err) return c;
                if (!c.ToBool()) return res;
                res = Expr.EvalExprs(l[1].List, ctx);
                if (res.Tp == TP.Err) return res;
            }
        }

        /// <summary>
        /// Iterates over a snapshot of the array, so changes made to it inside the body do not
        /// affect the loop. A string yields each char as a one-char string. Each item is stored
        /// under the name node's full text with PutNow on the current context.
        /// </summary>
        static Expr Each(List<Expr> l, Ctx ctx)
        {
            var col = l[0].Eval(ctx);
            if (col.Tp == TP.Err) return col;
            List<Expr> items;
            if (col.Tp == TP.Arr) items = col.List.ToList();
            else if (col.Tp == TP.Str) items = col.Str().Select(c => new Expr(TP.Str, c.ToString())).ToList();
            else return Expr.Err("遍历的集合必须为数组或字符串", l[0].Line, l[0].Path);
            var res = new Expr();
            foreach (var it in items)
            {
                ctx.PutNow(l[1].Str(), it);
                res = Expr.EvalExprs(l[2].List, ctx);
                if (res.Tp == TP.Err) return res;
            }
            return res;
        }

        /// <summary>
        /// The int cast truncates toward zero and throws OverflowException outside the int range.
        /// </summary>
        static Expr Num(decimal v, bool isInt) => isInt ? new Expr(TP.Int, (int)v) : new Expr(TP.Float, v);

        /// <summary>
        /// isInt is true only when both operands are Int, so a mixed pair is computed as Float. The
        /// return value tells whether both are numbers.
        /// </summary>
        static bool Both(List<Expr> a, out bool isInt)
        {
            isInt = a[0].Tp == TP.Int && a[1].Tp == TP.Int;
            return a[0].IsNum && a[1].IsNum;
        }

        static Expr TypeErr(string op, List<Expr> a) => Expr.Err("运算" + op + "的操作数类型错误：" + a[0].ToStr() + "，" + a[1].ToStr());

        public static Expr Add(List<Expr> a, Ctx ctx)
        {
            // If either side is a string, both sides are converted with ToStr and joined: "a" + 1
            // gives "a1", and an array is joined in its bracket form.
            if (a[0].Tp == TP.Str || a[1].Tp == TP.Str) return new Expr(TP.Str, a[0].ToStr() + a[1].ToStr());
            if (!Both(a, out var isInt)) return TypeErr("+", a);
            return Num(a[0].Float() + a[1].Float(), isInt);
        }

        public static Expr Sub(List<Expr> a, Ctx ctx)
        {
            if (!Both(a, out var isInt)) return TypeErr("-", a);
            return Num(a[0].Float() - a[1].Float(), isInt);
        }

        public static Expr Mul(List<Expr> a, Ctx ctx)
        {
            if (!Both(a, out var isInt)) return TypeErr("*", a);
            return Num(a[0].Float() * a[1].Float(), isInt);
        }

        public static Expr Div(List<Expr> a, Ctx ctx)
        {
            if (!Both(a, out var isInt)) return TypeErr("/", a);
            // Zero divisors are rejected first. The result stays Int only when both operands are
            // Int and divide exactly: 6/3 gives Int 2, while 7/2 gives Float 3.5.
            if (a[1].Float() == 0) return Expr.Err("除数不能为零");
            var v = a[0].Float() / a[1].Float();
            return Num(v, isInt && a[0].Int() % a[1].Int() == 0);
        }

        public static Expr Mod(List<Expr> a, Ctx ctx)
        {
            if (!Both(a, out var isInt)) return TypeErr("%", a);
            if (a[1].Float() == 0) return Expr.Err("除数不能为零");
            // decimal % keeps the sign of the dividend, so -7 % 3 gives -1.
            return Num(a[0].Float() % a[1].Float(), isInt);
        }

        public static Expr Power(List<Expr> a, Ctx ctx)
        {
            if (!Both(a, out var isInt)) return TypeErr("^", a);
            // Computes in double. The result is Int only when both operands are Int, the exponent
            // is not negative and the value fits in int: 2^10 gives Int 1024, 2^-1 gives Float
            // 0.5.
            var v = Math.Pow((double)a[0].Float(), (double)a[1].Float());
            if (isInt && a[1].Int() >= 0 && v <= int.MaxValue && v >= int.MinValue) return new Expr(TP.Int, (int)v);
            return new Expr(TP.Float, (decimal)v);
        }

        /// <summary>
        /// Numbers compare by value across Int and Float. Strings compare by ordinal UTF-16 code
        /// unit. Any other pair sets err, and the returned 0 carries no meaning.
        /// </summary>
        static int Compare(List<Expr> a, string op, out Expr err)
        {
            err = null;
            if (a[0].IsNum && a[1].IsNum) return a[0].Float().CompareTo(a[1].Float());
            if (a[0].Tp == TP.Str && a[1].Tp == TP.Str) return string.CompareOrdinal(a[0].Str(), a[1].Str());
            err = TypeErr(op, a);
            return 0;
        }

        public static Expr Lt(List<Expr> a, Ctx ctx) => Cmp(a, "<", c => c < 0);
        public static Expr Gt(List<Expr> a, Ctx ctx) => Cmp(a, ">", c => c > 0);
        public static Expr Le(List<Expr> a, Ctx ctx) => Cmp(a, "<=", c => c <= 0);
        public static Expr Ge(List<Expr> a, Ctx ctx) => Cmp(a, ">=", c => c >= 0);

        /// <summary>
        /// Returns the type error when Compare set one; otherwise a Bool from applying test to the
        /// comparison result.
        /// </summary>
        static Expr Cmp(List<Expr> a, string op, System.Func<int, bool> test)
        {
            var c = Compare(a, op, out var err);
            return err ?? new Expr(TP.Bool, test(c));
        }
    }
}
