/*
 * Turns JSON text into interpreter values by recursion. parseJson trims the text and recognises
 * strings, numbers, booleans and null directly. For arrays and objects it strips the outer
 * brackets, splits the inside with SplitTop and parses each piece again. Run catches any exception
 * from malformed text, such as an index error on empty input or an overflowing integer, and turns
 * it into an error expression.
 */
using Qing.Lang;

namespace Qing.Std
{
    class ParseJson : Native
    {
        public override string Name { get; set; } = "解析Json";
        public override string Desc { get; set; } = "参数1-字符串，返回任意；将参数1字符串解析为对应的数据";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count > 0 && args[0].Tp == TP.Str)
            {
                try
                {
                    return parseJson(args[0].Str());
                }
                catch (Exception e)
                {
                    return Expr.Err("解析Json函数出错，" + e.Message);
                }
            }
            else return Expr.Err("解析Json函数参数错误");
        }

        public static Expr parseJson(string str)
        {
            var repstr = str.Trim();
            // A leading quote assumes the last character is the closing quote, and Regex.Unescape
            // turns sequences such as \n back into characters.
            if (repstr[0] == '"')
            {
                return new Expr(TP.Str, System.Text.RegularExpressions.Regex.Unescape(repstr[1..(repstr.Length - 1)]));
            }
            else if (Parser.IsNumberStr(repstr) == 0)
            {
                return new Expr(TP.Int, Convert.ToInt32(repstr));
            }
            else if (Parser.IsNumberStr(repstr) == 1)
            {
                return new Expr(TP.Float, Convert.ToDecimal(repstr, System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (repstr == "true" || repstr == "false")
            {
                return new Expr(TP.Bool, repstr == "true");
            }
            else if (repstr == "null")
            {
                return new Expr();
            }
            else
            {
                var v = new Expr(0);
                if (repstr[0] == '[')
                {
                    v.Tp = TP.Arr;
                    v.List = new List<Expr>();
                    var items = SplitTop(repstr[1..(repstr.Length - 1)], ',');
                    // Inner text made only of spaces splits into one blank piece, which marks an
                    // empty array rather than a single element.
                    if (items.Length == 1 && items[0].Trim() == "") return v;
                    foreach (var e in items)
                    {
                        v.List.Add(parseJson(e));
                    }
                    return v;
                }
                else if (repstr[0] == '{')
                {
                    v.Tp = TP.Obj;
                    v.Val = new Obj();
                    var items = SplitTop(repstr[1..(repstr.Length - 1)], ',');
                    if (items.Length == 1 && items[0].Trim() == "") return v;
                    foreach (var e in items)
                    {
                        var pair = SplitTop(e, ':');
                        if (pair.Length != 2)
                        {
                            throw new Exception("对象类型的Json字符串格式错误");
                        }
                        var k = pair[0].Trim();
                        // The quotes are replaced by a '#' prefix, so {"a": 1} stores the value
                        // under #a.
                        k = "#" + k[1..(k.Length - 1)].Trim();
                        var value = pair[1].Trim();
                        if (k[0] == '"')
                        {
                            k = k[1..(k.Length - 1)];
                        }
                        var expr = parseJson(value);
                        v.Ctx().PutNow(k, expr);
                    }
                    return v;
                }
            }
            // Text whose first character is none of the recognised openers falls through to an
            // expression built from 0.
            return new(0);
        }

        /// <summary>按最外层的分隔符切分，字符串里和嵌套的数组、对象里的分隔符不算</summary>
        static string[] SplitTop(string str, char sep)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            var inStr = false;
            for (var i = 0; i < str.Length; i++)
            {
                var c = str[i];
                if (inStr)
                {
                    // A backslash skips the next character, so an escaped quote inside a string
                    // does not end it.
                    if (c == '\\') i++;
                    else if (c == '"') inStr = false;
                }
                else if (c == '"') inStr = true;
                else if (c == '[' || c == '{') depth++;
                else if (c == ']' || c == '}') depth--;
                else if (c == sep && depth == 0)
                {
                    parts.Add(str[start..i]);
                    start = i + 1;
                }
            }
            // The text after the last separator is always added, so input with no separator
            // returns one piece. For 1,[2,3],"a,b" split on ',' the pieces are 1, [2,3] and "a,b".
            parts.Add(str[start..]);
            return parts.ToArray();
        }
    }
}
