/*
 * Wraps a MAUI ListView as a scriptable list box and exposes three entries in Map, one each for
 * the item list, the selected item and the change command. Each entry is backed by a nested
 * GUIProp class whose Qget and Gset read or write state on the owning ListBoxView. The item list
 * is kept both in SourceList and as the ListView's ItemsSource. A function stored in
 * ChangedCommand is called from the ItemSelected event.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Qing.Lang;

namespace SolriVex.GUI
{
    internal class ListBoxView : QBaseView
    {
        /// <summary>
        /// Replaced as a whole by BindSourceList.Gset, which also hands the same list to
        /// ItemsSource. BindSelectedItem checks candidate selections against it.
        /// </summary>
        public List<string> SourceList = new();
        /// <summary>
        /// Starts as NoneExpr, so the ItemSelected handler does nothing until a function is
        /// assigned.
        /// </summary>
        public Expr ChangedCommand = Expr.NoneExpr;

        public ListBoxView()
        {
            var listView = new ListView ();
            Raw=listView;
            Map["#列表"] = new (TP.Prop, new BindSourceList(this));
            Map["#选中项"] = new (TP.Prop, new BindSelectedItem(this));
            Map["@变更命令"] = new (TP.Prop, new BindSelectedChanged(this));
            // Calls the stored function with a single string argument, the newly selected item,
            // using the function's own bound context.
            listView.ItemSelected += (s, e) =>
            {
                if (this.ChangedCommand.Tp == TP.Func)
                {
                    this.ChangedCommand.Func().Run(new List<Expr> { new Expr(TP.Str, (e.SelectedItem as string)!) }, this.ChangedCommand.Func().BindCtx);
                }
            };
        }

        class BindSourceList : GUIProp
        {
            public BindSourceList(Obj obj) : base(obj)
            {
            }

            public override Expr Qget(Ctx? ctx = null)
            {
                List<Expr> list = new();
                foreach (var item in (this.obj as ListBoxView)!.SourceList)
                {
                    list.Add(new (TP.Str, item));
                }
                // Builds a fresh array of string expressions, so changing the returned array does
                // not change SourceList.
                return new (TP.Arr, 0, list);
            }

            public override Expr Gset(Expr val, Ctx? ctx = null)
            {
                ListBoxView _this = (this.obj as ListBoxView)!;
                var prop = this.obj.Raw as Microsoft.Maui.Controls.ListView;
                // Non-string elements are converted with ToStr, so an array holding the number 1
                // and "a" becomes the list "1", "a". The original value is returned, not the
                // converted list.
                if (val.Tp == TP.Arr)
                {
                    List<string> l = new();
                    foreach (var item in val.List)
                    {
                        if (item.Tp == TP.Str)
                            l.Add(item.Str());
                        else
                            l.Add(item.ToStr());
                    }
                    // SourceList and ItemsSource now refer to the same new list, so later
                    // selection checks see the new items.
                    _this.SourceList = l;
                    prop!.ItemsSource = l;
                    return val;
                }
                else
                {
                    throw new Exception("列表框控件的列表必须为字符串数组");
                }
            }
        }

        class BindSelectedItem : GUIProp
        {
            public BindSelectedItem(Obj obj) : base(obj)
            {
            }

            public override Expr Qget(Ctx? ctx = null)
            {
                var prop=this.obj.Raw as Microsoft.Maui.Controls.ListView;
                // Reads the live selection from the ListView rather than from any cached copy.
                return new (TP.Str, (prop!.SelectedItem as string)!);
            }

            public override Expr Gset(Expr val, Ctx? ctx = null)
            {
                ListBoxView _this = (this.obj as ListBoxView)!;
                if (val.Tp == TP.Str)
                {
                    var prop = this.obj.Raw as Microsoft.Maui.Controls.ListView;
                    // A string that is not in SourceList is ignored but still returned. With items
                    // "a" and "b", setting "x" leaves the selection unchanged.
                    if (prop != null && _this.SourceList.IndexOf(val.Str()) >= 0)
                        prop.SelectedItem = val.Str();
                    return val;
                }
                else
                {
                    throw new Exception("列表框控件的选中项必须为字符串");
                }
            }
        }

        class BindSelectedChanged : GUIProp
        {
            public BindSelectedChanged(Obj obj) : base(obj)
            {
            }

            public override Expr Qget(Ctx? ctx = null)
            {
                return (this.obj as ListBoxView)!.ChangedCommand;
            }

            public override Expr Gset(Expr val, Ctx? ctx = null)
            {
                ListBoxView _this = (this.obj as ListBoxView)!;
                // Only function values are accepted. Any other type throws and leaves the previous
                // command in place.
                if (val.Tp == TP.Func)
                {
                    _this.ChangedCommand = val;
                    return val;
                }
                else
                {
                    throw new Exception("列表框控件的变更命令必须为函数");
                }
            }
        }
    }
}
