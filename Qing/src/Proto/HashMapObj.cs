/*
 * Provides script-level hash table and hash set objects whose keys can be any expression value.
 * Each key is reduced to a string by Expr2Key: the type name followed by the value's text form, or
 * by the underlying value's hash code for other types. That string indexes a Dictionary kept in
 * Raw. The table stores the key together with its value, so the original key can be returned.
 * Creator natives fill a new object from an array argument, and the "@"-named natives in Map cast
 * Raw back to the dictionary type chosen in the constructor, so Raw has to keep that type.
 */
using System;
using System.Collections.Generic;
using Qing.Lang;

namespace Qing.Proto
{
    /// <summary>
    /// Builds a hash table from an optional array of pairs; with no argument, or a first argument
    /// that is not an array, the table comes back empty.
    /// </summary>
    class CreateHashMapObj :Native{
        public override string Name { get; set; } = "创建哈希表";
        public override string Desc { get; set; } = "参数1-数组，返回哈希表对象；创建哈希表";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            var hashmap = new HashMapObj();
            if(args.Count > 0 && args[0].Tp == TP.Arr){
                foreach(var item in args[0].List){
                    // Each element must be an array with at least two items, and items after the
                    // second are ignored; for example [[1,"a"],[2,"b"]] yields two entries. One
                    // malformed element returns an error expression, and pairs set before it are
                    // discarded with the table.
                    if(item.Tp != TP.Arr || item.List.Count < 2){
                        return Expr.Err("创建哈希表的初始化参数有误");
                    }
                    // A repeated key overwrites the earlier value, because Set replaces whatever
                    // is stored under the same key string.
                    hashmap.Set(item.List[0], item.List[1]);
                }
            }
            return new Expr(TP.Obj, hashmap);
        }
    }
    /// <summary>
    /// Raw maps each derived key string to a tuple of the stored key and its value.
    /// </summary>
    public class HashMapObj : Obj{
        public HashMapObj(): base(){
            Raw = new Dictionary<string, (Expr, Expr)>();
            Map["@设"] = new(new DictSet());
            Map["@取"] = new(new DictGet());
            Map["@删除"] = new(new DictRemove());
            Map["@包含"] = new(new DictContainsKey());
            Map["@数量"] = new(new DictCount());
            Map["@转数组"] = new(new Dict2Arr());
        }
        /// <summary>
        /// Putting the type name first keeps keys of different types apart even when their text
        /// forms are equal.
        /// </summary>
        public static string Expr2Key(Expr key){
            // none,bin,bool,int,float,str,arr 用其字符串形式
            // 其他类型的值是其哈希值
            var s = key.Tp.ToString();
            switch(key.Tp){
                case TP.None:
                case TP.Bin:
                case TP.Bool:
                case TP.Int:
                case TP.Float:
                case TP.Arr:
                    s += key.ToStr();
                    break;
                case TP.Str:
                    s += key.Str();
                    break;
                default:
                    // For these types the key is built from the value's GetHashCode, so two values
                    // with equal hash codes map to the same entry.
                    s += key.Val.GetHashCode().ToString();
                    break;
            }
            return s;
        }
        public int Set(Expr key,Expr val){
            var s = Expr2Key(key);
            var d = (Dictionary<string,(Expr,Expr)>)Raw;
            // The check has to happen before the write, because after the assignment the key is
            // always present.
            var flag = d.ContainsKey(s);
            // The key is stored through key.Dup(), and the value is stored as passed.
            d[s] = (key.Dup(), val);
            // 插入返回1，更新返回0
            if(flag)return 0;
            return 1;
        }
        /// <summary>
        /// Looks a key up by its derived string; when it is absent, returns def, or Expr.NoneExpr
        /// if def is null.
        /// </summary>
        public Expr GetOrDefault(Expr key, Expr? def = null){
            var s = Expr2Key(key);
            var d = (Dictionary<string,(Expr,Expr)>)Raw;
            if(d.ContainsKey(s))return d[s].Item2;
            // 键不存在返回空表达式
            if(def == null)return Expr.NoneExpr;
            return def;
        }
        public bool ContainsKey(Expr key){
            var s = Expr2Key(key);
            return ((Dictionary<string, (Expr,Expr)>)Raw).ContainsKey(s);
        }
        class DictGet: Native{
            public override string Name { get; set; } = "取";
            public override string Desc { get; set; } = "参数1-任意，可选参数2-任意，返回任意类型；参数1作为键，获取对应的值，键不存在是返回空或参数2的值";
            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                // The receiver is cast to HashMapObj before the arguments are checked, so a call
                // without one fails here, not with the error below.
                var dict = (HashMapObj)obj!;
                // With two or more arguments the second is the default and any further ones are
                // ignored; with none an error expression is returned.
                if(args.Count > 1)return dict.GetOrDefault(args[0],args[1]);
                else if(args.Count > 0){
                    return dict.GetOrDefault(args[0]);
                }
                return Expr.Err("哈希表@取 函数需要至少1个参数");
            }
        }
        class DictSet: Native{
            public override string Name { get; set; } = "设";
            public override string Desc { get; set; } = "参数1-任意，参数2-任意，返回整数；参数1作为键，设置为参数2对应的值，插入返回1，更新返回0";
            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                var dict = (HashMapObj)obj!;
                // Arguments beyond the first two are ignored.
                if(args.Count < 2){
                    return Expr.Err("哈希表@设 函数需要至少2个参数");
                }
                // Wraps Set's result as an Int: 1 when the key was new, 0 when an existing value
                // was replaced.
                return new Expr(TP.Int, dict.Set(args[0], args[1]));
            }
        }
        class DictRemove: Native{
            public override string Name { get; set; } = "删除";
            public override string Desc { get; set; } = "参数1-任意，返回逻辑；参数1作为键，从哈希表中删除键值对";
            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                if(args.Count < 1){
                    return Expr.Err("哈希表@删除 函数需要至少1个参数");
                }
                var dict = (Dictionary<string, (Expr,Expr)>)obj!.Raw;
                // Removal derives the key string the same way Set does, so any value that Set
                // accepted can be removed with an equal value.
                var s = Expr2Key(args[0]);
                if(dict.ContainsKey(s)){
                    dict.Remove(s);
                    // Reports success as Int 1 and a missing key as Int 0, although Desc describes
                    // the result as a logical value.
                    return new Expr(TP.Int, 1);
                }
                return new Expr(TP.Int, 0);
            }
        }
        class DictContainsKey: Native{
            public override string Name { get; set; } = "包含";
            public override string Desc { get; set; } = "参数1-任意，返回逻辑；参数1作为键，判断哈希表是否包含键";
            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                if(args.Count < 1){
                    return Expr.Err("哈希表@包含 函数需要至少1个参数");
                }
                var dict = (Dictionary<string, (Expr,Expr)>)obj!.Raw;
                // Only the derived key string is checked; the stored value plays no part.
                return new Expr(TP.Bool, dict.ContainsKey(Expr2Key(args[0])));
            }
        }
        class DictCount: Native{
            public override string Name { get; set; } = "数量";
            public override string Desc { get; set; } = "无参，返回整数；返回哈希表中键值对数量";
            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                var dict = (Dictionary<string, (Expr,Expr)>)obj!.Raw;
                // The count is the number of distinct key strings, so values that share a key
                // string count once.
                return new Expr(TP.Int, dict.Count);
            }
        }
        class Dict2Arr: Native{
            public override string Name { get; set; } = "转数组";
            public override string Desc { get; set; } = "无参，返回数组；将哈希表转为数组";
            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                // 将哈希表转换为二维数组
                var dict = (Dictionary<string, (Expr,Expr)>)obj!.Raw;
                List<Expr> s = new();
                // Order follows the Dictionary's enumeration. Each entry becomes a two-item array
                // [key, value], the same shape CreateHashMapObj accepts, so the result can rebuild
                // an equivalent table; for example a table holding 1→"a" gives [[1,"a"]].
                foreach(var item in dict.Values){
                    List<Expr> e = new();
                    e.Add(item.Item1);
                    e.Add(item.Item2);
                    s.Add(new Expr(TP.Arr, 0, e));
                }
                return new Expr(TP.Arr, 0, s);
            }
        }
    }
    /// <summary>
    /// Builds a hash set from an optional array; every element is added, duplicates are ignored,
    /// and a missing or non-array argument gives an empty set.
    /// </summary>
    class CreateHashSetObj :Native{
        public override string Name { get; set; } = "创建哈希集";
        public override string Desc { get; set; } = "参数1-数组，返回哈希集对象；创建哈希集";
        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            var set = new HashSetObj();
            if(args.Count > 0 && args[0].Tp == TP.Arr){
                foreach(var item in args[0].List){
                    set.Add(item);
                }
            }
            return new Expr(TP.Obj, set);
        }
    }
    /// <summary>
    /// Raw maps each derived key string to the stored element.
    /// </summary>
    public class HashSetObj : Obj{
        public HashSetObj(): base(){
            Raw = new Dictionary<string, Expr>();
            Map["@添加"] = new(new SetAdd());
            Map["@删除"] = new(new SetRemove());
            Map["@包含"] = new(new SetContains());
            Map["@数量"] = new(new SetCount());
            Map["@转数组"] = new(new Set2Arr());
        }
        /// <summary>
        /// Uses the same key derivation as HashMapObj.Expr2Key, so a value produces the same key
        /// string in a set and in a table.
        /// </summary>
        public static string Expr2Key(Expr key){
            // none,bin,bool,int,float,str,arr 用其字符串形式
            // 其他类型的值是其哈希值
            var s = key.Tp.ToString();
            switch(key.Tp){
                case TP.None:
                case TP.Bin:
                case TP.Bool:
                case TP.Int:
                case TP.Float:
                case TP.Arr:
                    s += key.ToStr();
                    break;
                case TP.Str:
                    s += key.Str();
                    break;
                default:
                    s += key.Val.GetHashCode().ToString();
                    break;
            }
            return s;
        }
        /// <summary>
        /// The first insertion wins: if the key string already exists, 0 is returned and the stored
        /// element is kept; otherwise val.Dup() is stored and 1 is returned.
        /// </summary>
        public int Add(Expr val){
            var s = Expr2Key(val);
            var d = (Dictionary<string,Expr>)Raw;
            if(d.ContainsKey(s))
                return 0;
            d[s] = val.Dup();
            return 1;
        }
        /// <summary>
        /// Returns the stored element rather than the argument, or def, or Expr.NoneExpr when
        /// nothing matches and def is null.
        /// </summary>
        public Expr GetOrDefault(Expr key, Expr? def = null){
            var s = Expr2Key(key);
            var d = (Dictionary<string,Expr>)Raw;
            if(d.ContainsKey(s))return d[s];
            // 键不存在返回空表达式
            if(def == null)return Expr.NoneExpr;
            return def;
        }
        public bool ContainsKey(Expr key){
            var s = Expr2Key(key);
            return ((Dictionary<string, Expr>)Raw).ContainsKey(s);
        }
        class SetAdd: Native{
            public override string Name { get; set; } = "添加";
            public override string Desc { get; set; } = "参数1-任意，返回整数；将参数1对应的值添加到哈希集中，若已存在返回0，否则返回1";
            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                // As with the table, the receiver is cast before the arguments are checked.
                var set = (HashSetObj)obj!;
                if(args.Count < 1){
                    return Expr.Err("哈希集@添加 函数需要至少1个参数");
                }
                return new Expr(TP.Int, set.Add(args[0]));
            }
        }
        class SetRemove: Native{
            public override string Name { get; set; } = "删除";
            public override string Desc { get; set; } = "参数1-任意，返回整数；从哈希集中删除参数1对应的值，若值存在返回1，否则返回0";
            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                if(args.Count < 1){
                    return Expr.Err("哈希表@包含 函数需要至少1个参数");
                }
                var dict = (Dictionary<string, Expr>)obj!.Raw;
                // Returns Int 1 when the element was present and removed, and 0 otherwise.
                var s = Expr2Key(args[0]);
                if(dict.ContainsKey(s))
                {
                    dict.Remove(s);
                    return new Expr(TP.Int, 1);
                }
                return new Expr(TP.Int, 0);
            }
        }
        class SetContains: Native{
            public override string Name { get; set; } = "包含";
            public override string Desc { get; set; } = "参数1-任意，返回逻辑；参数1作为键，判断哈希集是否包含键";
            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                if(args.Count < 1){
                    return Expr.Err("哈希表@包含 函数需要至少1个参数");
                }
                var dict = (Dictionary<string, Expr>)obj!.Raw;
                // The argument is reduced with Expr2Key, so membership follows the same
                // type-and-text or hash-code rules as Add.
                return new Expr(TP.Bool, dict.ContainsKey(Expr2Key(args[0])));
            }
        }
        class SetCount: Native{
            public override string Name { get; set; } = "数量";
            public override string Desc { get; set; } = "无参，返回整数；返回哈希集中值的数量";
            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                var set = (Dictionary<string, Expr>)obj!.Raw;
                // Each distinct key string counts once, so this matches the number of successful
                // Add calls minus removals.
                return new Expr(TP.Int, set.Count);
            }
        }
        class Set2Arr: Native{
            public override string Name { get; set; } = "转数组";
            public override string Desc { get; set; } = "无参，返回数组；将哈希集转为数组";
            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                // 将哈希集转换为数组
                var dict = (Dictionary<string, Expr>)obj!.Raw;
                List<Expr> s = new();
                // Unlike the table's conversion, this gives a flat array of elements, which
                // CreateHashSetObj accepts back as input.
                foreach(var item in dict.Values){
                    s.Add(item);
                }
                return new Expr(TP.Arr, 0, s);
            }
        }
    }
}
