/*
 * Exposes a control's binding name. Writing requires a string that starts with "#"; it stores the
 * name and registers the object in the context under that same key.
 */
using Qing.Lang;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui;

namespace SolriVex.GUI
{
    class BindName : GUIProp
    {
        public BindName(Obj obj) : base(obj) { }
        public override Expr Qget(Ctx ctx = null) {
            return new Expr(TP.Str, (obj as QBaseView).name);
        }

        public override Expr Gset(Expr val, Ctx ctx = null) {
            if (val.Tp == TP.Str && val.Str().StartsWith("#"))
            {
                (obj as QBaseView).name = val.Str();
                ctx.Put(val.Str(), new Expr(TP.Obj, this.obj));
            }
            else
            {
                throw new Exception("控件的绑定名类型或格式不正确");
            }
            return val;

        }
    }
}
