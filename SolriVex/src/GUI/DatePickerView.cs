/*
 * Exposes a MAUI DatePicker to scripts as a control with four properties: #日期 as a date object,
 * #日期格式 as a format string, #字号 as an integer font size and #前景色 as a colour string. Each property
 * class reads or writes the picker held in Raw and throws on a value of the wrong type.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Qing.Lang;
using Qing.Proto;

namespace SolriVex.GUI {
    internal class DatePickerView : QBaseView {
        private class BindDate : GUIProp {
            public BindDate(Obj obj) : base(obj) {
            }

            /// <summary>
            /// Each read builds a new DateObj, whose constructor stores the current time, and then
            /// replaces its Raw with the picker's date, so later changes to the returned object do
            /// not reach the picker.
            /// </summary>
            public override Expr Qget(Ctx ctx = null) {
                Expr expr = new Expr(TP.Obj, new DateObj());

                expr.Obj().Raw = (obj.Raw as DatePicker).Date;

                return expr;
            }

            public override Expr Gset(Expr val, Ctx ctx = null) {
                DatePicker picker = obj.Raw as DatePicker;

                // Any object whose Raw is a DateTime is accepted, not only a DateObj.
                if (val.Tp == TP.Obj && val.Obj().Raw is DateTime) {
                    picker.Date = (DateTime)val.Obj().Raw;
                } else {
                    throw new Exception("日期选择器的日期属性必须为日期对象");
                }

                return val;
            }
        }

        private class BindFormat : GUIProp {
            public BindFormat(Obj obj) : base(obj) {
            }

            public override Expr Qget(Ctx ctx = null) {
                return new Expr(TP.Str, (obj.Raw as DatePicker).Format);
            }

            public override Expr Gset(Expr val, Ctx ctx = null) {
                DatePicker picker = obj.Raw as DatePicker;

                if (val.Tp == TP.Str) {
                    picker.Format = val.Str();
                } else {
                    throw new Exception("日期选择器的日期格式必须为字符串");
                }

                return val;
            }
        }

        private class BindFontSize : GUIProp {
            public BindFontSize(Obj obj) : base(obj) {
            }

            public override Expr Qget(Ctx ctx = null) {
                // The double font size is truncated, so 14.7 reads back as 14.
                return new Expr(TP.Int, (int)((obj.Raw as DatePicker).FontSize));
            }

            public override Expr Gset(Expr val, Ctx ctx = null) {
                DatePicker picker = obj.Raw as DatePicker;

                if (val.Tp == TP.Int) {
                    picker.FontSize = val.Int();
                } else {
                    throw new Exception("日期选择器的字号必须为整数");
                }

                return val;
            }
        }

        private class BindTextColor : GUIProp {
            public BindTextColor(Obj obj) : base(obj) {
            }

            public override Expr Qget(Ctx ctx = null) {
                // With no text colour set, the property reads as none instead of a hex string.
                if ((obj.Raw as DatePicker).TextColor == null) return Expr.NoneExpr;
                return new Expr(TP.Str, (obj.Raw as DatePicker).TextColor.ToHex());
            }

            public override Expr Gset(Expr val, Ctx ctx = null) {
                DatePicker picker = obj.Raw as DatePicker;

                if (val.Tp == TP.Str) {
                    // Color.Parse turns a string such as #FF0000 into a colour.
                    picker.TextColor = Microsoft.Maui.Graphics.Color.Parse(val.Str());
                } else {
                    throw new Exception("日期选择器的前景色必须为字符串");
                }

                return val;
            }
        }

        public DatePickerView() {
            DatePicker picker = new DatePicker();
            Raw = picker;

            // The keys are the script-side property names; each binding holds this view so it can
            // reach the picker through Raw.
            Map["#日期"] = new Expr(TP.Prop, new BindDate(this));
            Map["#日期格式"] = new Expr(TP.Prop, new BindFormat(this));
            Map["#字号"] = new Expr(TP.Prop, new BindFontSize(this));
            Map["#前景色"] = new Expr(TP.Prop, new BindTextColor(this));
        }
    }
}
