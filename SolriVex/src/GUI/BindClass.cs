/*
 * Exposes a GUI object's class as a script property. Reading it returns the stored class name.
 * Writing it takes a brace block of assignments: the block's text is recorded as the class name,
 * and each assignment is applied to the object, either through an existing property or straight
 * into the object's map. A value that is not a block raises an exception.
 */
using Qing.Lang;
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui;

namespace SolriVex.GUI
{
    class BindClass : GUIProp
    {
        public BindClass(Obj obj) : base(obj) { }
        public override Expr Qget(Ctx ctx = null) {
            return new Expr(TP.Str, (obj as QBaseView).className);
        }

        public override Expr Gset(Expr val, Ctx ctx = null) {
            // A brace literal is used as written. Any other value is evaluated first, so a
            // variable that holds a block is accepted too.
            var classExpr = val; if (val.Tp != TP.Brace) classExpr = classExpr.Eval(ctx);
            if (classExpr.Tp == TP.Brace)
            {
                (obj as QBaseView).className = (val.Tp == TP.Brace ? val : val.List[1]).ToStr();
                foreach (var p in classExpr.List)
                {
                    if (p.Tp == TP.Op)
                    {
                        if (p.Str() == "=" || p.Str() == ":" | p.Str() == "：")
                        {
                            // A key that is absent, or present but not holding a property, is
                            // overwritten with the evaluated right-hand side.
                            if (obj.Map.ContainsKey(p.List[0].Str()))
                            {
                                Expr current = obj.GetNow(p.List[0].Str());
                                if (current.Tp == TP.Prop)
                                {
                                    // The "#类" key receives the whole unevaluated assignment node.
                                    // Every other existing property receives only the evaluated
                                    // right-hand side.
                                    if (p.List[0].Str() == "#类")
                                    {
                                        current.Prop().Qset(p, ctx);
                                    }
                                    else
                                    {
                                        current.Prop().Qset(p.List[1].Eval(ctx),ctx);
                                    }
                                }
                                else
                                {
                                    obj.PutNow(p.List[0].Str(), p.List[1].Eval(ctx));

                                }
                            }
                            else
                            {
                                obj.PutNow(p.List[0].Str(), p.List[1].Eval(ctx));
                            }
                        }
                    }
                }
            }
            else
            {
                throw new Exception("控件的类必须为元对象类型");
            }
            return val;

        }
    }
}
