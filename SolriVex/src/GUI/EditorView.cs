/*
 * Wraps a MAUI multi-line Editor so script code can use it as a view. The constructor builds the
 * control, stores it in Raw, and registers four property entries in Map under their script names.
 * Each entry holds a GUIProp binder. Its Qget reads the live control state into an Expr. Its Gset
 * type-checks a script value, writes it to the control and returns the value it was given.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Qing.Lang;

namespace SolriVex.GUI
{
    /// <summary>
    /// 多行输入框的包装器
    /// </summary>
    internal class EditorView : QBaseView
    {
        /// <summary>
        /// 获取控件实例
        /// </summary>
        public EditorView()
        {
            // The light gray background is set only here, and none of the registered properties
            // can change it afterwards.
            Editor entry = new Editor
            {
                BackgroundColor = Color.Parse("#EEE"),
            };

            this.Raw = entry;
            // Each binder keeps a reference to this view rather than to the control, and it casts
            // Raw on every get or set. It therefore acts on whatever Raw holds at call time, and
            // it depends on Raw being an Editor.
            this.Map["#文本"] = new Expr(TP.Prop, new BindText(this));
            this.Map["#字号"] = new Expr(TP.Prop, new BindFontSize(this));
            this.Map["#前景色"] = new Expr(TP.Prop, new BindTextColor(this));
            this.Map["#自动大小"] = new Expr(TP.Prop, new BindAutoSize(this));
        }

        private class BindText : GUIProp
        {
            public BindText(Obj obj) : base(obj) { }

            public override Expr Qget(Ctx ctx = null)
            {
                return new Expr(TP.Str, (this.obj.Raw as Editor).Text);
            }

            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                Editor stext = this.obj.Raw as Editor;
                if (val.Tp == TP.Str)
                {
                    stext.Text = val.Str();
                }
                else
                {
                    // A type mismatch throws before the control is touched, so the text is left
                    // unchanged.
                    throw new System.Exception("输入框控件的文本值必须为字符串");
                }

                return val;
            }
        }

        private class BindFontSize : GUIProp
        {
            public BindFontSize(Obj obj) : base(obj) { }

            public override Expr Qget(Ctx ctx = null)
            {
                // The cast truncates the double FontSize, so a size of 14.5 reads back as 14.
                return new Expr(TP.Int, (int)(this.obj.Raw as Editor).FontSize);
            }

            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                Editor stext = this.obj.Raw as Editor;
                if (val.Tp == TP.Int)
                {
                    // The integer widens to the double FontSize. Gset returns the original val
                    // rather than a value read back from the control.
                    stext.FontSize = val.Int();
                }
                else
                {
                    throw new System.Exception("输入框控件的字号必须为整数");
                }

                return val;
            }
        }

        private class BindTextColor : GUIProp
        {
            public BindTextColor(Obj obj) : base(obj) { }

            public override Expr Qget(Ctx ctx = null)
            {
                // A null TextColor means no color was set, so script code receives the none value
                // instead of a string.
                if ((this.obj.Raw as Editor).TextColor == null) return Expr.NoneExpr;
                return new Expr(TP.Str, (this.obj.Raw as Editor).TextColor.ToHex());
            }

            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                Editor stext = this.obj.Raw as Editor;
                if (val.Tp == TP.Str)
                {
                    // The string is handed straight to Color.Parse, which converts the script's
                    // color text into a MAUI Color.
                    stext.TextColor = Color.Parse(val.Str());
                }
                else
                {
                    throw new System.Exception("输入框控件的前景色必须为字符串");
                }

                return val;
            }
        }

        private class BindAutoSize : GUIProp
        {
            public BindAutoSize(Obj obj) : base(obj) { }

            public override Expr Qget(Ctx ctx = null)
            {
                // Only TextChanges reads as true, and every other AutoSize option reads as false.
                if ((this.obj.Raw as Editor).AutoSize == EditorAutoSizeOption.TextChanges)
                {
                    return new Expr(TP.Bool, true);
                }

                return new Expr(TP.Bool, false);
            }

            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                Editor stext = this.obj.Raw as Editor;
                // Unlike the other setters, this one accepts a value of any type and converts it
                // with ToBool instead of throwing.
                if (val.ToBool())
                {
                    stext.AutoSize = EditorAutoSizeOption.TextChanges;
                }
                else
                {
                    stext.AutoSize = EditorAutoSizeOption.Disabled;
                }

                return val;
            }
        }


    }

}
