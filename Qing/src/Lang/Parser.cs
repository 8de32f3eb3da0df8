/*
 * Turns source text into expression trees in two passes. SliceText scans characters into Tokens of
 * six kinds, recording each token's line and whether it directly follows the previous token with
 * no whitespace. Parse then runs a recursive-descent parser over that list, using the instance
 * fields tokens, pos, path and noAngle as a shared cursor, so one Parser handles one parse at a
 * time. Expressions go from assignment through ParseBin's precedence levels to unary and primary
 * forms such as literals, name chains, calls, function literals, keyword statements, blocks and
 * tags. Syntax errors are thrown as exceptions carrying path and line.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Qing.Lang
{
    /// <summary>把源码切成记号，再解析成表达式</summary>
    public class Parser
    {
        public static readonly string[] Marks = { "如果", "否则如果", "否则", "循环", "遍历", "返回", "真", "假", "空", "且", "或", "非" };

        /// <summary>
        /// Characters that end a name; each of them also starts a symbol token. '#' and '@' are
        /// included, so "#a#b" slices into two name tokens.
        /// </summary>
        const string Delims = "#@【】[]｛｝{}（）()，,、：:“”\"=+-*/%^<>!";
        /// <summary>
        /// Full-width and ASCII brackets, commas and colons map to one canonical symbol, so 【 and [
        /// parse the same way; 、 also counts as a comma. The token keeps the source char in Text
        /// for error messages.
        /// </summary>
        static readonly Dictionary<char, string> Symbols = new()
        {
            ['【'] = "[", ['['] = "[", ['】'] = "]", [']'] = "]", ['｛'] = "{", ['{'] = "{", ['｝'] = "}", ['}'] = "}",
            ['（'] = "(", ['('] = "(", ['）'] = ")", [')'] = ")", ['，'] = ",", [','] = ",", ['、'] = ",", ['：'] = ":", [':'] = ":",
        };
        /// <summary>
        /// Precedence levels from loosest to tightest; the array index is ParseBin's lv. Every
        /// level folds left, including ^, so 2^3^2 parses as (2^3)^2. Index 3 holds the comparisons
        /// that noAngle switches off.
        /// </summary>
        static readonly string[][] Levels =
        {
            new[] { "或" }, new[] { "且" }, new[] { "==", "!=" }, new[] { ">", "<", ">=", "<=" },
            new[] { "+", "-" }, new[] { "*", "/", "%" }, new[] { "^" },
        };

        List<Token> tokens = new();
        int pos;
        string path = "";
        /// <summary>
        /// ParseTag sets this flag, and Inner clears it inside brackets and blocks.
        /// </summary>
        bool noAngle; // 标签里 < 和 > 不作比较运算符

        /// <summary>
        /// Returns 0 for an integer, 1 for a decimal with digits on both sides of the point, and -1
        /// otherwise, so "1." and ".5" give -1. In .NET, \d matches any Unicode digit.
        /// </summary>
        public static int IsNumberStr(string s)
        {
            if (Regex.IsMatch(s, @"^-?\d+$")) return 0;
            if (Regex.IsMatch(s, @"^-?\d+\.\d+$")) return 1;
            return -1;
        }

        /// <summary>
        /// Null means the char needs no escape, and FormStr then appends the char as it is. A tab
        /// becomes backslash t.
        /// </summary>
        public static string Char2Escape(char c)
        {
            return c switch { '\n' => "\\n", '\t' => "\\t", '"' => "\\\"", '\\' => "\\\\", _ => null };
        }

        public static string FormStr(string s)
        {
            var sb = new StringBuilder();
            foreach (var c in s) sb.Append(Char2Escape(c) ?? c.ToString());
            return sb.ToString();
        }

        static bool IsNameChar(char c) => !char.IsWhiteSpace(c) && !Delims.Contains(c);

        /// <summary>
        /// Uses the path set by the most recent SliceText call.
        /// </summary>
        Exception Error(string msg, int line) => new Exception(path + " 第" + line + "行：" + msg);

        /// <summary>
        /// Token kinds: n for names starting with # or @, i and f for numbers, s for strings, p for
        /// symbols and w for any other word. attached resets after whitespace and is set after
        /// every token, so it marks tokens written right after the previous one.
        /// </summary>
        public List<Token> SliceText(string text, string path = "")
        {
            this.path = path;
            var list = new List<Token>();
            int line = 1, i = 0;
            var attached = false;
            while (i < text.Length)
            {
                var c = text[i];
                var start = i;
                if (char.IsWhiteSpace(c))
                {
                    if (c == '\n') line++;
                    i++;
                    attached = false;
                    continue;
                }
                // A name runs from # or @ to the next delimiter or whitespace. A lone "@" before a
                // delimiter becomes the name token "@", which ParsePrimary uses for function
                // literals.
                if (c == '#' || c == '@')
                {
                    i++;
                    while (i < text.Length && IsNameChar(text[i])) i++;
                    list.Add(new Token(text[start..i], 'n', line, attached));
                }
                else if (char.IsAsciiDigit(c))
                {
                    while (i < text.Length && char.IsAsciiDigit(text[i])) i++;
                    // Numbers carry no sign, since minus is a separate token. A point counts only
                    // when a digit follows it: "3.5" is one f token, while in "3.x" the text ".x"
                    // is sliced as a word.
                    var kind = 'i';
                    if (i + 1 < text.Length && text[i] == '.' && char.IsAsciiDigit(text[i + 1]))
                    {
                        kind = 'f';
                        i++;
                        while (i < text.Length && char.IsAsciiDigit(text[i])) i++;
                    }
                    list.Add(new Token(text[start..i], kind, line, attached));
                }
                else if (c == '“' || c == '"')
                {
                    // Each string closes with its matching quote: “ with ” and " with ". Backslash
                    // n and t become newline and tab, and any other escaped char is kept
                    // literally. Str keeps the raw source including quotes, while Text holds the
                    // decoded content.
                    var end = c == '“' ? '”' : '"';
                    var sb = new StringBuilder();
                    var first = line;
                    i++;
                    while (true)
                    {
                        // The error reports the line where the string opened.
                        if (i >= text.Length) throw Error("字符串缺少结尾的" + end, first);
                        var d = text[i++];
                        if (d == end) break;
                        if (d == '\n') line++;
                        if (d == '\\' && i < text.Length)
                        {
                            var n = text[i++];
                            sb.Append(n switch { 'n' => '\n', 't' => '\t', _ => n });
                            continue;
                        }
                        sb.Append(d);
                    }
                    list.Add(new Token(text[start..i], 's', first, attached, sb.ToString()));
                }
                else if (Symbols.TryGetValue(c, out var sym))
                {
                    i++;
                    list.Add(new Token(sym, 'p', line, attached, text[start..i]));
                }
                else if (Delims.Contains(c))
                {
                    // Two-char operators are matched first; "</" and "/>" exist for tags. A lone
                    // "!" is rejected because only "!=" uses it.
                    var two = i + 1 < text.Length ? text.Substring(i, 2) : "";
                    var s = two is "==" or "!=" or ">=" or "<=" or "</" or "/>" ? two : c.ToString();
                    if (s == "!") throw Error("无法识别的符号!", line);
                    i += s.Length;
                    list.Add(new Token(s, 'p', line, attached));
                }
                else
                {
                    while (i < text.Length && IsNameChar(text[i])) i++;
                    // Everything else becomes a word token, such as keywords and bare identifiers.
                    list.Add(new Token(text[start..i], 'w', line, attached));
                }
                attached = true;
            }
            return list;
        }

        /// <summary>
        /// Parses top-level expressions until the tokens run out. pos is reset here, but noAngle is
        /// not.
        /// </summary>
        public List<Expr> Parse(string code, Ctx ctx, string path = "")
        {
            tokens = SliceText(code, path);
            pos = 0;
            var list = new List<Expr>();
            while (pos < tokens.Count) list.Add(ParseExpr());
            return list;
        }

        Token Peek => pos < tokens.Count ? tokens[pos] : null;

        /// <summary>
        /// Gives the line of the current token, the line of the last token at end of input, or 1
        /// for empty input.
        /// </summary>
        int Line => Peek?.Line ?? (tokens.Count > 0 ? tokens[^1].Line : 1);

        bool IsSym(string s, Token t = null)
        {
            t ??= Peek;
            // Only symbol and word tokens match, so a string literal never counts as a keyword or
            // symbol.
            return t != null && (t.Kind == 'p' || t.Kind == 'w') && t.Str == s;
        }

        Token Next()
        {
            if (pos >= tokens.Count) throw Error("代码不完整", Line);
            return tokens[pos++];
        }

        void Expect(string s)
        {
            if (!IsSym(s)) throw Error("缺少" + s + (Peek == null ? "" : "，遇到" + Peek.Text), Line);
            pos++;
        }

        Expr Node(TP tp, object val, List<Expr> list, int line) => new Expr(tp, val, list, line, path);

        /// <summary>
        /// Assignment binds loosest and groups to the right, so a = b = 1 parses as a = (b = 1).
        /// The left side must already be a name node. ":" becomes the full-width "：" operator,
        /// which Op.Assign stores through PutNow.
        /// </summary>
        Expr ParseExpr()
        {
            var left = ParseBin(0);
            if (IsSym("=") || IsSym(":"))
            {
                var t = Next();
                if (left.Tp != TP.Dot) throw Error("赋值的左边必须是名称", t.Line);
                var right = ParseExpr();
                return Node(TP.Op, t.Str == "=" ? "=" : "：", new() { left, right }, t.Line);
            }
            return left;
        }

        /// <summary>
        /// Each level parses its operands at the next level, then folds its operators left to
        /// right, so 1-2-3 becomes (1-2)-3. Past the last level, parsing drops to unary. While
        /// noAngle is set, level 3 stops, so a tag's "&gt;" is not read as greater-than.
        /// </summary>
        Expr ParseBin(int lv)
        {
            if (lv == Levels.Length) return ParseUnary();
            var left = ParseBin(lv + 1);
            while (Peek != null && Levels[lv].Any(op => IsSym(op)) && !(noAngle && lv == 3))
            {
                var t = Next();
                left = Node(TP.Op, t.Str, new() { left, ParseBin(lv + 1) }, t.Line);
            }
            return left;
        }

        /// <summary>
        /// 非 and - prefixes nest and bind tighter than every binary operator, ^ included, so -2^2
        /// parses as (-2)^2 and yields 4.
        /// </summary>
        Expr ParseUnary()
        {
            if (IsSym("非") || IsSym("-"))
            {
                var t = Next();
                return Node(TP.Op, t.Str == "-" ? "负" : "非", new() { ParseUnary() }, t.Line);
            }
            return ParsePrimary();
        }

        /// <summary>在括号里解析，比较运算符恢复可用</summary>
        T Inner<T>(System.Func<T> f)
        {
            var saved = noAngle;
            noAngle = false;
            try { return f(); }
            finally { noAngle = saved; }
        }

        /// <summary>
        /// Reads comma-separated expressions up to end and consumes end. A trailing comma is
        /// accepted: [1,2,] gives two items, and [] gives none.
        /// </summary>
        List<Expr> ParseList(string end)
        {
            return Inner(() =>
            {
                var items = new List<Expr>();
                while (!IsSym(end))
                {
                    items.Add(ParseExpr());
                    if (IsSym(",")) pos++;
                    else if (!IsSym(end)) throw Error("缺少" + end + (Peek == null ? "" : "，遇到" + Peek.Text), Line);
                }
                pos++;
                return items;
            });
        }

        /// <summary>
        /// The block node has a null Val, which Expr.Eval later binds to a context. Running out of
        /// input inside a block reports the line where it opened.
        /// </summary>
        Expr ParseBlock()
        {
            var line = Line;
            Expect("{");
            var stmts = Inner(() =>
            {
                var list = new List<Expr>();
                while (!IsSym("}"))
                {
                    if (Peek == null) throw Error("缺少}", line);
                    list.Add(ParseExpr());
                }
                return list;
            });
            pos++;
            return Node(TP.Brace, null, stmts, line);
        }

        /// <summary>
        /// A condition is written in square brackets and must hold exactly one expression.
        /// </summary>
        Expr ParseCond()
        {
            Expect("[");
            var cond = ParseList("]");
            if (cond.Count != 1) throw Error("条件必须是一个表达式", Line);
            return cond[0];
        }

        /// <summary>
        /// Following name tokens are joined only when attached, so "#a#b" is one chain while "#a
        /// #b" are two names.
        /// </summary>
        Expr ParseName(Token t)
        {
            var s = t.Str;
            while (Peek != null && Peek.Kind == 'n' && Peek.Attached) s += Next().Str;
            return Node(TP.Dot, s, new(), t.Line);
        }

        Expr ParsePrimary()
        {
            var t = Next();
            switch (t.Kind)
            {
                case 'i':
                    // Integer text too large for int becomes a Float.
                    return int.TryParse(t.Str, out var n) ? Node(TP.Int, n, new(), t.Line) : Node(TP.Float, decimal.Parse(t.Str), new(), t.Line);
                case 'f':
                    return Node(TP.Float, decimal.Parse(t.Str, CultureInfo.InvariantCulture), new(), t.Line);
                case 's':
                    return Node(TP.Str, t.Text, new(), t.Line);
                case 'n':
                    // A bare "@" directly followed by "[" starts a function literal, as in @[#x,
                    // #y] followed by a block. The bracket gives the parameter names, and the
                    // block gives the body.
                    if (t.Str == "@" && IsSym("[") && Peek.Attached)
                    {
                        pos++;
                        var ps = ParseList("]");
                        if (ps.Any(p => p.Tp != TP.Dot)) throw Error("函数的参数必须是名称", t.Line);
                        return Node(TP.Op, "函数", new() { Node(TP.Arr, 0, ps, t.Line), ParseBlock() }, t.Line);
                    }
                    var name = ParseName(t);
                    // A chain whose last segment starts with @ and is directly followed by "[" is
                    // a call. The name node goes first among the children, as Op.Call expects.
                    // With whitespace before "[", the name stands alone.
                    if (name.Names()[^1].StartsWith('@') && IsSym("[") && Peek.Attached)
                    {
                        pos++;
                        var args = ParseList("]");
                        args.Insert(0, name);
                        return Node(TP.Op, "调用", args, t.Line);
                    }
                    return name;
                case 'w':
                    switch (t.Str)
                    {
                        case "真": return Node(TP.Bool, true, new(), t.Line);
                        case "假": return Node(TP.Bool, false, new(), t.Line);
                        case "空": return Node(TP.None, 0, new(), t.Line);
                        // An else-if is written as 否则如果, or as 否则 followed by 如果, skipping one or
                        // two tokens. A plain 否则 block ends the chain. The parts alternate
                        // condition and block, with the optional else block last, in the layout
                        // Op.If reads.
                        case "如果":
                            var parts = new List<Expr> { ParseCond(), ParseBlock() };
                            while (true)
                            {
                                if (IsSym("否则如果") || (IsSym("否则") && pos + 1 < tokens.Count && IsSym("如果", tokens[pos + 1])))
                                {
                                    pos += Peek.Str == "否则" ? 2 : 1;
                                    parts.Add(ParseCond());
                                    parts.Add(ParseBlock());
                                }
                                else if (IsSym("否则"))
                                {
                                    pos++;
                                    parts.Add(ParseBlock());
                                    break;
                                }
                                else break;
                            }
                            return Node(TP.Op, "如果", parts, t.Line);
                        case "循环":
                            return Node(TP.Op, "循环", new() { ParseCond(), ParseBlock() }, t.Line);
                        // The bracket holds the collection and the loop variable's name. The
                        // children are collection, name and block, in the order Op.Each indexes
                        // them.
                        case "遍历":
                            Expect("[");
                            var each = ParseList("]");
                            if (each.Count != 2 || each[1].Tp != TP.Dot) throw Error("遍历需要集合和一个名称", t.Line);
                            each.Add(ParseBlock());
                            return Node(TP.Op, "遍历", each, t.Line);
                        case "返回":
                            // 返回 carries no value when followed by end of input, a closing bracket
                            // or a comma; otherwise it parses one expression.
                            var ends = Peek == null || IsSym("}") || IsSym("]") || IsSym(")") || IsSym(",");
                            return Node(TP.Op, "返回", ends ? new() : new() { ParseExpr() }, t.Line);
                    }
                    throw Error("无法识别的词" + t.Str, t.Line);
                case 'p':
                    switch (t.Str)
                    {
                        case "(":
                            // Parentheses return the inner expression itself with no grouping
                            // node. Inner re-enables comparisons even inside a tag.
                            var inner = Inner(ParseExpr);
                            Expect(")");
                            return inner;
                        case "[":
                            return Node(TP.Op, "【】", ParseList("]"), t.Line);
                        case "{":
                            // Steps back so that ParseBlock consumes the opening brace itself.
                            pos--;
                            return ParseBlock();
                        case "<":
                            // "<" starts a tag only when a word or name follows it; otherwise
                            // control falls through to the error below.
                            if (Peek != null && (Peek.Kind == 'w' || Peek.Kind == 'n')) return ParseTag(t);
                            break;
                    }
                    break;
            }
            throw Error("无法识别的符号" + t.Text, t.Line);
        }

        /// <summary>
        /// A plain word becomes a string name. A # or @ name becomes a name node, to be looked up
        /// at evaluation.
        /// </summary>
        Expr ParseTagName()
        {
            var t = Next();
            if (t.Kind == 'w') return Node(TP.Str, t.Str, new(), t.Line);
            if (t.Kind == 'n') return ParseName(t);
            throw Error("标签缺少名称", t.Line);
        }

        /// <summary>
        /// Attributes are #name = value pairs stored as assignment nodes, each value parsed by
        /// ParseUnary as a single operand. "/&gt;" closes a tag without children. Otherwise
        /// children are expressions up to "&lt;/", and the closing name's text must equal the
        /// opening one. noAngle is set for the tag's body so "&gt;" ends expressions instead of
        /// comparing. The children are wrapped in a Sub node.
        /// </summary>
        Expr ParseTag(Token open)
        {
            var tag = new Tag { Name = ParseTagName() };
            var saved = noAngle;
            noAngle = true;
            while (Peek != null && Peek.Kind == 'n')
            {
                var at = Next();
                var eq = Peek;
                Expect("=");
                tag.Attrs.Add(Node(TP.Op, "=", new() { Node(TP.Dot, at.Str, new(), at.Line), ParseUnary() }, eq.Line));
            }
            if (IsSym("/>"))
            {
                pos++;
            }
            else
            {
                Expect(">");
                var children = new List<Expr>();
                while (!IsSym("</"))
                {
                    if (Peek == null) throw Error("标签" + tag.Name.Str() + "缺少结束标签", open.Line);
                    children.Add(ParseExpr());
                }
                pos++;
                var close = ParseTagName();
                if (close.Str() != tag.Name.Str()) throw Error("结束标签" + close.Str() + "与" + tag.Name.Str() + "不匹配", close.Line);
                Expect(">");
                tag.Children = Node(TP.Sub, 0, children, open.Line);
            }
            noAngle = saved;
            return Node(TP.Tag, tag, new(), open.Line);
        }
    }
}
