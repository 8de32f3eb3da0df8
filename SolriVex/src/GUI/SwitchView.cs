/*
 * Wraps a MAUI Switch as a script-visible GUI object with bindable toggle state, two colors and a
 * change callback. The constructor sets default thumb and on colors, stores the Switch in Raw and
 * registers four bindings in Map. The Toggled handler reads the ChangedCommand field that
 * BindChangedCommand writes. A script function assigned through "@变更命令" is therefore called with
 * the new toggle state whenever the switch changes.
 */
using Microsoft.Maui.Layouts;
using Qing.Lang;

namespace SolriVex.GUI {
    class SwitchView : QBaseView {
        /// <summary>
        /// Starts as NoneExpr, so the Toggled handler does nothing until a function is assigned.
        /// </summary>
        public Expr ChangedCommand = Expr.NoneExpr;
        public SwitchView() {
            Switch @switch = new Switch();
            @switch.ThumbColor = Color.Parse("#CCC");
            @switch.OnColor = Color.Parse("#33CC99");
            Raw = @switch;
            Map["#选中"] = new Expr(TP.Prop, new BindIsToggled(this), 0);
            Map["#开颜色"] = new Expr(TP.Prop, new BindOnColor(this), 0);
            Map["#关颜色"] = new Expr(TP.Prop, new BindThumbColor(this), 0);
            Map["@变更命令"] = new Expr(TP.Prop, new BindChangedCommand(this), 0);

            // The handler checks ChangedCommand on every event, so replacing the function takes
            // effect on the next toggle. The function receives one Bool argument holding e.Value
            // and runs in its own bound context.
            @switch.Toggled += (s, e) => {
                if (ChangedCommand.Tp == TP.Func) {
                    ChangedCommand.Func().Run(new List<Expr>() { new Expr(TP.Bool, e.Value) }, ChangedCommand.Func().BindCtx);
                }
            };
        }
        class BindIsToggled : GUIProp {
            public BindIsToggled(Obj obj) : base(obj) {
            }

            public override Expr Qget(Ctx ctx = null) {
                return new Expr(TP.Bool, (obj.Raw as Microsoft.Maui.Controls.Switch).IsToggled);
            }

            /// <summary>
            /// Converts any value with ToBool instead of checking its type. A change of IsToggled
            /// here raises Toggled, which runs the change callback just as a user flip would.
            /// </summary>
            public override Expr Gset(Expr val, Ctx ctx = null) {
                (obj.Raw as Microsoft.Maui.Controls.Switch).IsToggled = val.ToBool();
                return val;
            }
        }
        class BindOnColor : GUIProp {
            public BindOnColor(Obj obj) : base(obj) {
            }

            /// <summary>
            /// Returns NoneExpr when no color is set; otherwise returns the color as a hex string
            /// from ToHex.
            /// </summary>
            public override Expr Qget(Ctx ctx = null) {
                if ((obj.Raw as Microsoft.Maui.Controls.Switch).OnColor == null) return Expr.NoneExpr;
                return new Expr(TP.Str, (obj.Raw as Microsoft.Maui.Controls.Switch).OnColor.ToHex());
            }

            public override Expr Gset(Expr val, Ctx ctx = null) {
                var switcher = obj.Raw as Microsoft.Maui.Controls.Switch;
                if (val.Tp == TP.Str) {
                    switcher.OnColor = Color.Parse(val.Str());
                } else {
                    throw new Exception("开关按钮的开颜色必须为字符串");
                }
                return val;
            }
        }
        class BindThumbColor : GUIProp {
            public BindThumbColor(Obj obj) : base(obj) {
            }

            public override Expr Qget(Ctx ctx = null) {
                if ((obj.Raw as Microsoft.Maui.Controls.Switch).ThumbColor == null) return Expr.NoneExpr;
                return new Expr(TP.Str, (obj.Raw as Microsoft.Maui.Controls.Switch).ThumbColor.ToHex());
            }

            /// <summary>
            /// The thumb color is the one exposed under "#关颜色". Only strings are accepted, and they
            /// are parsed with Color.Parse.
            /// </summary>
            public override Expr Gset(Expr val, Ctx ctx = null) {
                var switcher = obj.Raw as Microsoft.Maui.Controls.Switch;
                if (val.Tp == TP.Str) {
                    switcher.ThumbColor = Color.Parse(val.Str());
                } else {
                    throw new Exception("开关按钮的关颜色必须为字符串");
                }
                return val;
            }
        }

        class BindChangedCommand : GUIProp {
            public BindChangedCommand(Obj obj) : base(obj) {
            }

            public override Expr Qget(Ctx ctx = null) {
                return (obj as SwitchView).ChangedCommand;
            }

            /// <summary>
            /// Only functions are accepted, so once set the callback can be replaced but not
            /// cleared through this property.
            /// </summary>
            public override Expr Gset(Expr val, Ctx ctx = null) {
                SwitchView self = (obj as SwitchView);
                if (val.Tp == TP.Func) {
                    self.ChangedCommand = val;
                } else {
                    throw new Exception("开关按钮的变更命令必须为函数");
                }

                return val;
            }
        }
    }
}
