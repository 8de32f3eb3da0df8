/*
 * Wraps a MAUI CheckBox so scripts can read and set its checked state and colour and attach a
 * change handler. The constructor stores the native control in Raw and registers TP.Prop entries
 * in Map. It subscribes once to CheckedChanged, and that subscription reads ChangedCommand each
 * time it fires, so replacing the handler later needs no new subscription.
 */
using System;
using Microsoft.Maui.Controls;
using Qing.Lang;

namespace SolriVex.GUI;

class CheckBoxView : QBaseView
{
    public Expr ChangedCommand = Expr.NoneExpr;
    public CheckBoxView()
    {
        var btn = new Microsoft.Maui.Controls.CheckBox();
        Raw = btn;
        Map["#选中"] = new Expr(TP.Prop, new BindIsChecked(this), 0);
        Map["#前景色"] = new Expr(TP.Prop, new BindColor(this), 0);
        Map["@变更命令"] = new Expr(TP.Prop, new BindChangedCommand(this), 0);
        btn.CheckedChanged += (s, e) =>
        {
            if (ChangedCommand.Tp == TP.Func)
            {
                // The handler receives the new checked state as its single Bool argument. Writing
                // the checked state through the property raises CheckedChanged too when the value
                // changes, so script writes also run the handler.
                ChangedCommand.Func().Run([new Expr(TP.Bool, e.Value)], ChangedCommand.Func().BindCtx);
            }
        };
    }
    class BindIsChecked(Obj obj) : GUIProp(obj)
    {
        public override Expr Qget(Ctx? ctx = null)
        {
            dynamic btn = obj;
            // Falls back to false if IsChecked does not come back as a bool.
            return new Expr(TP.Bool, btn.Raw.IsChecked as bool? ?? default);
        }
        public override Expr Gset(Expr val, Ctx? ctx = null)
        {
            dynamic btn = obj;
            // Any value is accepted and converted with ToBool instead of being rejected by type,
            // unlike the other setters.
            btn.Raw.IsChecked = val.ToBool();
            return val;
        }
    }
    class BindColor(Obj obj) : GUIProp(obj)
    {
        public override Expr Qget(Ctx? ctx = null)
        {
            dynamic btn = obj;
            if (btn.Raw.Color == null) return Expr.NoneExpr;
            return new Expr(TP.Str, (btn.Raw.Color as Microsoft.Maui.Graphics.Color).ToHex());
        }
        public override Expr Gset(Expr val, Ctx? ctx = null)
        {
            dynamic btn = obj;
            if (val.Tp == TP.Str)
            {
                btn.Raw.Color = Microsoft.Maui.Graphics.Color.Parse(val.Str());
            }
            else
            {
                throw new Exception("单选框控件的前景色必须为字符串");
            }
            return val;
        }
    }
    class BindChangedCommand(Obj obj) : GUIProp(obj)
    {
        public override Expr Qget(Ctx? ctx = null)
        {
            var b = obj as CheckBoxView;
            return b!.ChangedCommand;
        }
        public override Expr Gset(Expr val, Ctx? ctx = null)
        {
            var b = obj as CheckBoxView;
            if (val.Tp == TP.Func)
            {
                b!.ChangedCommand = val;
            }
            else
            {
                throw new Exception("复选框控件的变更命令必须为函数");
            }
            return val;
        }
    }
}
