/*
 * Wraps a vertical MAUI StackLayout as a script-visible panel whose padding and spacing are
 * exposed as the properties #内边距 and #间隔 through small GUIProp classes that read and write the
 * layout held in Raw. Child controls are added, inserted and removed by index, with failures
 * reported as false rather than thrown.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Qing.Lang;

namespace SolriVex.GUI {
    internal class ColPanelView : QBaseView {
        private class BindPadding: GUIProp {
            public BindPadding(Obj obj): base(obj) {
            }

            /// <summary>
            /// Returns four integers in the order top, right, bottom, left, each truncated from the
            /// double Thickness value.
            /// </summary>
            public override Expr Qget(Ctx ctx = null) {
                List<Expr> parr = new List<Expr>();

                parr.Add(new Expr(TP.Int, (int)(obj.Raw as StackLayout).Padding.Top));
                parr.Add(new Expr(TP.Int, (int)(obj.Raw as StackLayout).Padding.Right));
                parr.Add(new Expr(TP.Int, (int)(obj.Raw as StackLayout).Padding.Bottom));
                parr.Add(new Expr(TP.Int, (int)(obj.Raw as StackLayout).Padding.Left));

                return new Expr(TP.Arr, 0, parr);
            }

            /// <summary>
            /// An integer sets all four sides; an array of integers is read as CSS-style shorthand.
            /// For example, [10] gives 10 on every side, [10, 20] gives top and bottom 10 with left
            /// and right 20, [1, 2, 3] gives top 1, sides 2 and bottom 3, and four or more items
            /// give top, right, bottom, left with extra items ignored.
            /// </summary>
            public override Expr Gset(Expr val, Ctx ctx = null) {
                StackLayout lay = obj.Raw as StackLayout;

                if (val.Tp == TP.Int) {
                    lay.Padding = new Thickness(val.Int());
                } else if (val.Tp == TP.Arr) {
                    // An empty array or any non-integer item throws before the layout is touched.
                    if (val.List.Count == 0) {
                        throw new Exception("按钮控件的内边距必须为整数或整数数组");
                    }
                    
                    foreach (Expr item in val.List) {
                        if (item.Tp != TP.Int) {
                            throw new Exception("按钮控件的内边距必须为整数或整数数组");
                        }
                    }

                    int top = (int)lay.Padding.Top;
                    int right = (int)lay.Padding.Right;
                    int bottom = (int)lay.Padding.Bottom;
                    int left = (int)lay.Padding.Left;

                    if (val.List.Count == 1) {
                        int all = val.List[0].Int();
                        left = all;
                        bottom = all;
                        right = all;
                        top = all;
                    }

                    if (val.List.Count == 2) {
                        top = bottom = val.List[0].Int();
                        right = left = val.List[1].Int();
                    }
                    
                    if (val.List.Count == 3) {
                        top = val.List[0].Int();
                        right = left = val.List[1].Int();
                        bottom = val.List[2].Int();
                    }

                    if (val.List.Count > 3) {
                        top = val.List[0].Int();
                        right = val.List[1].Int();
                        bottom = val.List[2].Int();
                        left = val.List[3].Int();
                    }

                    // Thickness takes left, top, right, bottom, unlike the script's top-first
                    // order.
                    lay.Padding = new Thickness(left, top, right, bottom);
                } else {
                    throw new Exception("行面板控件的内边距必须为整数或整数数组");
                }
                
                return val;
            }
        }

        private class BindSpacing: GUIProp {
            public BindSpacing(Obj obj): base(obj) {
            }

            public override Expr Qget(Ctx ctx = null) {
                return new Expr(TP.Int, (obj.Raw as StackLayout).Spacing);
            }

            public override Expr Gset(Expr val, Ctx ctx = null) {
                StackLayout lay = obj.Raw as StackLayout;

                // Only integers are accepted; anything else throws and leaves the spacing
                // unchanged.
                if (val.Tp == TP.Int) {
                    lay.Spacing = val.Int();
                } else {
                    throw new Exception("行面板控件的间隔必须为整数");
                }
                
                return val;
            }
        }

        public ColPanelView() {
            StackLayout layout = new StackLayout {
                Orientation = StackOrientation.Vertical
            };

            Raw = layout;

            Map["#内边距"] = new Expr(TP.Prop, new BindPadding(this));
            Map["#间隔"] = new Expr(TP.Prop, new BindSpacing(this));
        }

        /// <summary>
        /// A negative index appends at the end and any other index inserts there; an out-of-range
        /// index makes Insert throw, which is caught and reported as false.
        /// </summary>
        public override bool AddChild(View element, int idx) {
            try {
                if (idx < 0) {
                    (Raw as StackLayout).Add(element);
                } else {
                    (Raw as StackLayout).Insert(idx, element);
                }

                return true;
            } catch (Exception) {
                return false;
            }
        }

        public override bool RemoveChild(int idx) {
            try {
                // A negative index removes the last child; on an empty panel that index is -1, and
                // the resulting throw becomes false.
                if (idx < 0) {
                    (Raw as StackLayout).RemoveAt((Raw as StackLayout).Children.Count - 1);
                } else {
                    (Raw as StackLayout).Children.RemoveAt(idx);
                }

                return true;
            } catch (Exception) {
                return false;
            }
        }

        public override bool RemoveChild(View element) {
            // The result only says whether an exception occurred; an element that is not a child
            // is left alone and still gives true.
            try {
                (Raw as StackLayout).Children.Remove(element);

                return true;
            } catch (Exception) {
                return false;
            }
        }
    }
}
