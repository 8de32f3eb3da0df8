/*
 * Exposes a MAUI TimePicker to scripts with the properties #时间, #时间格式, #字号 and #前景色, each read
 * from and written to the picker held in Raw by a GUIProp class that throws on a value of the
 * wrong type. The time travels as a date object whose date part is today on reading and is ignored
 * on writing.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Qing.Lang;
using Qing.Proto;

namespace SolriVex.GUI {
    /// <summary>时间选择器：与日期选择器相同，选择一天中的时间</summary>
    internal class TimePickerView : QBaseView {
        private class BindTime : GUIProp {
            public BindTime(Obj obj) : base(obj) {
            }

            /// <summary>
            /// A fresh DateObj receives today's date plus the picker's time; a picker with no time
            /// reads as midnight today, and 14:30 reads as today at 14:30.
            /// </summary>
            public override Expr Qget(Ctx ctx = null) {
                Expr expr = new Expr(TP.Obj, new DateObj());

                expr.Obj().Raw = DateTime.Today + ((obj.Raw as TimePicker).Time ?? TimeSpan.Zero);

                return expr;
            }

            public override Expr Gset(Expr val, Ctx ctx = null) {
                TimePicker picker = obj.Raw as TimePicker;

                if (val.Tp == TP.Obj && val.Obj().Raw is DateTime) {
                    // Only TimeOfDay is kept, so a date object for any day at 09:15 sets the
                    // picker to 09:15.
                    picker.Time = ((DateTime)val.Obj().Raw).TimeOfDay;
                } else {
                    throw new Exception("时间选择器的时间属性必须为日期对象");
                }

                return val;
            }
        }

        private class BindFormat : GUIProp {
            public BindFormat(Obj obj) : base(obj) {
            }

            public override Expr Qget(Ctx ctx = null) {
                return new Expr(TP.Str, (obj.Raw as TimePicker).Format);
            }

            public override Expr Gset(Expr val, Ctx ctx = null) {
                TimePicker picker = obj.Raw as TimePicker;

                if (val.Tp == TP.Str) {
                    picker.Format = val.Str();
                } else {
                    throw new Exception("时间选择器的时间格式必须为字符串");
                }

                return val;
            }
        }

        private class BindFontSize : GUIProp {
            public BindFontSize(Obj obj) : base(obj) {
            }

            public override Expr Qget(Ctx ctx = null) {
                // The double font size is truncated to an integer, so 12.9 reads back as 12.
                return new Expr(TP.Int, (int)((obj.Raw as TimePicker).FontSize));
            }

            public override Expr Gset(Expr val, Ctx ctx = null) {
                TimePicker picker = obj.Raw as TimePicker;

                if (val.Tp == TP.Int) {
                    picker.FontSize = val.Int();
                } else {
                    throw new Exception("时间选择器的字号必须为整数");
                }

                return val;
            }
        }

        private class BindTextColor : GUIProp {
            public BindTextColor(Obj obj) : base(obj) {
            }

            public override Expr Qget(Ctx ctx = null) {
                // A picker with no text colour reads as none; otherwise the colour comes back as a
                // hex string.
                if ((obj.Raw as TimePicker).TextColor == null) return Expr.NoneExpr;
                return new Expr(TP.Str, (obj.Raw as TimePicker).TextColor.ToHex());
            }

            public override Expr Gset(Expr val, Ctx ctx = null) {
                TimePicker picker = obj.Raw as TimePicker;

                if (val.Tp == TP.Str) {
                    // The string is parsed by MAUI's Color.Parse, for example #00FF00.
                    picker.TextColor = Microsoft.Maui.Graphics.Color.Parse(val.Str());
                } else {
                    throw new Exception("时间选择器的前景色必须为字符串");
                }

                return val;
            }
        }

        public TimePickerView() {
            TimePicker picker = new TimePicker();
            Raw = picker;

            // These script-side names match those of the date picker apart from #时间 and #时间格式.
            Map["#时间"] = new Expr(TP.Prop, new BindTime(this));
            Map["#时间格式"] = new Expr(TP.Prop, new BindFormat(this));
            Map["#字号"] = new Expr(TP.Prop, new BindFontSize(this));
            Map["#前景色"] = new Expr(TP.Prop, new BindTextColor(this));
        }
    }
}
