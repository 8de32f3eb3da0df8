/*
 * Wraps a repeating System.Timers.Timer as a script object whose body runs on every tick. The
 * constructor registers the timer in Env.Timers and exposes 启动, 停止, 间隔 and 忽略异常 through Map; the
 * timer stays idle until 启动 is called. Each tick runs on a thread-pool thread, skips itself while
 * an earlier tick is still running, and prints any error result, stopping the timer when IgnoreErr
 * is false.
 */
using System;
using System.Collections.Generic;
using Qing.Lang;

namespace Qing.Proto
{
    public class TimerObj : Obj
    {

        public Expr Body { get; set; } = Expr.NoneExpr;
        public int Span { get; set; } = 1000;
        public bool IgnoreErr { get; set; } = true;

        /// <summary>
        /// Argument list handed to a Func body on every tick.
        /// </summary>
        public List<Expr> defaultTimeUpArgs = new List<Expr>();
        /// <summary>
        /// Held by TimerUp so at most one tick body runs at a time.
        /// </summary>
        readonly object busy = new object();

        public TimerObj(int span, Expr body, bool ignoreErr = true)
        {
            System.Timers.Timer timer = new System.Timers.Timer(span);
            timer.AutoReset = true; // 设置重复计时
            timer.Elapsed += TimerUp;
            Raw = timer;
            Span = span;
            Body = body;
            IgnoreErr = ignoreErr;
            Env.Timers.Add(timer);

            Map["@启动"] = new Expr(new TimerStart());
            Map["@停止"] = new Expr(new TimerStop());
            Map["#间隔"] = new Expr(TP.Prop, new BindSpan(this));
            Map["#忽略异常"] = new Expr(TP.Prop, new BindIgnoreErr(this));
        }

        void TimerUp(object sender, System.Timers.ElapsedEventArgs e)
        {
            // 上一次还没执行完时跳过这一次，免得两个线程同时在同一个上下文里执行
            if (!System.Threading.Monitor.TryEnter(busy)) return;
            try
            {
                var timer = (System.Timers.Timer)Raw;
                Ctx ctx = null;
                Expr expr = Expr.NoneExpr;
                // A brace block is evaluated in its own context and a function runs in its bound
                // context; any other body type leaves expr as None, so that tick does nothing.
                if (Body.Tp == TP.Brace)
                {
                    ctx = Body.Ctx();
                    expr = Expr.EvalExprs(Body.List, ctx);
                }
                else if (Body.Tp == TP.Func)
                {
                    var func = Body.Func();
                    ctx = func.BindCtx;
                    expr = func.Run(defaultTimeUpArgs, ctx);
                }
                if (expr.Tp == TP.Err)
                {
                    Env.LibCtx.GetNow("@显示").Native().Run(new List<Expr>() { expr }, ctx);
                    // Stopping here leaves the timer in Env.Timers, unlike 停止.
                    if (!IgnoreErr)
                    {
                        timer.Stop();
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(busy);
            }
        }

        class TimerStart : Native
        {
            public override string Name { get; set; } = "启动";
            public override string Desc { get; set; } = "可选参数1-逻辑，返回逻辑；启动定时器，可选参数1设置是否忽略异常，默认为真";
            public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
            {
                // A first argument overwrites IgnoreErr; with none, the current setting is kept.
                if (args.Count > 0)
                {
                    ((TimerObj)obj).IgnoreErr = args[0].ToBool();
                }
                ((System.Timers.Timer)obj.Raw).Start(); // 启动定时器
                return new Expr(TP.Bool, true);
            }
        }

        class TimerStop : Native
        {
            public override string Name { get; set; } = "停止";
            public override string Desc { get; set; } = "无参，返回逻辑；停止定时器";
            public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
            {
                // Map entries stay in place, so 启动 can start the timer again after this.
                var timer = (System.Timers.Timer)obj.Raw;
                timer.Stop();
                Env.Timers.Remove(timer);
                return new Expr(TP.Bool, true);
            }
        }

        class BindSpan : Prop
        {
            public BindSpan(Obj obj) : base(obj) { }
            public override Expr Qget(Ctx ctx = null)
            {
                return new Expr(TP.Int, ((TimerObj)obj).Span);
            }
            /// <summary>
            /// Span is only read when the Timer is built, so assignment is refused with an error
            /// value.
            /// </summary>
            public override Expr Qset(Expr val, Ctx ctx = null)
            {
                return Expr.Err("无法修改定时器间隔时间");
            }
        }

        class BindIgnoreErr : Prop
        {
            public BindIgnoreErr(Obj obj) : base(obj) { }
            public override Expr Qget(Ctx ctx = null)
            {
                return new Expr(TP.Bool, ((TimerObj)obj).IgnoreErr);
            }
            /// <summary>
            /// Stores val.ToBool() but returns val as given.
            /// </summary>
            public override Expr Qset(Expr val, Ctx ctx = null)
            {
                ((TimerObj)obj).IgnoreErr = val.ToBool();
                return val;
            }
        }
    }
}
