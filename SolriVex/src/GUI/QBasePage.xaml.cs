/*
 * A MAUI page whose Panel layout takes child views added or removed by index or by reference, with
 * each operation returning a bool instead of letting an exception escape. Nested GUIProp
 * subclasses expose the title label's text, font size and text color, and the panel's background
 * color, to Qing.Lang code. Each one reaches the page by casting obj.Raw to QBasePage: Qget wraps
 * the current value in an Expr, and Gset checks the Expr's type, applies it and returns the same
 * Expr.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using System;
using Qing.Lang;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.ApplicationModel;
namespace SolriVex.GUI
{
    public partial class QBasePage : ContentPage
    {
        public QBasePage()
        {
            // Builds the XAML-defined elements, including Panel and TitleLabel, which every other
            // member uses, so it must run first.
            InitializeComponent();
        }
        public bool AddChild(View element, int idx)
        {
            try
            {
                // A negative index appends at the end. Any exception, such as one from an index
                // past the child count, becomes a false return.
                if (idx < 0) Panel.Add(element);
                else Panel.Insert(idx, element);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool RemoveChild(int idx)
        {
            try
            {
                // A negative index removes the last child. On an empty panel Count - 1 is -1, so
                // the removal throws and false is returned.
                if (idx < 0) Panel.RemoveAt(Panel.Children.Count - 1);
                else Panel.Children.RemoveAt(idx);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool RemoveChild(View element)
        {
            try
            {
                // The result of Remove is not checked, so true only means that no exception
                // occurred.
                Panel.Children.Remove(element);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public class BindTitle : GUIProp
        {
            public BindTitle(Obj obj) : base(obj)
            {
            }

            public override Expr Qget(Ctx ctx = null)
            {
                return new(TP.Str, (obj.Raw as QBasePage).TitleLabel.Text);
            }
            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                if (val.Tp==TP.Str)
                {
                    (obj.Raw as QBasePage).TitleLabel.Text = val.Str();
                }
                else throw new Exception("页面标题必须为字符串类型");
                return val;
            }
        }
        public class BindTitleFontSize: GUIProp
        {
            public BindTitleFontSize(Obj obj) : base(obj)
            {
            }

            public override Expr Qget(Ctx ctx = null)
            {
                // FontSize is a double and the cast truncates it, so 14.5 reads back as 14.
                return new(TP.Int, (int)(obj.Raw as QBasePage).TitleLabel.FontSize);
            }
            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                if (val.Tp == TP.Int)
                {
                    (obj.Raw as QBasePage).TitleLabel.FontSize = val.Int();
                }
                else throw new Exception("页面标题字号必须为整数类型");
                return val;
            }
        }
        public class BindTitleColor: GUIProp
        {
            public BindTitleColor(Obj obj) : base(obj)
            {
            }

            public override Expr Qget(Ctx ctx = null)
            {
                // An unset color is reported as NoneExpr rather than a hex string.
                if ((obj.Raw as QBasePage).TitleLabel.TextColor == null) return Expr.NoneExpr;
                return new(TP.Str, (obj.Raw as QBasePage).TitleLabel.TextColor.ToHex());
            }
            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                // Only a string is accepted. It is parsed with Color.Parse, and any other Expr
                // type throws.
                if (val.Tp == TP.Str)
                {
                    (obj.Raw as QBasePage).TitleLabel.TextColor = Color.Parse(val.Str());
                }
                else throw new Exception("页面标题颜色必须为字符串类型");
                return val;
            }
        }
        public class BindBackgroundColor : GUIProp
        {
            public BindBackgroundColor(Obj obj) : base(obj)
            {
            }

            public override Expr Qget(Ctx ctx = null)
            {
                // As with the title color, a null background reads as NoneExpr.
                if ((obj.Raw as QBasePage).Panel.BackgroundColor == null) return Expr.NoneExpr;
                return new(TP.Str, (obj.Raw as QBasePage).Panel.BackgroundColor.ToHex());
            }
            public override Expr Gset(Expr val, Ctx ctx = null)
            {
                if (val.Tp == TP.Str)
                {
                    (obj.Raw as QBasePage).Panel.BackgroundColor = Color.Parse(val.Str());
                }
                else throw new Exception("页面背景色必须为字符串类型");
                return val;
            }
        }
    }
}
