/*
 * Implements nested variable scopes. Each Ctx holds its own name-to-Expr map and a link to its
 * enclosing Ctx, and lookups, assignments and removals walk that chain outward. Assigning to an
 * existing name copies the new value into the stored Expr instead of replacing it, while a new
 * name stores v.Dup(). Env keeps static process-wide state and prints through the @显示 native
 * looked up in LibCtx.
 */
using System;
using System.Collections.Generic;
using Qing.Lang;

namespace Qing.Lang
{
    public class Ctx
    {
        /// <summary>
        /// Enclosing scope; null marks the root, which Remove refuses to delete from.
        /// </summary>
        public Ctx Father;
        public Dictionary<string, Expr> Map { get; set; } = new Dictionary<string, Expr>();
        public CtxTp Tp;

        public Ctx(CtxTp tp = CtxTp.Default)
        {
            Father = null;
            Tp = tp;
        }

        public Ctx(Ctx f, CtxTp tp = CtxTp.Default)
        {
            Father = f;
            Tp = tp;
        }

        public void SetFather(Ctx f)
        {
            Father = f;
        }

        /// <summary>
        /// Touches only this scope: an existing entry is updated in place through Copy, so holders
        /// of that Expr see the change.
        /// </summary>
        public void PutNow(string k, Expr v)
        {
            if (Map.ContainsKey(k))
            {
                Map[k].Copy(v);
                return;
            }
            Map[k] = v.Dup();
        }

        /// <summary>
        /// Updates the nearest scope already holding k, but never looks inside the root from a
        /// child. Example: with chain A→B→Root and k only in Root, Put on A checks A, then B, and
        /// because B's father is Root it stores k in B, shadowing Root's entry. Called on the root
        /// itself, the loop is skipped and k goes into the root.
        /// </summary>
        public void Put(string k, Expr v)
        {
            Ctx u = this;
            while (!u.Map.ContainsKey(k) && u.Father != null)
            {
                if (u.Father.Father == null)
                {
                    u.Map[k] = v.Dup(); // 把声明变量放在全局上下文
                    return;
                }
                else
                {
                    u = u.Father;
                }
            }
            if (u.Map.ContainsKey(k))
            {
                u.Map[k].Copy(v);
                return;
            }
            u.Map[k] = v.Dup();
        }

        public Expr GetNow(string k)
        {
            return Map.GetValueOrDefault(k, new Expr(TP.None, 0));
        }

        /// <summary>
        /// Unlike Put, this does search the root; a miss everywhere yields a fresh None Expr.
        /// </summary>
        public Expr Get(string k)
        {
            Ctx u = this;
            while (!u.Map.ContainsKey(k) && u.Father != null)
            {
                u = u.Father;
            }
            return u.Map.GetValueOrDefault(k, new Expr(TP.None, 0));
        }

        public Expr RemoveNow(string k)
        {
            if (Map.ContainsKey(k))
            {
                Map.Remove(k);
                return new Expr(TP.Bool, true);
            }
            return new Expr(TP.Bool, false);
        }

        /// <summary>
        /// Only the nearest scope holding k is considered, so if that scope is the root the result
        /// is false and outer entries stay.
        /// </summary>
        public Expr Remove(string k)
        {
            Ctx u = this;
            while (u != null)
            {
                if (u.Map.ContainsKey(k))
                {
                    if (u.Father == null)
                    {
                        return new Expr(TP.Bool, false);
                    }
                    u.Map.Remove(k);
                    return new Expr(TP.Bool, true);
                }
                u = u.Father;
            }
            return new Expr(TP.Bool, false);
        }

        /// <summary>
        /// Dup and Clone keep the same Father and Tp and differ only in copying entries with
        /// Expr.Dup or Expr.Clone.
        /// </summary>
        public Ctx Dup()
        {
            var newMap = new Ctx(Tp);
            newMap.Father = Father;
            foreach (var key in Map.Keys)
            {
                newMap.Map[key] = Map[key].Dup();
            }
            return newMap;
        }

        public Ctx Clone()
        {
            var newMap = new Ctx(Tp);
            newMap.Father = Father;
            foreach (var key in Map.Keys)
            {
                newMap.Map[key] = Map[key].Clone();
            }
            return newMap;
        }
    }

    public class Env
    {
        public static string Version { get; set; } = "1.0";
        public static int Threads { get; set; } = 1;

        public static Ctx LibCtx { get; set; }
        public static Ctx UsrCtx { get; set; }

        public static Dictionary<string, Expr> ModuleMap { get; set; } = new Dictionary<string, Expr>();

        public static Object ConsoleGUI { get; set; } = null;

        public static List<System.Timers.Timer> Timers { get; set; } = new();

        /// <summary>
        /// LibCtx must be assigned before either overload runs.
        /// </summary>
        public static void ConsoleLog(string msg)
        {
            LibCtx.GetNow("@显示").Native().Run(new List<Expr> { new Expr(TP.Str, msg) }, LibCtx);
        }

        public static void ConsoleLog(Expr expr)
        {
            LibCtx.GetNow("@显示").Native().Run(new List<Expr> { expr }, LibCtx);
        }
    }
}
