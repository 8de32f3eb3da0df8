/*
 * Exposes MAUI views to the Qing script language as objects whose Map entries bind script property
 * names to view properties. QBaseView registers the common bindings and Init links a tap to a
 * script function; QBasePageObj wraps a page instead, adjusts the bindings and forwards child
 * edits to it. GUIProp writes run on the UI thread while the caller waits.
 */
using Microsoft.Maui.Storage;
using Qing.Lang;

namespace SolriVex.GUI
{

    public class QBasePageObj : QBaseView
    {
        public QBasePage page;
        public QBasePageObj()
        {
            page = new QBasePage();
            Raw = page;
            // The base QBaseView constructor has already run, so the background entry is
            // overwritten here and the size, position and alignment entries are removed below.
            Map["#标题"] = new Expr(TP.Prop, new QBasePage.BindTitle(this));
            Map["#标题字号"] = new Expr(TP.Prop, new QBasePage.BindTitleFontSize(this));
            Map["#标题颜色"] = new Expr(TP.Prop, new QBasePage.BindTitleColor(this));
            Map["#背景色"] = new Expr(TP.Prop, new QBasePage.BindBackgroundColor(this));
            Map.Remove("#宽");
            Map.Remove("#高");
            Map.Remove("#X");
            Map.Remove("#Y");
            Map.Remove("#Z");
            Map.Remove("#横向对齐");
            Map.Remove("#纵向对齐");
        }

        public override bool AddChild(View element, int idx)
        {
            return page.AddChild(element, idx);
        }

        public override bool RemoveChild(int idx)
        {
            return page.RemoveChild(idx);
        }

        public override bool RemoveChild(View element)
        {
            return page.RemoveChild(element);
        }
    }

    public class QBaseView : Obj
    {
        public int x = 0;
        public int y = 0;
        public int z = 0;
        public int w = 0;
        public int h = 0;
        public bool absPosition = false;

        /// <summary>
        /// Default child hooks report success without changing anything; QBasePageObj overrides
        /// them to act on its page.
        /// </summary>
        public virtual bool AddChild(View element, int idx)
        {
            return true;
        }

        public virtual bool RemoveChild(int idx)
        {
            return true;
        }

        public virtual bool RemoveChild(View element)
        {
            return true;
        }


        public string name = "";
        public string className = "";
        public List<Expr> Children = new();
        public Expr TappedAction = Expr.NoneExpr;

        public QBaseView()
        {
            Map["#名"] = new Expr(TP.Prop, new BindName(this));
            Map["#类"] = new Expr(TP.Prop, new BindClass(this));
            Map["#宽"] = new Expr(TP.Prop, new BindWidth(this));
            Map["#高"] = new Expr(TP.Prop, new BindHeight(this));
            Map["#背景色"] = new Expr(TP.Prop, new BindBackground(this));
            Map["#X"] = new Expr(TP.Prop, new BindX(this));
            Map["#Y"] = new Expr(TP.Prop, new BindY(this));
            Map["#Z"] = new Expr(TP.Prop, new BindZ(this));
            Map["#横向对齐"] = new Expr(TP.Prop, new BindHorizontalOptions(this));
            Map["#纵向对齐"] = new Expr(TP.Prop, new BindVerticalOptions(this));
            Map["@点击命令"] = new Expr(TP.Prop, new BindTapped(this));
        }

        /// <summary>
        /// Raw must already be a View or nothing is added, and each call adds another recognizer.
        /// TappedAction is read at tap time, so later changes apply without calling Init again.
        /// </summary>
        public void Init()
        {
            if (Raw is not View view) return;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                if (TappedAction.Tp == TP.Func)
                {
                    // Runs the function with no arguments in its own bound context.
                    TappedAction.Func().Run(new List<Expr>(), TappedAction.Func().BindCtx);
                }
            };
            view.GestureRecognizers.Add(tap);
        }
    }

    //get set imp
    public abstract class GUIProp : Qing.Lang.Prop
    {
        public GUIProp(Obj obj) : base(obj)
        {

        }

        public override Expr Qset(Expr val, Ctx ctx = null)
        {
            bool finish = false;
            // This thread polls the flag every 10 ms, so Qset returns only once Gset has finished
            // or thrown; errors are logged by message, not rethrown, and val is returned either
            // way.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Gset(val, ctx);
                }
                catch (Exception err)
                {
                    Qing.Lang.Env.ConsoleLog(err.Message);
                }
                finally
                {
                    finish = true;
                }
            });
            while(!finish)
            {
                Thread.Sleep(10);
            }


            return val;
        }

        /// <summary>
        /// Applies the value to the view; Qset calls it on the main thread.
        /// </summary>
        public abstract Expr Gset(Expr val, Ctx ctx = null);
    }

}
