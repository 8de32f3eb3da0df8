/*
 * Serialises an interpreter value to JSON text, recursing over array elements and object fields.
 * Booleans, numbers, characters and strings map to JSON scalars, and any other type becomes null.
 */
using Qing.Lang;

namespace Qing.Std
{
    class ToJson : Native
    {
        public override string Name { get; set; } = "转Json";
        public override string Desc { get; set; } = "参数1-任意，返回字符串；将参数1转换为Json字符串";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
        {
            if (args.Count > 0)
            {
                return new Expr(TP.Str, toJson(args[0]));
            }
            else
            {
                return Expr.Err("转Json函数参数不足");
            }
        }

        public static string toJson(Expr e)
        {
            switch (e.Tp)
            {
                case TP.Bool:
                    // Convert.ToString gives True or False, which is lowered to match the JSON
                    // literals.
                    return Convert.ToString(e.Bool()).ToLower();
                case TP.Int:
                    return Convert.ToString(e.Int());
                case TP.Float:
                    return Convert.ToString(e.Float(), System.Globalization.CultureInfo.InvariantCulture);
                case TP.Rune:
                    // A character becomes a one-character JSON string, using its escape form from
                    // Parser.Char2Escape when that returns one.
                    return "\"" + (Parser.Char2Escape(e.Char()) ?? e.Char().ToString()) + "\"";
                case TP.Str:
                    return "\"" + Parser.FormStr(e.Str()) + "\"";
                case TP.Arr:
                    var arrJson = "[";
                    foreach (var en in e.List)
                    {
                        arrJson += toJson(en) + ", ";
                    }
                    // Every element is followed by ", ", so the last two characters are cut when
                    // the array is non-empty, and elements 1 and 2 come out as [1, 2].
                    if (e.List.Count > 0) arrJson = arrJson.Substring(0, arrJson.Length - 2);
                    arrJson += "]";
                    return arrJson;
                case TP.Obj:
                    var objJson = "{";
                    foreach (var i in e.Ctx().Map)
                    {
                        // Key[1..] drops the first character of each key, which for objects built
                        // by parseJson is the '#' it adds.
                        objJson += "\"" + i.Key[1..] + "\": " + toJson(i.Value) + ", ";
                    }
                    if (e.Ctx().Map.Count > 0) objJson = objJson.Substring(0, objJson.Length - 2);
                    objJson += "}";
                    return objJson;
            }
            return "null";
        }
    }
}
