/*
 * Does for width what the height property does: an integer is stored, applied as WidthRequest and
 * used to recompute layout bounds, and the height is refreshed from the control.
 */
using System;
using Qing.Lang;
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui;

namespace SolriVex.GUI
{
    class BindWidth : GUIProp
    {
        public BindWidth(Obj obj) : base(obj) { }
        public override Expr Qget(Ctx ctx = null) {
            return new Expr(TP.Int,(obj as QBaseView).w);
        }
        public override Expr Gset(Expr val, Ctx ctx = null) {
            QBaseView bv = (obj as QBaseView);
            Microsoft.Maui.Controls.View controls= (obj.Raw) as Microsoft.Maui.Controls.View;
            if (val.Tp == TP.Int)
            {
               bv.w = val.Int();
               bv.h = controls.Height >= 0 ? (int)controls.Height : bv.h;
               controls.WidthRequest = bv.w;
               if (bv.absPosition) { controls.LayoutBounds(bv.x, bv.y, bv.w, bv.h); }
               else
               {
                    // Without absolute positioning, x and y stay at 0.5 and only the size comes
                    // from stored values. For example, w 200 with Height still -1 and a stored h
                    // of 50 gives (0.5, 0.5, 200, 50).
                    controls.LayoutBounds(0.5, 0.5, bv.w, bv.h);
               }
                
            }
            else
            {
                throw new Exception("控件的宽度格式不正确");
            }
            return val;

        }
    }
}
