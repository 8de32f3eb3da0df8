/*
 * Wraps a MAUI Label as a script-visible view. It exposes bound properties for text, font size and
 * text colour, each of which reads or writes the Label held in Raw. Every setter accepts one value
 * type only and throws on any other.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Qing.Lang;
using System;

namespace SolriVex.GUI
{
    class LabelView : QBaseView
    {
        public LabelView():base()
        {
            this.Raw = new Microsoft.Maui.Controls.Label();
            this.Map["#文本"] = new Expr(TP.Prop, new BindText(this));
            this.Map["#字号"] = new Expr(TP.Prop, new BindFontSize(this));
            this.Map["#前景色"] = new Expr(TP.Prop, new BindTextColor(this));
        }
        class BindText : GUIProp
        {
            public BindText(Obj obj) : base(obj)
            {
            }

            public override Expr Qget(Ctx? ctx = null)
            {
                return new Expr(TP.Str, (obj.Raw as Microsoft.Maui.Controls.Label).Text);
            }
            public override Expr Gset(Expr val, Ctx? ctx = null)
            {
                //在这里处理不同的情况
                if (val.Tp == TP.Str)
                {
                    (obj.Raw as Microsoft.Maui.Controls.Label).Text = val.Str();
                    return val;
                }
                throw new Exception("标签控件的文本值必须为字符串");
            }
        }
        class BindFontSize : GUIProp
        {
            public BindFontSize(Obj obj) : base(obj)
            {
            }
            public override Expr Qget(Ctx? ctx = null)
            {
                // FontSize is a double, and the cast truncates it, so a size of 14.7 reads back as
                // 14.
                return new Expr(TP.Int, (int)(obj.Raw as Microsoft.Maui.Controls.Label).FontSize);
            }
            /// <summary>
            /// Only TP.Int values are accepted; a value of any other type throws, even if it is
            /// numerically whole.
            /// </summary>
            public override Expr Gset(Expr val, Ctx? ctx = null)
            {
                //在这里处理不同的情况
                if (val.Tp == TP.Int)
                {
                    (obj.Raw as Microsoft.Maui.Controls.Label).FontSize = val.Int();
                    return val;
                }
                throw new Exception("标签控件的字号必须为整数");
            }
        }
        class BindTextColor : GUIProp
        {
            public BindTextColor(Obj obj) : base(obj)
            {
            }

            public override Expr Qget(Ctx? ctx = null)
            {
                // An unset TextColor reads back as NoneExpr; otherwise the colour is returned as a
                // hex string from ToHex.
                if ((obj.Raw as Microsoft.Maui.Controls.Label).TextColor == null) return Expr.NoneExpr;
                return new Expr(TP.Str, (obj.Raw as Microsoft.Maui.Controls.Label).TextColor.ToHex());

            }
            /// <summary>
            /// The string is parsed with Color.Parse, so a hex form such as "#FF0000" is accepted;
            /// a value that is not a string throws.
            /// </summary>
            public override Expr Gset(Expr val, Ctx? ctx = null)
            {
                //在这里处理不同的情况
                if (val.Tp == TP.Str)
                {
                    (obj.Raw as Microsoft.Maui.Controls.Label).TextColor = Color.Parse(val.Str());
                    return val;
                }
                throw new Exception("标签控件的前景色必须为字符串");
            }
        }
    }
}
