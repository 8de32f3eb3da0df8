/*
 * Exposes a control's height as a script property. Writing an integer stores it, sets
 * HeightRequest and recomputes the control's layout bounds; any other value type raises an
 * exception.
 */
using System;
using Qing.Lang;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Markup;

namespace SolriVex.GUI
{
    class BindHeight : GUIProp
    {
        public BindHeight(Obj obj) : base(obj) { }
        public override Expr Qget(Ctx ctx = null) {
            return new Expr(TP.Int, (obj as QBaseView).h);
        }
        public override Expr Gset(Expr val, Ctx ctx = null) {
            QBaseView bv = (obj as QBaseView);
            Microsoft.Maui.Controls.View controls = (obj.Raw) as Microsoft.Maui.Controls.View;
            if (val.Tp == TP.Int)
            {
                bv.h = val.Int();
                // The width is refreshed from the control only when it is non-negative. MAUI
                // reports -1 before the first layout, and in that case the stored width is kept.
                bv.w = controls.Width >= 0 ? (int)controls.Width : bv.w;
                controls.HeightRequest = bv.h;
                if (bv.absPosition) { controls.LayoutBounds(bv.x, bv.y, bv.w, bv.h); }
                else
                {
                    controls.LayoutBounds(0.5, 0.5, bv.w, bv.h);
                }
            }
            else
            {
                throw new Exception("控件的高度格式不正确");
            }
            return val;

        }
    }
}
