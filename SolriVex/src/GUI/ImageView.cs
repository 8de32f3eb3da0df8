/*
 * Wraps a MAUI Image as a script-visible view. It exposes two bound properties: 源 sets the image
 * from a string, and 适应 translates between four script words and the Aspect enum. Each binding
 * reads and writes the Image held in Raw.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Qing.Lang;
using System;

namespace SolriVex.GUI
{
    class ImageView : QBaseView
    {
        public ImageView() : base()
        {
            this.Raw = new Microsoft.Maui.Controls.Image();
            this.Map["#源"] = new Expr(TP.Prop, new BindSource(this));
            this.Map["#适应"] = new Expr(TP.Prop, new BindAspect(this));
        }
        class BindSource : GUIProp
        {
            public BindSource(Obj obj) : base(obj)
            {
            }

            /// <summary>
            /// Returns NoneExpr while no source is set; otherwise returns the ImageSource's
            /// ToString() text.
            /// </summary>
            public override Expr Qget(Ctx? ctx = null)
            {
                if ((obj.Raw as Microsoft.Maui.Controls.Image).Source == null) return Expr.NoneExpr;
                return new Expr(TP.Str, ((obj.Raw as Microsoft.Maui.Controls.Image).Source).ToString());
            }
            /// <summary>
            /// The string is converted to an ImageSource implicitly. Any other value type throws,
            /// and a successful set returns val unchanged.
            /// </summary>
            public override Expr Gset(Expr val, Ctx? ctx = null)
            {
                //在这里处理不同的情况
                if (val.Tp == TP.Str)
                {
                    (obj.Raw as Microsoft.Maui.Controls.Image).Source = val.Str();
                }
                else
                {
                    throw new Exception("图片控件的源属性必须为字符串");
                }
                return val;
            }
        }
        class BindAspect : GUIProp
        {
            public BindAspect(Obj obj) : base(obj)
            {
            }

            /// <summary>
            /// Maps the four Aspect values to their script words; any value outside these four
            /// reads back as 缩放.
            /// </summary>
            public override Expr Qget(Ctx? ctx = null)
            {
                switch ((obj.Raw as Microsoft.Maui.Controls.Image).Aspect)
                {
                    case Aspect.AspectFit: return new Expr(TP.Str, "缩放");
                    case Aspect.AspectFill: return new Expr(TP.Str, "覆盖");
                    case Aspect.Fill: return new Expr(TP.Str, "拉伸");
                    case Aspect.Center: return new Expr(TP.Str, "居中");
                }
                return new Expr(TP.Str, "缩放");
            }
            public override Expr Gset(Expr val, Ctx? ctx = null)
            {
                //在这里处理不同的情况
                if (val.Tp == TP.Str)
                {
                    // An unrecognized word does not raise an error; it sets AspectFit, the same as
                    // 缩放. For example, "拉申" sets AspectFit and still returns the original val.
                    switch (val.Str())
                    {
                        case "缩放": (obj.Raw as Microsoft.Maui.Controls.Image).Aspect = Aspect.AspectFit; break;
                        case "覆盖": (obj.Raw as Microsoft.Maui.Controls.Image).Aspect = Aspect.AspectFill; break;
                        case "拉伸": (obj.Raw as Microsoft.Maui.Controls.Image).Aspect = Aspect.Fill; break;
                        case "居中": (obj.Raw as Microsoft.Maui.Controls.Image).Aspect = Aspect.Center; break;
                        default: (obj.Raw as Microsoft.Maui.Controls.Image).Aspect = Aspect.AspectFit; break;
                    }
                }
                else
                {
                    throw new Exception("图片控件的适应属性必须为字符串");
                }
                return val;
            }
        }
    }
}
