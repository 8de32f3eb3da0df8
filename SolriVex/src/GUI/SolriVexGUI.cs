/*
 * Bridges script-visible control properties to MAUI views. Each class wraps a script object whose
 * Raw holds the View. Qget reads a view setting into an Expr, and Gset checks an Expr's type and
 * writes it back to the view. Reads give Expr.NoneExpr when no value maps. Writes throw an
 * Exception on the wrong type and otherwise return the accepted value unchanged. Position, depth
 * and the tap handler are also cached on the QBaseView wrapper, so the X and Y setters share its x
 * and y fields.
 */
using System;
using Qing.Lang;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui.Storage;
namespace SolriVex.GUI{
	//控件背景色
	class BindBackground: GUIProp{
		public BindBackground(Obj obj) : base(obj) {}
		/// <summary>
		/// Yields NoneExpr both for a non-View object and for a view with no background colour set;
		/// otherwise it returns the colour's ToString text.
		/// </summary>
		public override Expr Qget(Ctx ctx = null){
			if(obj.Raw is View)
			{
				var view = obj.Raw as View;
				if(view.BackgroundColor == null)
					return Expr.NoneExpr;
				return new Expr(TP.Str, view.BackgroundColor.ToString(), 0, "标准输入");
			}
			return Expr.NoneExpr;
		}
		/// <summary>
		/// Only string values are accepted, and the text goes to Color.Parse, so that parser
		/// decides which colour formats work.
		/// </summary>
		public override Expr Gset(Expr val, Ctx ctx = null){
			var view = obj.Raw as View;
			if(val.Tp == TP.Str)
				view.BackgroundColor = Color.Parse(val.Str());
			else
				throw new Exception("控件背景色的值必须为字符串");
			return val;
		}
	}
	//横向坐标
	class BindX: GUIProp{
		public BindX(Obj obj) : base(obj) {}
		/// <summary>
		/// Reads the cached x from the wrapper, not from the view's current layout bounds.
		/// </summary>
		public override Expr Qget(Ctx ctx = null){
			return new Expr(TP.Int, (obj as QBaseView).x, 0, "标准输入");
		}
		/// <summary>
		/// Marks the control as absolutely positioned and clears the layout flags so the bounds are
		/// absolute values rather than proportions. The bounds are rebuilt from both cached
		/// coordinates, so with y previously 30, setting X to 10 yields bounds (10, 30).
		/// </summary>
		public override Expr Gset(Expr val, Ctx ctx = null){
			QBaseView qview = (obj as QBaseView)!;
			var view = obj.Raw as View;
			if(val.Tp == TP.Int)
			{
				qview.absPosition = true;
			    qview.x = val.Int();
				view.LayoutFlags(AbsoluteLayoutFlags.None);
				view.LayoutBounds(qview.x, qview.y);
			}
			else
				throw new Exception("控件的X坐标的值必须为数字");
			return val;
		}
	}
	//纵向坐标
	class BindY: GUIProp{
		public BindY(Obj obj) : base(obj) {}
		public override Expr Qget(Ctx ctx = null){
			return new Expr(TP.Int, (obj as QBaseView).y, 0, "标准输入");
		}
		/// <summary>
		/// Mirrors the X setter: y changes, the cached x is kept, and both are pushed to
		/// LayoutBounds together.
		/// </summary>
		public override Expr Gset(Expr val, Ctx ctx = null){
			QBaseView qview = (obj as QBaseView)!;
			var view = obj.Raw as View;
			if(val.Tp == TP.Int)
			{
				qview.absPosition = true;
			    qview.y = val.Int();
				view.LayoutFlags(AbsoluteLayoutFlags.None);
				view.LayoutBounds(qview.x, qview.y);
			}
			else
				throw new Exception("控件的Y坐标的值必须为数字");
			return val;
		}
	}
	//Z坐标
	class BindZ: GUIProp{
		public BindZ(Obj obj) : base(obj) {}
		public override Expr Qget(Ctx ctx = null){
			return new Expr(TP.Int, (obj as QBaseView).z, 0, "标准输入");
		}
		/// <summary>
		/// Writes the integer to both the wrapper's z and the view's ZIndex, so Qget reports the
		/// depth the view actually uses.
		/// </summary>
		public override Expr Gset(Expr val, Ctx ctx = null){
			if(val.Tp == TP.Int)
			{
			    (obj as QBaseView).z = val.Int();
				var view = obj.Raw as View;
				view.ZIndex = val.Int();
			}
			else
				throw new Exception("控件的Z坐标的值必须为整数");
			return val;
		}
	}
	//鼠标点击
	class BindTapped: GUIProp{
		public BindTapped(Obj obj) : base(obj) {}
		/// <summary>
		/// Returns whatever Expr is currently stored in TappedAction.
		/// </summary>
		public override Expr Qget(Ctx ctx = null){
			return (obj as QBaseView).TappedAction;
		}
		/// <summary>
		/// Only a function Expr is stored; this setter just saves it on the wrapper and attaches
		/// nothing to the view itself.
		/// </summary>
		public override Expr Gset(Expr val, Ctx ctx = null){
			if(val.Tp == TP.Func)
			{
			    (obj as QBaseView).TappedAction = val;
			}
			else
				throw new Exception("控件的点击命令必须为函数");
			return val;
		}
	}
	//面板的横向对齐方式
	class BindHorizontalOptions: GUIProp{
		public BindHorizontalOptions(Obj obj) : base(obj) {}
		/// <summary>
		/// Compares against eight LayoutOptions values in turn and returns the matching name; any
		/// other combination gives NoneExpr.
		/// </summary>
		public override Expr Qget(Ctx ctx = null){
			var layout = obj.Raw as View;
			var op = layout.HorizontalOptions;
			if(op.Equals(LayoutOptions.Start))
				return new Expr(TP.Str, "起始", 0, "标准输入");
			if(op.Equals(LayoutOptions.StartAndExpand))
				return new Expr(TP.Str, "起始延伸", 0, "标准输入");
			if(op.Equals(LayoutOptions.Center))
				return new Expr(TP.Str, "居中", 0, "标准输入");
			if(op.Equals(LayoutOptions.CenterAndExpand))
				return new Expr(TP.Str, "居中延伸", 0, "标准输入");
			if(op.Equals(LayoutOptions.End))
				return new Expr(TP.Str, "末尾", 0, "标准输入");
			if(op.Equals(LayoutOptions.EndAndExpand))
				return new Expr(TP.Str, "末尾延伸", 0, "标准输入");
			if(op.Equals(LayoutOptions.Fill))
				return new Expr(TP.Str, "填充", 0, "标准输入");
			if(op.Equals(LayoutOptions.FillAndExpand))
				return new Expr(TP.Str, "填充延伸", 0, "标准输入");
			return Expr.NoneExpr;
		}
		/// <summary>
		/// An unrecognised name is not an error here: it falls back to Start. Only a non-string
		/// value throws.
		/// </summary>
		public override Expr Gset(Expr val, Ctx ctx = null){
			var layout = obj.Raw as View;
			if(val.Tp == TP.Str)
			{
				if(val.Str() == "起始")
					layout.HorizontalOptions = LayoutOptions.Start;
				else if(val.Str() == "起始延伸")
					layout.HorizontalOptions = LayoutOptions.StartAndExpand;
				else if(val.Str() == "居中")
					layout.HorizontalOptions = LayoutOptions.Center;
				else if(val.Str() == "居中延伸")
					layout.HorizontalOptions = LayoutOptions.CenterAndExpand;
				else if(val.Str() == "末尾")
					layout.HorizontalOptions = LayoutOptions.End;
				else if(val.Str() == "末尾延伸")
					layout.HorizontalOptions = LayoutOptions.EndAndExpand;
				else if(val.Str() == "填充")
					layout.HorizontalOptions = LayoutOptions.Fill;
				else if(val.Str() == "填充延伸")
					layout.HorizontalOptions = LayoutOptions.FillAndExpand;
				else
					layout.HorizontalOptions = LayoutOptions.Start;
			}
			else
				throw new Exception("面板控件的横向对齐必须为字符串");
			return val;
		}
	}
	//面板的纵向对齐方式
	class BindVerticalOptions: GUIProp{
		public BindVerticalOptions(Obj obj) : base(obj) {}
		/// <summary>
		/// Uses the same eight-way name mapping as the horizontal reader, applied to
		/// VerticalOptions.
		/// </summary>
		public override Expr Qget(Ctx ctx = null){
			var layout = obj.Raw as View;
			var op = layout.VerticalOptions;
			if(op.Equals(LayoutOptions.Start))
				return new Expr(TP.Str, "起始", 0, "标准输入");
			if(op.Equals(LayoutOptions.StartAndExpand))
				return new Expr(TP.Str, "起始延伸", 0, "标准输入");
			if(op.Equals(LayoutOptions.Center))
				return new Expr(TP.Str, "居中", 0, "标准输入");
			if(op.Equals(LayoutOptions.CenterAndExpand))
				return new Expr(TP.Str, "居中延伸", 0, "标准输入");
			if(op.Equals(LayoutOptions.End))
				return new Expr(TP.Str, "末尾", 0, "标准输入");
			if(op.Equals(LayoutOptions.EndAndExpand))
				return new Expr(TP.Str, "末尾延伸", 0, "标准输入");
			if(op.Equals(LayoutOptions.Fill))
				return new Expr(TP.Str, "填充", 0, "标准输入");
			if(op.Equals(LayoutOptions.FillAndExpand))
				return new Expr(TP.Str, "填充延伸", 0, "标准输入");
			return Expr.NoneExpr;
		}
		/// <summary>
		/// Unknown names fall back to Start here as well, so a later read returns the Start name
		/// rather than the text that was written.
		/// </summary>
		public override Expr Gset(Expr val, Ctx ctx = null){
			var layout = obj.Raw as View;
			if(val.Tp == TP.Str)
			{
				if(val.Str() == "起始")
					layout.VerticalOptions = LayoutOptions.Start;
				else if(val.Str() == "起始延伸")
					layout.VerticalOptions = LayoutOptions.StartAndExpand;
				else if(val.Str() == "居中")
					layout.VerticalOptions = LayoutOptions.Center;
				else if(val.Str() == "居中延伸")
					layout.VerticalOptions = LayoutOptions.CenterAndExpand;
				else if(val.Str() == "末尾")
					layout.VerticalOptions = LayoutOptions.End;
				else if(val.Str() == "末尾延伸")
					layout.VerticalOptions = LayoutOptions.EndAndExpand;
				else if(val.Str() == "填充")
					layout.VerticalOptions = LayoutOptions.Fill;
				else if(val.Str() == "填充延伸")
					layout.VerticalOptions = LayoutOptions.FillAndExpand;
				else
					layout.VerticalOptions = LayoutOptions.Start;
			}
			else
				throw new Exception("面板控件的纵向对齐必须为字符串");
			return val;
		}
	}
}
