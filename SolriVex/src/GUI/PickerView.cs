/*
 * Exposes a MAUI Picker to Qing scripts as a drop-down view. The constructor creates the Picker,
 * stores it in Raw, and registers one binder per script property key in Map. Each binder reads the
 * Picker, or this view, in Qget and type-checks the value in Gset before writing it, throwing when
 * the type does not match. SourceList mirrors the items given to the Picker so that the list can
 * be read back and an item can be selected by its text. When the selection changes, the stored
 * ChangedCommand function, if one is set, runs with the new index and item.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Qing.Lang;

namespace SolriVex.GUI;

internal class PickerView : QBaseView
{
    /// <summary>
    /// BindSourceList.Gset assigns this same list instance to ItemsSource, and BindSelectedItem
    /// searches it to turn a string into an index, so replacing it without updating ItemsSource
    /// would put the two out of step.
    /// </summary>
    public List<string> SourceList = new();
    public Expr ChangedCommand = Expr.NoneExpr;

    public PickerView()
    {
        Picker picker = new();
        picker.Title = "";
        Raw = picker;
        // Each entry wraps a binder holding this view, so script reads and writes of these keys go
        // to that binder's Qget and Gset.
        Map["#标题"] = new Expr(TP.Prop, new BindTitle(this));
        Map["#字号"] = new Expr(TP.Prop, new BindFontSize(this));
        Map["#标题颜色"] = new Expr(TP.Prop, new BindTitleColor(this));
        Map["#前景色"] = new Expr(TP.Prop, new BindTextColor(this));
        Map["#列表"] = new Expr(TP.Prop, new BindSourceList(this));
        Map["#选中序号"] = new Expr(TP.Prop, new BindSelectedIndex(this));
        Map["#选中项"] = new Expr(TP.Prop, new BindSelectedItem(this));
        Map["@变更命令"] = new Expr(TP.Prop, new BindSelectedChanged(this));
        // MAUI raises this event on any change to SelectedIndex, including changes made by the
        // index and item setters below, not only on user picks.
        picker.SelectedIndexChanged += (s, e) =>
        {
            Picker p = s as Picker;
            if (ChangedCommand.Tp == TP.Func)
            {
                // The index comes first and the item second; with nothing selected the Picker
                // reports -1 and a null item. The function runs in its own BindCtx.
                ChangedCommand.Func().Run(new() { new Expr(TP.Int, p.SelectedIndex), new Expr(TP.Str, p.SelectedItem as string) }, ChangedCommand.Func().BindCtx);
            }
        };
    }

    class BindTitle : GUIProp
    {
        public BindTitle(Obj obj) : base(obj) { }

        public override Expr Qget(Ctx ctx = null)
        {
            return new Expr(TP.Str, (obj.Raw as Picker).Title);
        }

        public override Expr Gset(Expr val, Ctx ctx = null)
        {
            Picker b = obj.Raw as Picker;
            if (val.Tp == TP.Str)
            {
                b.Title = val.Str();
            }
            else throw new Exception("下拉框控件的标题必须为字符串");
            return val;
        }
    }

    class BindFontSize : GUIProp
    {
        public BindFontSize(Obj obj) : base(obj) { }

        public override Expr Qget(Ctx ctx = null)
        {
            // FontSize is a double and the cast truncates, so a size of 14.7 reads back as 14.
            return new Expr(TP.Int, (int)(obj.Raw as Picker).FontSize);
        }

        public override Expr Gset(Expr val, Ctx ctx = null)
        {
            Picker b = obj.Raw as Picker;
            if (val.Tp == TP.Int)
            {
                b.FontSize = val.Int();
            }
            else throw new Exception("下拉框控件的字号必须为整数");
            return val;
        }
    }

    class BindTitleColor : GUIProp
    {
        public BindTitleColor(Obj obj) : base(obj) { }

        public override Expr Qget(Ctx ctx = null)
        {
            // An unset color reads as NoneExpr rather than a string.
            if ((obj.Raw as Picker).TitleColor == null) return Expr.NoneExpr;
            return new Expr(TP.Str, (obj.Raw as Picker).TitleColor.ToHex());
        }

        public override Expr Gset(Expr val, Ctx ctx = null)
        {
            Picker b = obj.Raw as Picker;
            if (val.Tp == TP.Str)
            {
                // The text goes through Color.Parse, and reads come back through ToHex, so the
                // value read may be spelled differently from the value written.
                b.TitleColor = Color.Parse(val.Str());
            }
            else throw new Exception("下拉框控件的标题颜色必须为字符串");
            return val;
        }
    }

    class BindTextColor : GUIProp
    {
        public BindTextColor(Obj obj) : base(obj) { }

        public override Expr Qget(Ctx ctx = null)
        {
            if ((obj.Raw as Picker).TextColor == null) return Expr.NoneExpr;
            return new Expr(TP.Str, (obj.Raw as Picker).TextColor.ToHex());
        }

        public override Expr Gset(Expr val, Ctx ctx = null)
        {
            Picker b = obj.Raw as Picker;
            if (val.Tp == TP.Str)
            {
                b.TextColor = Color.Parse(val.Str());
            }
            else throw new Exception("下拉框控件的前景色必须为字符串");
            return val;
        }
    }

    class BindSourceList : GUIProp
    {
        public BindSourceList(Obj obj) : base(obj) { }

        public override Expr Qget(Ctx ctx = null)
        {
            var vl = new List<Expr>();
            foreach (var p in (obj as PickerView).SourceList)
            {
                vl.Add(new Expr(TP.Str, p));
            }
            return new Expr(TP.Arr, 0, vl);
        }

        public override Expr Gset(Expr val, Ctx ctx = null)
        {
            PickerView d = obj as PickerView;
            Picker b = obj.Raw as Picker;
            if (val.Tp == TP.Arr)
            {
                List<string> vb = new List<string>();
                // Non-string elements are stored in their ToStr form, so the Picker only ever
                // receives strings.
                foreach (var p in val.List)
                {
                    if (p.Tp == TP.Str)
                    {
                        vb.Add(p.Str());
                    }
                    else vb.Add(p.ToStr());
                }
                // Both the mirror and the Picker get the same new list, which replaces the old one
                // instead of changing it in place.
                d.SourceList = vb;
                b.ItemsSource = vb;
            }
            else throw new Exception("下拉框控件的列表必须为字符串数组");
            return val;
        }
    }

    class BindSelectedIndex : GUIProp
    {
        public BindSelectedIndex(Obj obj) : base(obj) { }

        public override Expr Qget(Ctx ctx = null)
        {
            return new Expr(TP.Int, (obj.Raw as Picker).SelectedIndex);
        }

        public override Expr Gset(Expr val, Ctx ctx = null)
        {
            Picker b = obj.Raw as Picker;
            if (val.Tp == TP.Int)
            {
                b.SelectedIndex = val.Int();
            }
            else throw new Exception("下拉框控件的选中序号必须为整数");
            return val;
        }
    }

    class BindSelectedItem : GUIProp
    {
        public BindSelectedItem(Obj obj) : base(obj) { }

        public override Expr Qget(Ctx ctx = null)
        {
            // With no selection this wraps a null string.
            return new Expr(TP.Str, (obj.Raw as Picker).SelectedItem as string);
        }

        public override Expr Gset(Expr val, Ctx ctx = null)
        {
            PickerView d = obj as PickerView;
            Picker b = obj.Raw as Picker;
            if (val.Tp == TP.Str)
            {
                // IndexOf takes the first match: for the list a, b, a, setting "a" selects 0. Text
                // that is not in the list leaves the selection unchanged and raises no error.
                int ndx = d.SourceList.IndexOf(val.Str());
                if (ndx >= 0)
                {
                    b.SelectedIndex = ndx;
                }
            }
            else throw new Exception("下拉框控件的选中项必须为字符串");
            return val;
        }
    }

    class BindSelectedChanged : GUIProp
    {
        public BindSelectedChanged(Obj obj) : base(obj) { }

        public override Expr Qget(Ctx ctx = null)
        {
            // Returns NoneExpr if no function has been assigned.
            return (obj as PickerView).ChangedCommand;
        }

        public override Expr Gset(Expr val, Ctx ctx = null)
        {
            PickerView d = obj as PickerView;
            if (val.Tp == TP.Func)
            {
                // Only functions are accepted, so once a command is set this setter cannot clear
                // it, only replace it.
                d.ChangedCommand = val;
            }
            else throw new Exception("下拉框控件的变更命令必须为函数");
            return val;
        }
    }
}
