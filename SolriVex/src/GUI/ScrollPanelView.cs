/*
 * Wraps a MAUI ScrollView as a script-visible GUI object that holds a single content view. The
 * constructor stores the ScrollView in Raw and registers five property bindings in Map. Each
 * binding reads, and where allowed writes, the ScrollView it reaches through obj.Raw, converting
 * between MAUI enum values and script strings. AddChild and RemoveChild manage the one Content
 * slot: removal swaps in an empty Label, and failures return false instead of throwing.
 */
using Microsoft.Maui.Layouts;
using Qing.Lang;

namespace SolriVex.GUI {
    class ScrollPanelView : QBaseView {

        public ScrollPanelView() {
            var select = new ScrollView();
            // Raw must be set before any binding is used, because every binding reaches the
            // ScrollView by casting obj.Raw back to ScrollView.
            Raw = select;
            // Each key maps to a Prop expression wrapping a binding built with this view, so a
            // lookup through Map dispatches to that binding's Qget or Gset.
            Map["#方向"] = new Expr(TP.Prop, new BindOrientation(this), 0);
            Map["#横滚动条可见"] = new Expr(TP.Prop, new BindHorizontalScrollBarVisibility(this), 0);
            Map["#纵滚动条可见"] = new Expr(TP.Prop, new BindVerticalScrollBarVisibility(this), 0);
            Map["#横偏移"] = new Expr(TP.Prop, new BindScrollX(this), 0);
            Map["#纵偏移"] = new Expr(TP.Prop, new BindScrollY(this), 0);
        }

        /// <summary>
        /// A ScrollView holds only one content view, so idx is not consulted and each call replaces
        /// whatever content was there. Any exception from the assignment becomes a false result.
        /// </summary>
        public override bool AddChild(View element, int idx) {
            try {
                (Raw as ScrollView).Content = element;
                return true;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Only index 0 exists in the single content slot. Other indices leave the content
        /// untouched and still return true. Removal installs an empty Label rather than clearing
        /// Content.
        /// </summary>
        public override bool RemoveChild(int idx) {
            try {
                if (idx == 0) {
                    (Raw as ScrollView).Content = new Label();
                }
                return true;
            } catch (Exception) {
                return false;
            }
        }
        public override bool RemoveChild(View element) {
            try {
                var scroller = Raw as ScrollView;
                // This is a reference comparison: content is replaced only when element is the
                // view currently held. Otherwise the call succeeds without any change.
                if (scroller.Content == element) {
                    scroller.Content = new Label();
                }

                return true;
            } catch (Exception) {
                return false;
            }
        }

        class BindOrientation : GUIProp {
            public BindOrientation(Obj obj) : base(obj) {
            }

            /// <summary>
            /// Maps the four ScrollOrientation values to strings, and the final return covers Both.
            /// </summary>
            public override Expr Qget(Ctx ctx = null) {
                var scroller = obj.Raw as ScrollView;
                if (scroller.Orientation == ScrollOrientation.Horizontal) {
                    return new Expr(TP.Str, "横向");
                } else if (scroller.Orientation == ScrollOrientation.Vertical) {
                    return new Expr(TP.Str, "纵向");
                } else if (scroller.Orientation == ScrollOrientation.Neither) {
                    return new Expr(TP.Str, "无向");
                }
                return new Expr(TP.Str, "全向");
            }

            /// <summary>
            /// Any string other than the three named ones selects Both. Reading Both back therefore
            /// yields "全向", and setting "全向" again reaches the else branch and keeps Both, so the
            /// round trip is stable. Non-string values throw instead of being ignored.
            /// </summary>
            public override Expr Gset(Expr val, Ctx ctx = null) {
                if (val.Tp == TP.Str) {
                    var scroller = obj.Raw as ScrollView;
                    if (val.Str() == "横向") {
                        scroller.Orientation = ScrollOrientation.Horizontal;
                    } else if (val.Str() == "纵向") {
                        scroller.Orientation = ScrollOrientation.Vertical;
                    }else if (val.Str() == "无向") {
                        scroller.Orientation = ScrollOrientation.Neither;
                    }else {
                        scroller.Orientation = ScrollOrientation.Both;
                    }
                } else {
                    throw new Exception("滚动面板的方向属性必须为字符串");
                }
                return val;
            }
        }

        class BindHorizontalScrollBarVisibility : GUIProp {
            public BindHorizontalScrollBarVisibility(Obj obj) : base(obj) {
            }

            /// <summary>
            /// Always and Never get their own strings, while Default and any other value read as
            /// "默认".
            /// </summary>
            public override Expr Qget(Ctx ctx = null) {
                var scroller = obj.Raw as ScrollView;
                if (scroller.HorizontalScrollBarVisibility == ScrollBarVisibility.Always) {
                    return new Expr(TP.Str, "可见");
                } else if (scroller.HorizontalScrollBarVisibility == ScrollBarVisibility.Never) {
                    return new Expr(TP.Str, "隐藏");
                }
                return new Expr(TP.Str, "默认");
            }

            /// <summary>
            /// Unrecognized strings fall back to Default rather than failing, so only a non-string
            /// value raises an error.
            /// </summary>
            public override Expr Gset(Expr val, Ctx ctx = null) {
                if (val.Tp == TP.Str) {
                    var scroller = obj.Raw as ScrollView;
                    if (val.Str() == "可见") {
                        scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Always;
                    } else if (val.Str() == "隐藏") {
                        scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
                    } else {
                        scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Default;
                    };
                } else {
                    throw new Exception("滚动面板的横滚动条可见属性必须为字符串");
                }
                return val;
            }
        }
        class BindVerticalScrollBarVisibility : GUIProp {
            public BindVerticalScrollBarVisibility(Obj obj) : base(obj) {
            }

            /// <summary>
            /// This mirrors the horizontal binding: Always reads as "可见", Never as "隐藏", and
            /// everything else as "默认".
            /// </summary>
            public override Expr Qget(Ctx ctx = null) {
                var scroller = obj.Raw as ScrollView;
                if (scroller.VerticalScrollBarVisibility == ScrollBarVisibility.Always) {
                    return new Expr(TP.Str, "可见");
                } else if (scroller.VerticalScrollBarVisibility == ScrollBarVisibility.Never) {
                    return new Expr(TP.Str, "隐藏");
                }
                return new Expr(TP.Str, "默认");
            }

            /// <summary>
            /// Strings outside the two named ones reset the vertical bar to Default, and
            /// non-strings throw.
            /// </summary>
            public override Expr Gset(Expr val, Ctx ctx = null) {
                if (val.Tp == TP.Str) {
                    var scroller = obj.Raw as ScrollView;
                    if (val.Str() == "可见") {
                        scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Always;
                    } else if (val.Str() == "隐藏") {
                        scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
                    } else {
                        scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Default;
                    };
                } else {
                    throw new Exception("滚动面板的纵滚动条可见属性必须为字符串");
                }
                return val;
            }
        }

        class BindScrollX: GUIProp {
            public BindScrollX(Obj obj) : base(obj) {
            }

            /// <summary>
            /// The double offset is cast to int, which truncates toward zero: a ScrollX of 12.7
            /// reads as 12.
            /// </summary>
            public override Expr Qget(Ctx ctx = null) {
                var scroller = obj.Raw as ScrollView;
                return new Expr(TP.Int, (int) scroller.ScrollX);
            }

            /// <summary>
            /// The offset is read-only through this property, and every assignment throws.
            /// </summary>
            public override Expr Gset(Expr val, Ctx ctx = null) {
                throw new Exception("无法直接设置滚动面板的横偏移");
            }
        }
        class BindScrollY: GUIProp {
            public BindScrollY(Obj obj) : base(obj) {
            }

            /// <summary>
            /// Truncated the same way as ScrollX, so a ScrollY of 40.9 reads as 40.
            /// </summary>
            public override Expr Qget(Ctx ctx = null) {
                var scroller = obj.Raw as ScrollView;
                return new Expr(TP.Int, (int) scroller.ScrollY);
            }

            /// <summary>
            /// The vertical offset is also read-only here, and every assignment throws.
            /// </summary>
            public override Expr Gset(Expr val, Ctx ctx = null) {
                throw new Exception("无法直接设置滚动面板的纵偏移");
            }
        }
    }
}
