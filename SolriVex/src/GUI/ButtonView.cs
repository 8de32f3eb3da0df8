/*
 * Wraps a MAUI Button so Qing scripts can read and write its text, text colour, padding and corner
 * radius and attach a tap handler. The constructor stores the native button in Raw and registers
 * one TP.Prop entry per property in Map. Each entry holds a GUIProp subclass whose Qget and Gset
 * reach the native control through Raw. The tap handler is kept in TappedCommand rather than on
 * the native control, and the button's Command reads that field at tap time. Assigning a new
 * function through the property therefore takes effect on the next tap without rewiring the
 * Command.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Qing.Lang;
using CustomButton = Microsoft.Maui.Controls.Button;

namespace SolriVex.GUI;

class ButtonView : QBaseView
{
    /// <summary>
    /// Starts as NoneExpr, and BindCommand stores only function-typed values; while it holds
    /// anything else a tap does nothing.
    /// </summary>
    public Expr TappedCommand = Expr.NoneExpr;
    public ButtonView()
    {
        var btn = new CustomButton();
        btn.Command = new Command((e) =>
        {
            if (TappedCommand.Tp == TP.Func)
            {
                // Runs the script function with no arguments, in the context the function was
                // bound to rather than any caller's context.
                TappedCommand.Func().Run([], TappedCommand.Func().BindCtx);
            }
        });
        Raw = btn;
        Map["#文本"] = new Expr(TP.Prop, new BindText(this), 0);
        Map["#前景色"] = new Expr(TP.Prop, new BindTextColor(this), 0);
        Map["#内边距"] = new Expr(TP.Prop, new BindPadding(this), 0);
        Map["#圆角"] = new Expr(TP.Prop, new BindCornerRadius(this), 0);
        Map["@命令"] = new Expr(TP.Prop, new BindCommand(this), 0);
    }
    class BindText(Obj obj) : GUIProp(obj)
    {
        public override Expr Qget(Ctx? ctx = null)
        {
            // dynamic lets Raw be used as the MAUI Button without a cast, so a wrong member name
            // fails only at run time.
            dynamic btn = obj;
            return new Expr(TP.Str, btn.Raw.Text as string);
        }
        public override Expr Gset(Expr val, Ctx? ctx = null)
        {
            dynamic btn = obj;
            if (val.Tp == TP.Str)
            {
                btn.Raw.Text = val.Str();
            }
            else
            {
                throw new Exception("按钮控件的文本必须为字符串");
            }
            return val;
        }
    }
    class BindTextColor(Obj obj) : GUIProp(obj)
    {
        public override Expr Qget(Ctx? ctx = null)
        {
            dynamic btn = obj;
            if (btn.Raw.TextColor == null) return Expr.NoneExpr;
            // Reads back as a hex string, so the text returned may differ in form from the colour
            // text that was set.
            return new Expr(TP.Str, (btn.Raw.TextColor as Microsoft.Maui.Graphics.Color).ToHex());
        }
        public override Expr Gset(Expr val, Ctx? ctx = null)
        {
            dynamic btn = obj;
            if (val.Tp == TP.Str)
            {
                btn.Raw.TextColor = Microsoft.Maui.Graphics.Color.Parse(val.Str());
            }
            else
            {
                throw new Exception("按钮控件的前景色必须为字符串");
            }
            return val;
        }
    }
    class BindPadding(Obj obj) : GUIProp(obj)
    {
        public override Expr Qget(Ctx? ctx = null)
        {
            dynamic btn = obj;
            // Reads back in top, right, bottom, left order, the same order a four-element array
            // uses in Gset.
            Expr[] exprs =
            [
                new Expr(TP.Int, (int)btn.Raw.Padding.Top),
                new Expr(TP.Int, (int)btn.Raw.Padding.Right),
                new Expr(TP.Int, (int)btn.Raw.Padding.Bottom),
                new Expr(TP.Int, (int)btn.Raw.Padding.Left),
            ];
            return new Expr(TP.Arr, 0, [.. exprs]);
        }
        public override Expr Gset(Expr val, Ctx? ctx = null)
        {
            dynamic btn = obj;
            if (val.Tp == TP.Int)
            {
                // A single integer sets all four sides to that value.
                btn.Raw.Padding = new Thickness(val.Int());
            }
            else if (val.Tp == TP.Arr)
            {
                // An empty array is rejected before any side is changed.
                if (val.List.Count == 0)
                {
                    throw new Exception("按钮控件的内边距必须为整数或整数数组");
                }
                // Every element must be an integer; one non-integer rejects the whole array and
                // leaves the padding as it was.
                foreach (var item in val.List)
                {
                    if (item.Tp != TP.Int)
                    {
                        throw new Exception("按钮控件的内边距必须为整数或整数数组");
                    }
                }
                var (t,rg, b, l)=((int)btn.Raw.Padding.Top, (int)btn.Raw.Padding.Right, (int)btn.Raw.Padding.Bottom, (int)btn.Raw.Padding.Left);
                // The element count picks the mapping: one value sets all sides, two are vertical
                // then horizontal, and three are top, horizontal, bottom, so [4,8,2] gives top 4,
                // right and left 8, bottom 2. Four or more are top, right, bottom, left, and
                // entries past the fourth are ignored.
                if (val.List.Count == 1)
                {
                    var v = val.List[0].Int();
                    (t, rg, b, l) = (v, v, v, v);
                }
                if (val.List.Count == 2)
                {
                    t = b = val.List[0].Int();
                    rg = l = val.List[1].Int();
                }
                if (val.List.Count == 3)
                {
                    t = val.List[0].Int();
                    rg = l = val.List[1].Int();
                    b = val.List[2].Int();
                }
                if (val.List.Count > 3)
                {
                    t = val.List[0].Int();
                    rg = val.List[1].Int();
                    b = val.List[2].Int();
                    l = val.List[3].Int();
                }
                // Thickness takes left, top, right, bottom, so the locals are reordered here;
                // [1,2,3,4] becomes Thickness(4,1,2,3).
                btn.Raw.Padding = new Thickness(l, t, rg, b);
            }
            else
            {
                throw new Exception("按钮控件的内边距必须为整数或整数数组");
            }
            return val;
        }
    }
    class BindCornerRadius(Obj obj) : GUIProp(obj)
    {
        public override Expr Qget(Ctx? ctx = null)
        {
            dynamic btn = obj;
            // If CornerRadius does not come back as an int, the read falls back to 0.
            return new Expr(TP.Int, btn.Raw.CornerRadius as int? ?? default);
        }
        public override Expr Gset(Expr val, Ctx? ctx = null)
        {
            dynamic btn = obj;
            if (val.Tp == TP.Int)
            {
                btn.Raw.CornerRadius = val.Int();
            }
            else
            {
                throw new Exception("按钮控件的圆角属性必须为整数");
            }
            return val;
        }
    }
    class BindCommand(Obj obj) : GUIProp(obj)
    {
        public override Expr Qget(Ctx? ctx = null)
        {
            // The cast targets ButtonView because the handler lives in a field on the view, not on
            // the native control.
            var b = obj as ButtonView;
            return b!.TappedCommand;
        }
        public override Expr Gset(Expr val, Ctx? ctx = null)
        {
            var b = obj as ButtonView;
            if (val.Tp == TP.Func)
            {
                // Replaces any previous handler; the Command built in the constructor picks it up
                // on the next tap.
                b!.TappedCommand = val;
            }
            else
            {
                throw new Exception("按钮控件的命令属性必须为函数");
            }
            return val;
        }
    }
}
