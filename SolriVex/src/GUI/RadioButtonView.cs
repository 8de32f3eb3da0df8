/*
 * Wraps a MAUI RadioButton so scripts can drive it. The constructor stores the control in Raw and
 * registers eight property entries in Map. Each entry is a GUIProp subclass whose Qget reads from
 * the control and whose Gset writes to it, reaching it by casting obj.Raw back to RadioButton. The
 * change-command entry instead reads and writes the ChangedCommand field. The CheckedChanged
 * handler reads that field when the event fires, so assigning a new function takes effect on the
 * next toggle without subscribing again.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Graphics;
using Qing.Lang;
using System;
using System.Collections.Generic;
using Microsoft.Maui;

namespace SolriVex.GUI
{
    class RadioButtonView : QBaseView
    {
        /// <summary>
        /// Holds the script function run on each checked-state change. It starts as Expr.NoneExpr,
        /// so the handler's Func check fails and nothing runs until a function is assigned through
        /// the change-command entry.
        /// </summary>
        public Expr ChangedCommand = Expr.NoneExpr;

        public RadioButtonView()
        {
            // 创建一个内置控件
            var radioButton = new RadioButton();
            // Raw must be set before the Map entries are used, since every binding class reaches
            // the control through obj.Raw.
            Raw = radioButton;

            // Each entry wraps a binding object built with this view, so later reads and writes of
            // that key go to the object's Qget and Gset.
            Map["#文本"] = new Expr((TP)Qing.Lang.TP.Prop, new BindText(this), 0, "标准输入");
            Map["#值"] = new Expr((TP)Qing.Lang.TP.Prop, new BindValue(this), 0, "标准输入");
            Map["#选中"] = new Expr((TP)Qing.Lang.TP.Prop, new BindIsChecked(this), 0, "标准输入");
            Map["#组名"] = new Expr((TP)Qing.Lang.TP.Prop, new BindGroupName(this), 0, "标准输入");
            Map["#字号"] = new Expr((TP)Qing.Lang.TP.Prop, new BindFontSize(this), 0, "标准输入");
            Map["#前景色"] = new Expr((TP)Qing.Lang.TP.Prop, new BindTextColor(this), 0, "标准输入");
            Map["#圆角"] = new Expr((TP)Qing.Lang.TP.Prop, new BindCornerRadius(this), 0, "标准输入");
            Map["@变更命令"] = new Expr((TP)Qing.Lang.TP.Prop, new BindChangedCommand(this), 0, "标准输入");

            // Subscribed once here. The handler looks up ChangedCommand at event time rather than
            // capturing it, so replacing the function later needs no new subscription.
            radioButton.CheckedChanged += (s, e) =>
            {
                if (ChangedCommand.Tp == Qing.Lang.TP.Func)
                {
                    // The new checked state from the event args is passed as the single Bool
                    // argument, and the function runs with its own BindCtx.
                    ChangedCommand.Func().Run(new List<Expr>() { new Expr((TP)Qing.Lang.TP.Bool, e.Value, 0, "标准输入") }, ChangedCommand.Func().BindCtx);
                }
            };
        }

        private class BindText : GUIProp
        {
            public BindText(Obj obj) : base(obj) { }

            public override Expr Qget(Ctx ctx = null)
            {
                // The as-cast yields null when Content is not a string, for example when it holds
                // a view.
                return new Expr(Qing.Lang.TP.Str, (this.obj.Raw as RadioButton).Content as string, 0, "标准输入");
            }

            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                // Only Str values are accepted; anything else throws and leaves Content unchanged.
                if (val.Tp == Qing.Lang.TP.Str)
                {
                    (this.obj.Raw as RadioButton).Content = val.Str();
                }
                else
                {
                    throw new Exception("单选框控件的文本值必须为字符串");
                }
                return val;
            }
        }

        private class BindValue : GUIProp
        {
            public BindValue(Obj obj) : base(obj) { }

            public override Expr Qget(Ctx ctx = null)
            {
                var rb = this.obj.Raw as RadioButton;

                // Value is typed as object, so only Expr instances, such as those stored by Gset,
                // come back. Any other content, including null, reads as NoneExpr.
                if (rb.Value is Expr) return rb.Value as Expr;

                return Expr.NoneExpr;
            }

            /// <summary>
            /// Stores the Expr object itself as Value with no type check, so Qget can return it as
            /// it was written.
            /// </summary>
            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                (this.obj.Raw as RadioButton).Value = val;
                return val;
            }
        }

        private class BindIsChecked : GUIProp
        {
            public BindIsChecked(Obj obj) : base(obj) { }

            public override Expr Qget(Ctx ctx = null)
            {
                return new Expr(Qing.Lang.TP.Bool, (this.obj.Raw as RadioButton).IsChecked, 0, "标准输入");
            }

            /// <summary>
            /// Any type is accepted here, and the result rests on val.ToBool(). Setting IsChecked
            /// to a different state raises CheckedChanged, so a script write also runs the change
            /// command.
            /// </summary>
            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                (this.obj.Raw as RadioButton).IsChecked = val.ToBool();
                return val;
            }
        }

        private class BindGroupName : GUIProp
        {
            public BindGroupName(Obj obj) : base(obj) { }

            public override Expr Qget(Ctx ctx = null)
            {
                return new Expr(Qing.Lang.TP.Str, (this.obj.Raw as RadioButton).GroupName, 0, "标准输入");
            }

            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                // GroupName makes buttons with the same name mutually exclusive, so checking one
                // unchecks the others. Only strings are accepted.
                if (val.Tp == Qing.Lang.TP.Str)
                {
                    (this.obj.Raw as RadioButton).GroupName = val.Str();
                }
                else
                {
                    throw new Exception("单选框控件的组名必须为字符串");
                }
                return val;
            }
        }

        private class BindFontSize : GUIProp
        {
            public BindFontSize(Obj obj) : base(obj) { }

            public override Expr Qget(Ctx ctx = null)
            {
                // FontSize is a double and the cast truncates, so 14.7 reads back as 14.
                return new Expr(Qing.Lang.TP.Int, (int)(this.obj.Raw as RadioButton).FontSize, 0, "标准输入");
            }

            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                if (val.Tp == Qing.Lang.TP.Int)
                {
                    (this.obj.Raw as RadioButton).FontSize = val.Int();
                }
                else
                {
                    throw new Exception("单选框控件的字号必须为整数");
                }
                return val;
            }
        }

        private class BindTextColor : GUIProp
        {
            public BindTextColor(Obj obj) : base(obj) { }

            public override Expr Qget(Ctx ctx = null)
            {
                // A null TextColor reads as NoneExpr rather than as a hex string.
                if ((this.obj.Raw as RadioButton).TextColor == null) return Expr.NoneExpr;
                return new Expr(Qing.Lang.TP.Str, (this.obj.Raw as RadioButton).TextColor.ToHex(), 0, "标准输入");
            }

            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                // The string goes through Color.Parse, and Gset returns the original val rather
                // than the parsed color.
                if (val.Tp == Qing.Lang.TP.Str)
                {
                    (this.obj.Raw as RadioButton).TextColor = Color.Parse(val.Str());
                }
                else
                {
                    throw new Exception("单选框控件的前景色必须为字符串");
                }
                return val;
            }
        }

        private class BindCornerRadius : GUIProp
        {
            public BindCornerRadius(Obj obj) : base(obj) { }

            public override Expr Qget(Ctx ctx = null)
            {
                // CornerRadius is already an int on RadioButton, so it is wrapped without
                // conversion.
                return new Expr(Qing.Lang.TP.Int, (this.obj.Raw as RadioButton).CornerRadius, 0, "标准输入");
            }

            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                if (val.Tp == Qing.Lang.TP.Int)
                {
                    (this.obj.Raw as RadioButton).CornerRadius = val.Int();
                }
                else
                {
                    throw new Exception("单选框控件的圆角属性必须为整数");
                }
                return val;
            }
        }

        private class BindChangedCommand : GUIProp
        {
            public BindChangedCommand(Obj obj) : base(obj) { }

            public override Expr Qget(Ctx ctx = null)
            {
                // Returns the field itself, which stays NoneExpr until a function is assigned.
                return (obj as RadioButtonView).ChangedCommand;
            }

            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                var tmpView = (obj as RadioButtonView);
                // Only functions are stored, which keeps the handler's Func check valid whenever a
                // command has been set.
                if (val.Tp == Qing.Lang.TP.Func)
                {
                    tmpView.ChangedCommand = val;
                }
                else
                {
                    throw new Exception("单选框控件的变更命令必须为函数");
                }
                return val;
            }
        }
    }
}
