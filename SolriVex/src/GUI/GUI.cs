/*
 * Exposes two script-callable natives: one turns tag expressions into MAUI controls, and one
 * pushes page controls onto the main page's navigation stack. InitGUILib registers both natives in
 * a context. Each native queues its work on the UI thread with MainThread.BeginInvokeOnMainThread,
 * then polls a local result every 10 ms until the queued delegate replaces the NoneExpr
 * placeholder. MakeView does the conversion: it resolves the tag name and creates the matching
 * QBaseView. It then applies each attribute through a bound GUIProp or as a plain member, and
 * builds child tags recursively, adding each child to both the native control and the view's
 * Children list.
 */
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Qing.Lang;
using System;
using System.Collections.Generic;

namespace SolriVex.GUI
{
    public class GUI
    {
        /// <summary>
        /// Native that accepts either a page object that is already built or a tag. A tag is first
        /// built with MakeView and is rejected unless it yields a page object. The result is the
        /// page expression or an error expression.
        /// </summary>
        public class ShowGUI : Native
        {
            public override string Name { get; set; } = "显示窗口";
            public override string Desc { get; set; } = "参数1-标签|控件对象，返回控件对象；显示窗口控件对象，如果传入的是标签则先转成控件对象，注意如果传入对象，必须是窗口控件";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
            {
                // Only the first argument is read; any further arguments are ignored.
                if (args.Count == 0)return Expr.Err("显示窗口函数的参数不足");
                if (args[0].Tp == TP.Obj && 
                    (args[0].Obj() is QBasePageObj))
                {
                    // NoneExpr serves as the "not finished" marker. The UI-thread delegate
                    // overwrites res with the page or an error, and the loop below waits for that
                    // reference to change.
                    Expr res = Expr.NoneExpr;
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            // PushAsync is started but not awaited, so res is set as soon as the
                            // push has been requested.
                            MainPage.Instance.Navigation.PushAsync(args[0].Obj().Raw as QBasePage);
                            res = args[0];
                        }
                        catch (Exception ex)
                        {
                            res = Expr.Err(ex.Message);
                        }
                        return;
                    });
                    // Blocks the calling thread, checking every 10 ms, until the queued delegate
                    // has assigned res.
                    while (res == Expr.NoneExpr){System.Threading.Thread.Sleep(10); }
                    return res;
                }
                if (args[0].Tp == TP.Tag)
                {
                    Expr res = Expr.NoneExpr;
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            var c= GUI.MakeView(args[0], ctx, obj);
                            // The built object must be a page. Any other control tag produces an
                            // error expression instead of navigating.
                            if(c.Tp != TP.Obj || !(c.Obj() is QBasePageObj))
                            {
                                res = Expr.Err("显示窗口函数只能接受窗口标签");
                                return;
                            }
                            MainPage.Instance.Navigation.PushAsync(c.Obj().Raw as QBasePage);
                            res = c;
                        }
                        catch (Exception ex)
                        {
                            res = Expr.Err(ex.Message);
                        }
                        return;
                    });
                    while (res == Expr.NoneExpr) { System.Threading.Thread.Sleep(10); }
                    return res;
                }
                return Expr.Err("显示窗口函数的参数有误");
            }
        }
        /// <summary>
        /// Native that builds a control from a tag on the UI thread and returns it without
        /// displaying it; a non-tag argument yields an error expression.
        /// </summary>
        public class BuildGUI : Native
        {
            public override string Name { get; set; } = "生成图形";
            public override string Desc { get; set; } = "参数1-标签，返回控件对象；解析传入的标签，转换成控件对象。";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null)
            {
                if (args.Count == 0) return Expr.Err("生成图形函数的参数不足");
                if (args[0].Tp == TP.Tag)
                {
                    Expr res = Expr.NoneExpr;
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            // Exceptions thrown by MakeView, such as an unknown tag name or a
                            // non-string name, become error expressions instead of escaping the
                            // UI-thread delegate.
                            res = GUI.MakeView(args[0], ctx, obj);
                        }
                        catch (Exception ex)
                        {
                            res = Expr.Err(ex.Message);
                        }
                        return;
                    });
                    while (res == Expr.NoneExpr) { System.Threading.Thread.Sleep(10); }
                    return res;
                }
                return Expr.Err("生成图形函数的参数有误");
            }
        }


        /// <summary>
        /// Stores both natives directly in ctx, with the '@' prefix included in the stored names.
        /// </summary>
        public static void InitGUILib(Ctx ctx)
        {
            ctx.PutNow("@显示窗口", new Expr(new ShowGUI()));
            ctx.PutNow("@生成图形", new Expr(new BuildGUI()));
        }

        /// <summary>
        /// Both natives call this inside their main-thread delegate. It throws on a non-tag input,
        /// a name that is not a string, or an unrecognized name. Otherwise it returns an Obj
        /// expression wrapping the new view, with all attributes and children applied.
        /// </summary>
        public static Expr MakeView(Expr expr, Ctx ctx, Obj? obj)
        {
            //获取标签
            if (expr.Tp != TP.Tag) throw new Exception("只能通过标签生成图形");
            var tg = expr.Tag();
            //获取具体的名称
            var nm = tg.Name;
            // A dotted name is evaluated in ctx, so the control kind can come from a variable; the
            // result must still be a string.
            if (nm.Tp == TP.Dot)
            {
                nm = nm.Eval(ctx);
            }
            if (nm.Tp != TP.Str) throw new Exception("图形标签的名称类型有误" + nm.ToStr());
            //创建图形控件
            QBaseView view = null;
            // The names are compared one after another. Because they are all distinct, at most one
            // branch assigns view. Both 标签 and 文本标签 create a LabelView.
            if (nm.Str() == "窗口")
            {
                view = new QBasePageObj();
            }
            if (nm.Str() == "标签")
            {
                view = new LabelView();
            }
            if (nm.Str() == "文本标签")
            {
                view = new LabelView();
            }
            if (nm.Str() == "图片")
            {
                view = new ImageView();
            }
            if (nm.Str() == "按钮")
            {
                view = new ButtonView();
            }
            if (nm.Str() == "输入框")
            {
                view = new EntryView();
            }
            if (nm.Str() == "文本框")
            {
                view = new EditorView();
            }
            if (nm.Str() == "面板")
            {
                view = new PanelView();
            }
            if (nm.Str() == "行面板")
            {
                view = new RowPanelView();
            }
            if (nm.Str() == "列面板")
            {
                view = new ColPanelView();
            }
            if (nm.Str() == "单选框")
            {
                view = new RadioButtonView();
            }
            if (nm.Str() == "复选框")
            {
                view = new CheckBoxView();
            }
            if (nm.Str() == "下拉框")
            {
                view = new PickerView();
            }
            if (nm.Str() == "列表框")
            {
                view = new ListBoxView();
            }
            if (nm.Str() == "开关按钮")
            {
                view = new SwitchView();
            }
            if (nm.Str() == "日期选择器")
            {
                view = new DatePickerView();
            }           
            if (nm.Str() == "时间选择器")
            {
                view = new TimePickerView();
            }
            if (nm.Str() == "滚动面板")
            {
                view = new ScrollPanelView();
            }
            // An unrecognized name throws here, and the calling native turns that into an error
            // expression.
            if (view == null) throw new Exception("无法识别的标签--" + nm.Str());
            // Init runs after construction, before any layout flag, attribute or child is applied.
            view.Init();
            //设置控件元素
            if (view.Raw is Microsoft.Maui.Controls.View && !(view.Raw is Microsoft.Maui.Controls.Layout))
            {
                (view.Raw as Microsoft.Maui.Controls.View).LayoutFlags(AbsoluteLayoutFlags.PositionProportional).LayoutBounds(0.5, 0.5); //设置相对值
            }
            //获取控件
            Expr viewExpr = new Expr(TP.Obj, view);
            //迭代设置属性
            foreach (var at in tg.Attrs)
            {
                //这里需要判断一下，当前对象是否存在对应的属性
                if (view.Map.ContainsKey(at.List[0].Str()))
                {
                    //检查控件是否有对应的绑定属性，才能绑定
                    Expr prop = view.GetNow(at.List[0].Str());
                    // Each attribute node holds its name at index 0 and its value expression at
                    // index 1. A GUIProp entry routes the value to the native control; any other
                    // existing map entry is overwritten with the evaluated value.
                    if (prop.Tp == TP.Prop)
                    {
                        // The '#类' attribute passes the whole unevaluated attribute node to Qset
                        // instead of an evaluated value, leaving its interpretation to that
                        // property.
                        if (at.List[0].Str() == "#类")
                        {
                            prop.Prop().Qset(at,ctx);
                        }
                        else
                        {
                            // Every other bound property receives the value expression evaluated
                            // in ctx.
                            prop.Prop().Qset(at.List[1].Eval(ctx),ctx);
                        }
                    }
                    else
                    {
                        view.PutNow(at.List[0].Str(), at.List[1].Eval(ctx));
                    }
                }
                else
                {
                    // Names the view does not know are stored as ordinary members, so attaching an
                    // unknown attribute does not throw.
                    view.PutNow(at.List[0].Str(), at.List[1].Eval(ctx));
                }
            }
            //迭代设置控件子视图
            //首先处理子元素
            if (tg.Children.Tp == TP.Sub)
            {
                // Each child expression is evaluated first. A result that is neither an object
                // wrapping a MAUI View nor a tag is skipped without error.
                foreach (var cn in tg.Children.List)
                {
                    //这里要处理两种情况--视图对象，视图标签
                    Expr cld = cn.Eval(ctx);
                    if (cld.Tp == TP.Obj && cld.Obj().Raw is Microsoft.Maui.Controls.View)
                    {
                        // A ready-made child is added to the native control and also recorded in
                        // Children, so both stay in step; -1 is passed as the position for both
                        // kinds of child.
                        view.AddChild(cld.Obj().Raw as Microsoft.Maui.Controls.View, -1);
                        view.Children.Add(cld);
                    }
                    else if (cld.Tp == TP.Tag)
                    {
                        // A child tag is built recursively with the same ctx and obj, so nested
                        // tags produce a whole control tree in one call.
                        var na = GUI.MakeView(cld, ctx, obj);
                        view.AddChild((Microsoft.Maui.Controls.View)na.Obj().Raw, -1);
                        view.Children.Add(na);
                    }
                }
            }
            // This wrapper was created before the attributes were applied, but it refers to the
            // same view, so every change made above is visible through it.
            return viewExpr;
        }
    }

}
