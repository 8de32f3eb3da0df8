/*
 * Implements the collection functions of the script library: take out, slice, replace, find,
 * split, trim and numeric range. Each is a Native subclass whose Run checks the argument count and
 * then picks a branch from the Tp of the first argument (array, string, binary or object). When no
 * branch fits, it returns Expr.Err with a message and the source "标准输入". Take, Replace and Trim
 * can change the first argument in place, by editing its List or reassigning its List or Val.
 * TakeSub, Find, Split and Range build new Exprs instead. Matching of array elements always goes
 * through Expr.Eq.
 */
using Qing.Lang;

namespace Qing.Std
{
    /// <summary>
    /// 取出函数
    /// </summary>
    class Take : Native
    {
        public override string Name { get; set; } = "取出";

        public override string Desc { get; set; } = "参数1-字符串|数组|二进制，参数2-整数，可选参数3-整数，返回任意；参数1为集合，从参数2指定的位置中取出1个元素，如果传入参数3，那么取出参数3指定个数的元素";

        /// <summary>
        /// Removes the chosen part from the first argument and returns it, so the caller's array,
        /// string or binary value is shorter afterwards.
        /// </summary>
        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            if (args.Count < 2)
            {
                return Expr.Err("取出函数参数不足", 0, "标准输入");
            }
            if (args[0].Tp == TP.Arr && args[1].Tp == TP.Int)
            {
                // The element count defaults to 1, and only an Int third argument overrides it.
                // Any other third argument is ignored rather than rejected.
                var c = 1;
                if (args.Count > 2 && args[2].Tp == TP.Int)
                {
                    c = args[2].Int();
                }
                // The range must lie inside the list. For example, with 5 elements, start 3 and
                // count 3, the check 3 + 3 > 5 fails and an error is returned before anything is
                // removed.
                if (args[1].Int() < 0 || args[1].Int() + c > args[0].List.Count)
                {
                    return Expr.Err("取出函数的范围参数越界", 0, "标准输入");
                }
                // A single element is returned as itself, not wrapped in a one-element array.
                // Callers therefore get a different shape when the count is 1.
                if (c == 1)
                {
                    var e = args[0].List[args[1].Int()];
                    args[0].List.RemoveAt(args[1].Int());
                    return e;
                }
                else
                {
                    var e = new Expr(TP.Arr, 0, new List<Expr>(), 0, "标准输入");
                    // Each pass reads and removes at the same index, because RemoveAt shifts later
                    // elements left. For example, [a,b,c,d] with start 1 and count 2 takes b and
                    // then c, leaves [a,d] and returns [b,c].
                    for (int i = 0; i < c; i++)
                    {
                        e.List.Add(args[0].List[args[1].Int()]);
                        args[0].List.RemoveAt(args[1].Int());
                    }
                    return e;
                }
            }
            // For strings, the taken substring is returned as a new Str and the source Expr's Val
            // is overwritten with what remains.
            if (args[0].Tp == TP.Str && args[1].Tp == TP.Int)
            {
                var str = args[0].Str();
                var s = args[1].Int();
                var len = 1;
                if (args.Count > 2 && args[2].Tp == TP.Int)
                {
                    len = args[2].Int();
                }
                if (args[1].Int() < 0 || s + len > str.Length)
                {
                    return Expr.Err("取出函数的范围参数越界", 0, "标准输入");
                }
                var res = new Expr(TP.Str, str.Substring(s, len), 0, "标准输入");
                // The remainder joins the text before and after the taken span. For example,
                // "abcdef" with start 2 and length 2 returns "cd" and leaves Val as "abef".
                args[0].Val = str.Substring(0, s) + str.Substring(s + len, str.Length - (s + len));
                return res;
            }
            // For binary data, both the result and the remainder are new arrays built from ranges,
            // and the remainder is joined with Concat and written back to Val.
            if (args[0].Tp == TP.Bin && args[1].Tp == TP.Int)
            {
                var bin = args[0].Bin();
                var s = args[1].Int();
                var len = 1;
                if (args.Count > 2 && args[2].Tp == TP.Int)
                {
                    len = args[2].Int();
                }
                if (args[1].Int() < 0 || s + len > bin.Length)
                {
                    return Expr.Err("取出函数的范围参数越界", 0, "标准输入");
                }
                // Both branches return a Bin, so unlike the array case even a single byte comes
                // back as a one-byte binary value.
                if (len == 1)
                {
                    var e = new Expr(TP.Bin, bin[s..(s + 1)], 0, "标准输入");
                    args[0].Val = bin[0..s].Concat(bin[(s + 1)..]).ToArray();
                    return e;
                }
                else
                {
                    var e = new Expr(TP.Bin, bin[s..(s + len)], 0, "标准输入");
                    args[0].Val = bin[0..s].Concat(bin[(s + len)..]).ToArray();
                    return e;
                }
            }
            // For an object, the second argument is a key string. The result of RemoveNow on the
            // object's Ctx is returned as it is.
            if (args[0].Tp == TP.Obj && args[1].Tp == TP.Str)
            {
                return args[0].Ctx().RemoveNow(args[1].Str());
            }
            return Expr.Err("取出函数参数错误", 0, "标准输入");
        }
    }

    /// <summary>
    /// 切片函数
    /// </summary>
    class TakeSub : Native
    {
        public override string Name { get; set; } = "切片";

        public override string Desc { get; set; } = "参数1-字符串|数组|二进制，参数2-整数，可选参数3-整数，返回字符串|数组|二进制；参数1为集合，以参数2为起始位置，参数3为截取长度（默认为1），截取集合片段";

        /// <summary>
        /// Gives the same ranges as Take but without touching the first argument. It has no object
        /// branch, so an object as the first argument ends in the error return.
        /// </summary>
        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            if (args.Count < 2)
            {
                return Expr.Err("切片函数参数不足", 0, "标准输入");
            }
            if (args[0].Tp == TP.Arr && args[1].Tp == TP.Int)
            {
                // The length defaults to 1, and only an Int third argument changes it. The bounds
                // rule is start >= 0 and start + length <= size, as in Take.
                var len = 1;
                if (args.Count > 2 && args[2].Tp == TP.Int)
                {
                    len = args[2].Int();
                }
                if (args[1].Int() < 0 || args[1].Int() + len > args[0].List.Count)
                {
                    return Expr.Err("切片函数的范围参数越界", 0, "标准输入");
                }
                if (len == 1)
                {
                    // A length of 1 yields the Dup of that element, not an array holding it.
                    return args[0].List[args[1].Int()].Dup();
                }
                else
                {
                    var e = new Expr(TP.Arr, 0, new List<Expr>(), 0, "标准输入");
                    for (var i = 0; i < len; i++)
                    {
                        // Each element in the range is added through Dup, reading from start + i
                        // because the source list is not modified.
                        e.List.Add(args[0].List[args[1].Int() + i].Dup());
                    }
                    return e;
                }
            }
            if (args[0].Tp == TP.Str && args[1].Tp == TP.Int)
            {
                var str = args[0].Str();
                var s = args[1].Int();
                var len = 1;
                if (args.Count > 2 && args[2].Tp == TP.Int)
                {
                    len = args[2].Int();
                }
                if (args[1].Int() < 0 || s + len > str.Length)
                {
                    return Expr.Err("切片函数的范围参数越界", 0, "标准输入");
                }
                // Substring(s, len) leaves the source untouched. For example, "abcdef" with start
                // 1 and length 3 gives "bcd".
                return new Expr(TP.Str, str.Substring(s, len), 0, "标准输入");
            }
            if (args[0].Tp == TP.Bin && args[1].Tp == TP.Int)
            {
                var bin = args[0].Bin();
                var s = args[1].Int();
                var len = 1;
                if (args.Count > 2 && args[2].Tp == TP.Int)
                {
                    len = args[2].Int();
                }
                if (args[1].Int() < 0 || s + len > bin.Length)
                {
                    return Expr.Err("切片函数的范围参数越界", 0, "标准输入");
                }
                // Both lengths give a Bin from a range of the source bytes, and Val is not
                // reassigned.
                if (len == 1)
                {
                    var e = new Expr(TP.Bin, bin[s..(s + 1)], 0, "标准输入");
                    return e;
                }
                else
                {
                    var e = new Expr(TP.Bin, bin[s..(s + len)], 0, "标准输入");
                    return e;
                }
            }
            return Expr.Err("切片函数参数错误", 0, "标准输入");
        }
    }

    /// <summary>
    /// 替换函数
    /// </summary>
    class Replace : Native
    {
        public override string Name { get; set; } = "替换";

        public override string Desc { get; set; } = "参数1-字符串|数组，参数2-任意，参数3-任意，可选参数4-整数，返回参数1；参数1为集合，参数2为替换的旧值，参数3为替换的新值，参数4为替换的次数，默认全部替换";

        /// <summary>
        /// Replaces matches of the old value with the new value inside the first argument and
        /// returns that same Expr, now modified.
        /// </summary>
        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            if (args.Count < 3)
            {
                return Expr.Err("替换函数参数不足", 0, "标准输入");
            }
            // int.MaxValue makes the count unlimited. Only a positive Int fourth argument limits
            // how many matches are replaced.
            var count = int.MaxValue;
            if (args.Count > 3 && args[3].Tp == TP.Int && args[3].Int() > 0)
            {
                count = args[3].Int();
            }
            // The fifth argument, read with ToBool, turns off splicing. With it set, an array new
            // value is inserted as one element, and in strings the new value goes through ToStr
            // instead of Str.
            var plain = false;
            if (args.Count > 4)
            {
                plain = args[4].ToBool();
            }
            if (args[0].Tp == TP.Arr)
            {
                if (args[1].Tp == TP.Arr)
                {
                    // When the old value is an array, it is matched as a run of elements at each
                    // start i where the whole run still fits. An empty old array skips the loop
                    // and leaves the list unchanged.
                    for (var i = 0; args[1].List.Count > 0 && i < args[0].List.Count - args[1].List.Count + 1 && count > 0; i++)
                    {
                        var match = true;
                        for (var j = 0; j < args[1].List.Count; j++)
                        {
                            if (!args[0].List[i + j].Eq(args[1].List[j]))
                            {
                                match = false;
                                break;
                            }
                        }
                        if (match)
                        {
                            if (!plain && args[2].Tp == TP.Arr)
                            {
                                // The matched run is removed and each new element is inserted at
                                // an advancing i so the order is kept. The final i-- offsets the
                                // loop's i++, so scanning resumes just after the inserted part.
                                // For example, [1,2,3,1,2] with old [1,2] and new [9] becomes
                                // [9,3,9].
                                args[0].List.RemoveRange(i, args[1].List.Count);
                                for (var j = 0; j < args[2].List.Count; j++)
                                {
                                    args[0].List.Insert(i, args[2].List[j].Dup());
                                    i++;
                                }
                                i--;
                            }
                            else
                            {
                                // When not splicing, the whole new value becomes one element. For
                                // example, replacing [1,2] with [9] in plain mode turns [1,2,3]
                                // into [[9],3].
                                args[0].List.RemoveRange(i, args[1].List.Count);
                                args[0].List.Insert(i, args[2].Dup());
                            }
                            count--;
                        }
                    }
                    return args[0];
                }
                else
                {
                    // When the old value is not an array, each single element equal to it is
                    // replaced, using the same splice rules as the run case.
                    for (var i = 0; i < args[0].List.Count && count > 0; i++)
                    {
                        if (args[0].List[i].Eq(args[1]))
                        {
                            if (!plain && args[2].Tp == TP.Arr)
                            {
                                args[0].List.RemoveAt(i);
                                for (var j = 0; j < args[2].List.Count; j++)
                                {
                                    args[0].List.Insert(i, args[2].List[j].Dup());
                                    i++;
                                }
                                i--;
                            }
                            else
                            {
                                args[0].List.RemoveAt(i);
                                args[0].List.Insert(i, args[2].Dup());
                            }
                            count--;
                        }
                    }
                    return args[0];
                }
            }
            // For strings, the old value is taken with Str if it is a Str or Rune and with ToStr
            // otherwise, so numbers and other values can match their text form.
            if (args[0].Tp == TP.Str)
            {
                var str = args[0].Str();
                string b;
                if (args[1].Tp == TP.Str || args[1].Tp == TP.Rune)
                {
                    b = args[1].Str();
                }
                else
                {
                    b = args[1].ToStr();
                }
                string o;
                if (!plain && (args[2].Tp == TP.Str || args[2].Tp == TP.Rune))
                {
                    o = args[2].Str();
                }
                else
                {
                    o = args[2].ToStr();
                }
                var i = 0;
                // Scans left to right. After a replacement, i jumps past the inserted text so the
                // new text is never matched again. For example, "aaa" with "a" replaced by "ba"
                // becomes "bababa". An empty old string does nothing.
                while (b.Length > 0 && i < str.Length - b.Length + 1 && count > 0)
                {
                    if (str[i..(i + b.Length)] == b)
                    {
                        str = str.Remove(i, b.Length);
                        str = str.Insert(i, o);
                        i += o.Length;
                        count--;
                    }
                    else
                    {
                        i++;
                    }
                }
                // The edited text is written back into the first argument's Val, which is also
                // returned.
                args[0].Val = str;
                return args[0];
            }
            return Expr.Err("替换函数参数错误", 0, "标准输入");
        }
    }

    /// <summary>
    /// 查找函数
    /// </summary>
    class Find : Native
    {
        public override string Name { get; set; } = "查找";

        public override string Desc { get; set; } = "参数1-字符串|数组，参数2-任意，可选参数3-整数，返回整数；从参数1中查找参数2的值，返回查找到的位置，如果传入参数3，则作为查找的起始位置";

        /// <summary>
        /// Returns the position of an occurrence of the second argument in the first, or -1 when
        /// there are not enough occurrences.
        /// </summary>
        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            if (args.Count < 2)
            {
                return Expr.Err("查找函数参数不足", 0, "标准输入");
            }
            // The third argument chooses which occurrence to return, counting from 1. Values that
            // are not a positive Int keep 1, the first match.
            var i = 1;
            if (args.Count > 2 && args[2].Tp == TP.Int && args[2].Int() > 0)
            {
                i = args[2].Int();
            }
            if (args[0].Tp == TP.Arr)
            {
                if (args[1].Tp == TP.Arr)
                {
                    var x = 0;
                    var src = args[0].List;
                    var es = args[1].List;
                    // Searches for a run of elements without overlap: after a match that is not
                    // yet the wanted one, x skips the whole run. For example, finding the second
                    // [1,1] in [1,1,1] moves x to 2, which leaves no room, so the result is -1.
                    while (x < src.Count - es.Count + 1 && i > 0)
                    {
                        var match = true;
                        for (var j = 0; j < es.Count; j++)
                        {
                            if (!src[x + j].Eq(es[j]))
                            {
                                match = false;
                                break;
                            }
                        }
                        if (match)
                        {
                            i--;
                            if (i == 0)
                            {
                                return new Expr(TP.Int, x, 0, "标准输入");
                            }
                            x += es.Count;
                        }
                        else
                        {
                            x++;
                        }
                    }
                    return new Expr(TP.Int, -1, 0, "标准输入");
                }
                // For a single element, b is the running index, and the wanted occurrence returns
                // its index.
                var b = 0;
                foreach (var n in args[0].List)
                {
                    if (b >= args[0].List.Count || i <= 0)
                    {
                        break;
                    }
                    if (n.Eq(args[1]))
                    {
                        i--;
                        if (i == 0)
                        {
                            return new Expr(TP.Int, b, 0, "标准输入");
                        }
                    }
                    b++;
                }
                return new Expr(TP.Int, -1, 0, "标准输入");
            }
            if (args[0].Tp == TP.Str)
            {
                var str = args[0].Str();
                string eqstr;
                if (args[1].Tp == TP.Str || args[1].Tp == TP.Rune)
                {
                    eqstr = args[1].Str();
                }
                else
                {
                    eqstr = args[1].ToStr();
                }
                var x = 0;
                // Strings use the same non-overlapping count on substrings. For example, finding
                // the second "ab" in "abab" matches at 0, jumps to 2, matches again and returns 2.
                while (x < str.Length - eqstr.Length + 1 && i > 0)
                {
                    if (str[x..(x + eqstr.Length)] == eqstr)
                    {
                        i--;
                        if (i == 0)
                        {
                            return new Expr(TP.Int, x, 0, "标准输入");
                        }
                        x += eqstr.Length;
                    }
                    else
                    {
                        x++;
                    }
                }
                return new Expr(TP.Int, -1, 0, "标准输入");
            }
            return Expr.Err("查找函数参数错误", 0, "标准输入");
        }
    }

    /// <summary>
    /// 分割函数
    /// </summary>
    class Split : Native
    {
        public override string Name { get; set; } = "分割";

        public override string Desc { get; set; } = "参数1-字符串|数组，参数2-任意，返回数组；根据参数2，将参数1分割为多个片段";

        /// <summary>
        /// Splits an array by a single element or by a run of elements, or a string by a string or
        /// Rune. Every segment is a new Expr, and the source is not modified.
        /// </summary>
        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            if (args.Count < 2)
            {
                return Expr.Err("分割函数参数不足", 0, "标准输入");
            }
            if (args[0].Tp == TP.Arr)
            {
                var res = new Expr(TP.Arr, 0, new List<Expr>(), 0, "标准输入");
                if (args[1].Tp == TP.Arr)
                {
                    var i = 0;
                    var last = 0;
                    var ls = args[0].List;
                    var sep = args[1].List;
                    // An empty list or an empty separator returns a Clone of the input itself, not
                    // an array of segments.
                    if (ls.Count == 0 || sep.Count == 0)
                    {
                        return args[0].Clone();
                    }
                    while (i < ls.Count - sep.Count + 1)
                    {
                        var match = true;
                        for (var j = 0; j < sep.Count; j++)
                        {
                            if (!ls[i + j].Eq(sep[j]))
                            {
                                match = false;
                                break;
                            }
                        }
                        // On a match, the elements from last up to i become a segment, which is
                        // empty when separators are next to each other. The scan then jumps past
                        // the separator.
                        if (match)
                        {
                            var a = new Expr(TP.Arr, 0, new List<Expr>(), 0, "标准输入");
                            for (var j = last; j < i; j++)
                            {
                                a.List.Add(ls[j].Clone());
                            }
                            res.List.Add(a);
                            i += sep.Count;
                            last = i;
                        }
                        else
                        {
                            i++;
                        }
                    }
                    // The tail is added only when elements remain after the last separator. For
                    // example, [1,0,2,0] split by [0] gives [[1],[2]] with no empty final segment,
                    // while a leading separator still gives an empty first segment.
                    if (last < ls.Count)
                    {
                        var a = new Expr(TP.Arr, 0, new List<Expr>(), 0, "标准输入");
                        for (var j = last; j < ls.Count; j++)
                        {
                            a.List.Add(ls[j].Clone());
                        }
                        res.List.Add(a);
                    }
                    return res;
                }
                var begin = 0;
                var items = args[0].List;
                for (var idx = 0; idx < items.Count; idx++)
                {
                    if (items[idx].Eq(args[1]))
                    {
                        var a = new Expr(TP.Arr, 0, new List<Expr>(), 0, "标准输入");
                        for (var j = begin; j < idx; j++)
                        {
                            a.List.Add(items[j].Clone());
                        }
                        res.List.Add(a);
                        // The next segment starts right after the matching element. For example,
                        // [0,1] split by 0 gives [[],[1]].
                        begin = idx + 1;
                    }
                }
                if (begin < items.Count)
                {
                    var a = new Expr(TP.Arr, 0, new List<Expr>(), 0, "标准输入");
                    for (var j = begin; j < items.Count; j++)
                    {
                        a.List.Add(items[j].Clone());
                    }
                    res.List.Add(a);
                }
                return res;
            }
            if (args[0].Tp == TP.Str)
            {
                if (args[1].Tp == TP.Str || args[1].Tp == TP.Rune)
                {
                    // string.Split keeps empty entries. For example, "a,,b" split by "," gives
                    // ["a","","b"], and a trailing separator gives a trailing "". A non-string
                    // separator falls through to the error.
                    var strs = args[0].Str().Split(args[1].Str());
                    var res = new Expr(TP.Arr, 0, new List<Expr>(), 0, "标准输入");
                    foreach (var item in strs)
                    {
                        res.List.Add(new Expr(TP.Str, item, 0, "标准输入"));
                    }
                    return res;
                }
            }
            return Expr.Err("分割函数参数错误", 0, "标准输入");
        }
    }

    /// <summary>
    /// 裁切函数
    /// </summary>
    class Trim : Native
    {
        public override string Name { get; set; } = "裁切";

        public override string Desc { get; set; } = "参数1-字符串|数组，可选参数2-整数，可选参数3-任意，返回参数1；参数1为集合，默认全裁切，参数2为0时做全裁切，参数2小于0时做左裁切，参数2大于0时做右裁切，参数3指定裁切的目标，默认为空值或空白字符";

        /// <summary>
        /// The second argument sets the mode: 0 or missing trims both ends, a negative value trims
        /// the left and a positive value trims the right.
        /// </summary>
        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            if (args.Count < 1)
            {
                return Expr.Err("裁切函数参数不足", 0, "标准输入");
            }
            var trimMode = 0;
            if (args.Count > 1 && args[1].Tp == TP.Int)
            {
                trimMode = args[1].Int();
            }
            if (args[0].Tp == TP.Arr)
            {
                var ls = args[0].List;
                // The target defaults to the Expr built here, and a third argument replaces it.
                // Elements equal to the target by Eq are dropped from the chosen ends.
                var spl = new Expr(0, "标准输入");
                if (args.Count > 2)
                {
                    spl = args[2];
                }
                // l and r close in on the first and last elements to keep. For example, with
                // target x and mode 0, [x,1,x] gives l = 1 and r = 1, and the list becomes [1].
                var l = 0;
                var r = ls.Count - 1;
                if (trimMode <= 0)
                {
                    while (l < ls.Count && ls[l].Eq(spl))
                    {
                        l++;
                    }
                }
                if (trimMode >= 0)
                {
                    while (r >= 0 && ls[r].Eq(spl))
                    {
                        r--;
                    }
                }
                // l > r means every element matched the target, or the list was empty, so an empty
                // list is assigned.
                if (l > r)
                {
                    args[0].List = new();
                }
                else
                {
                    args[0].List = ls.GetRange(l, r - l + 1);
                }
                return args[0];
            }
            if (args[0].Tp == TP.Str)
            {
                // A one-character Str target trims that character and returns a new Expr, leaving
                // the source unchanged. Any other target trims whitespace and rewrites the
                // source's Val in place.
                if (args.Count > 2 && args[2].Tp == TP.Str && args[2].Str().Length == 1)
                {
                    if (trimMode < 0)
                    {
                        return new Expr(TP.Str, args[0].Str().TrimStart(args[2].Str()[0]), 0, "标准输入");
                    }
                    else if (trimMode == 0)
                    {
                        return new Expr(TP.Str, args[0].Str().Trim(args[2].Str()[0]), 0, "标准输入");
                    }
                    else
                    {
                        return new Expr(TP.Str, args[0].Str().TrimEnd(args[2].Str()[0]), 0, "标准输入");
                    }
                }
                else
                {
                    if (trimMode < 0)
                    {
                        args[0].Val = args[0].Str().TrimStart();
                    }
                    else if (trimMode == 0)
                    {
                        args[0].Val = args[0].Str().Trim();
                    }
                    else
                    {
                        args[0].Val = args[0].Str().TrimEnd();
                    }
                    return args[0];
                }
            }
            return Expr.Err("裁切函数参数错误", 0, "标准输入");
        }
    }

    /// <summary>
    /// 范围函数
    /// </summary>
    class Range : Native
    {
        public override string Name { get; set; } = "范围";

        public override string Desc { get; set; } = "参数1-整数|小数，可选参数2-整数|小数，可选参数3-整数|小数，返回数组；创建一个数组，根据传入的参数控制范围";

        /// <summary>
        /// One Int argument counts from 0 toward it, excluding it. For example, 3 gives [0,1,2], -3
        /// gives [0,-1,-2] and 0 gives an empty array.
        /// </summary>
        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            if (args.Count == 0)
            {
                return Expr.Err("范围函数参数不足", 0, "标准输入");
            }
            var list = new List<Expr> { };
            var res = new Expr(TP.Arr, 0, list, 0, "标准输入");
            if (args.Count == 1 && args[0].Tp == TP.Int)
            {
                var n = args[0].Int();
                if (n > 0)
                {
                    for (var i = 0; i < n; i++)
                    {
                        list.Add(new Expr(TP.Int, i, 0, "标准输入"));
                    }
                }
                else if (n < 0)
                {
                    for (var i = 0; i > n; i--)
                    {
                        list.Add(new Expr(TP.Int, i, 0, "标准输入"));
                    }
                }
                return res;
            }
            // The step comes from an Int or Float third argument and defaults to 1. It must be
            // positive, because the direction comes from comparing the start with the end.
            decimal step = 1;
            if (args.Count > 2)
            {
                if (args[2].Tp == TP.Int || args[2].Tp == TP.Float)
                {
                    if (args[2].Tp == TP.Int)
                    {
                        step = args[2].Int();
                    }
                    else
                    {
                        step = args[2].Float();
                    }
                }
            }
            if (step <= 0)
            {
                return Expr.Err("范围函数参数错误", 0, "标准输入");
            }
            // The two-argument and three-argument forms need a numeric start and end, and the end
            // is included when it is reached exactly.
            if (args.Count >= 2)
            {
                if (args[0].Tp == TP.Int || args[0].Tp == TP.Float)
                {
                    if (args[1].Tp == TP.Int || args[1].Tp == TP.Float)
                    {
                        decimal end = 0;
                        if (args[1].Tp == TP.Int)
                        {
                            end = args[1].Int();
                        }
                        else
                        {
                            end = args[1].Float();
                        }
                        // Op.Lt chooses the ascending branch and Op.Gt the descending one. When
                        // the start equals the end, neither branch runs and an empty array is
                        // returned.
                        if (Op.Lt(new() { args[0], args[1] }, ctx).ToBool())
                        {
                            if (args[0].Tp == TP.Int)
                            {
                                // An Int start with a whole-number step gives Int elements. A
                                // fractional step gives Float elements: for example, start 1, end
                                // 2 and step 0.5 give 1, 1.5 and 2. A Float start always gives
                                // Float elements.
                                if ((int)step == step)
                                {
                                    var v = args[0].Int();
                                    while (v <= end)
                                    {
                                        list.Add(new Expr(TP.Int, v, 0, "标准输入"));
                                        v += (int)step;
                                    }
                                }
                                else
                                {
                                    var v = (decimal)args[0].Int();
                                    while (v <= end)
                                    {
                                        list.Add(new Expr(TP.Float, v, 0, "标准输入"));
                                        v += step;
                                    }
                                }
                            }
                            else
                            {
                                var v = args[0].Float();
                                while (v <= end)
                                {
                                    list.Add(new Expr(TP.Float, v, 0, "标准输入"));
                                    v += step;
                                }
                            }
                        }
                        else if (Op.Gt(new() { args[0], args[1] }, ctx).ToBool())
                        {
                            // The descending branches mirror the ascending ones by subtracting the
                            // step. For example, start 5, end 1 and step 2 give 5, 3 and 1.
                            if (args[0].Tp == TP.Int)
                            {
                                if ((int)step == step)
                                {
                                    var v = args[0].Int();
                                    while (v >= end)
                                    {
                                        list.Add(new Expr(TP.Int, v, 0, "标准输入"));
                                        v -= (int)step;
                                    }
                                }
                                else
                                {
                                    var v = (decimal)args[0].Int();
                                    while (v >= end)
                                    {
                                        list.Add(new Expr(TP.Float, v, 0, "标准输入"));
                                        v -= step;
                                    }
                                }
                            }
                            else
                            {
                                var v = args[0].Float();
                                while (v >= end)
                                {
                                    list.Add(new Expr(TP.Float, v, 0, "标准输入"));
                                    v -= step;
                                }
                            }
                        }
                        return res;
                    }
                }
            }
            return Expr.Err("范围函数参数错误", 0, "标准输入");
        }
    }
}
