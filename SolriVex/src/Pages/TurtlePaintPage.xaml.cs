/*
 * Lets a script drive an on-screen turtle sprite that moves, turns and draws lines and circles on
 * a board. The constructor builds a script object whose Raw points back at the page and registers
 * it in Env.UsrCtx, so every native command and property binder below reaches the same page fields
 * through obj.Raw. Heading, position, colour, width and animation mode live in those fields.
 * Commands update the fields and then push sprite and drawing changes to the UI through
 * MainThread.BeginInvokeOnMainThread. Animated commands share the moving flag so only one
 * animation runs at a time, and the alive flag stops their loops once the page disappears.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using CommunityToolkit.Maui.Markup;
using Qing.Lang;

namespace SolriVex.Pages;

public partial class TurtlePaintPage : ContentPage {
	public TurtlePaintPage() {
		InitializeComponent();
		// Keys starting with "@" hold callable natives. Keys starting with "#" hold properties
		// wrapped as TP.Prop, whose binders read and write the page fields. The keys are the names
		// a script uses on the registered object.
		this.turtle = new Obj();
		// Raw is how every native and binder below gets back to this page, so it must be set
		// before the object is published.
		turtle.Raw = this;
		turtle.Map["@移动到"] = new Expr( new TurtleSkip() );
		turtle.Map["@前进"] = new Expr( new TurtleMove() );
		turtle.Map["@前往"] = new Expr( new TurtleMoveTo() );
		turtle.Map["@画圆"] = new Expr( new TurtleCircle() );
		turtle.Map["@左转"] = new Expr( new TurtleTurnLeft() );
		turtle.Map["@右转"] = new Expr( new TurtleTurnRight() );
		turtle.Map["@隐藏"] = new Expr( new TurtleHide() );
		turtle.Map["@显示"] = new Expr( new TurtleShow() );
		turtle.Map["@清空"] = new Expr( new TurtleClear() );
		turtle.Map["#颜色"] = new Expr( TP.Prop, new BindColor(turtle) );
		turtle.Map["#角度"] = new Expr(TP.Prop, new BindAngle(turtle ) );
		turtle.Map["#坐标"] = new Expr( TP.Prop, new BindXY(turtle ) );
		turtle.Map["#线宽"] = new Expr( TP.Prop, new BindStrokeWidth(turtle) );
		turtle.Map["#显示动画"] = new Expr( TP.Prop, new BindShowAnimate(turtle) );
		// Registration comes after the map is filled, so a script that looks up "#小乌龟" sees every
		// command at once.
		Env.UsrCtx.PutNow( "#小乌龟", new Expr(TP.Obj, turtle) );
	}
	/// <summary>
	/// Heading in degrees. 0 points along +X, and because screen Y grows downward a positive change
	/// turns clockwise on screen. Wherever the sprite is rotated, its Rotation is set to this
	/// heading plus 90.
	/// </summary>
	public float r = 0;
	/// <summary>
	/// Centre of the sprite in board coordinates. The 30 by 30 sprite is laid out at this point
	/// minus 15 on each axis.
	/// </summary>
	public (float, float) currPos = (65, 315);
	/// <summary>
	/// Start of the segment being drawn; commands copy currPos here before moving.
	/// </summary>
	public (float, float) prePos = (65, 315);
	/// <summary>
	/// Frame counter for the walking images. Each frame sets it to (imgIdx + 1) % 8, so file names
	/// cycle gui1.png through gui7.png and then gui0.png.
	/// </summary>
	public int imgIdx = 0;
	public bool showAnimate = true;
	public Microsoft.Maui.Graphics.Color color = Colors.Black;
	public float strokeWidth = 1;

	public Qing.Lang.Obj turtle;

	/// <summary>
	/// Cleared when the page disappears. Animation loops test it before every frame and stop early,
	/// and several commands return NoneExpr when it is false.
	/// </summary>
	public bool alive = true;

	protected override void OnDisappearing() {
		alive = false;
	}

	/// <summary>
	/// Set while a background animation runs. Move, turn and circle commands return false instead
	/// of starting while it is set. Each of them then polls it every 100 ms, so Run returns only
	/// after its own animation has ended.
	/// </summary>
	public bool moving = false;
	/// <summary>
	/// Jumps the turtle to integer X and Y without drawing and without checking moving or alive.
	/// prePos keeps the old point, and the sprite is repositioned on the main thread.
	/// </summary>
	class TurtleSkip : Qing.Lang.Native {
        public override string Name { get; set; } = "@移动到";
        public override string Desc { get; set; } = "参数1-整数，参数2-整数，返回逻辑；小乌龟移动到指定位置，参数1为X坐标，参数2为Y坐标。";
        public override Expr Run( List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null ) {
			if ( args.Count < 2 ) {
				return Expr.Err( "#小乌龟@移动到 函数的参数不足" );
			}
			if ( args[ 0 ].Tp != TP.Int || args[ 1 ].Tp != TP.Int ) {
				return Expr.Err( "#小乌龟@移动到 函数的参数必须为整数类型" );
			}
			var p = ( obj.Raw as TurtlePaintPage );
			var t = p.Turtle;
			p.prePos = p.currPos;
			p.currPos.Item1 = args[0].Int();
			p.currPos.Item2 = args[1].Int();
			MainThread.BeginInvokeOnMainThread(()=>{
				t.LayoutBounds(args[0].Int() - 15, args[1].Int() - 15, 30,30);
			});
			return new Expr( TP.Bool, true );
		}
    }
    /// <summary>
    /// Moves along the current heading by an integer distance, drawing by default. An optional
    /// second argument, converted with ToBool, turns the line off.
    /// </summary>
    class TurtleMove : Qing.Lang.Native {
        public override string Name { get; set; } = "@前进";
        public override string Desc { get; set; } = "参数1-整数，可选参数2-逻辑，返回逻辑；小乌龟向前移动参数1指定的距离，可选参数2表示是否画线，默认为真";
        public override Expr Run( List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null ) {
			if ( args.Count < 1 ) {
				return Expr.Err( "#小乌龟@前进 函数的参数不足" );
			}
			if ( args[ 0 ].Tp != TP.Int ) {
				return Expr.Err( "#小乌龟@前进 函数的参数必须为整数类型" );
			}
			var p = ( obj.Raw as TurtlePaintPage );
			var t = p.Turtle;
			var b = p.Board;
			if ( p.moving ) {
				return new Expr( TP.Bool, false );
			}
			var willDraw = true;
			if ( args.Count > 1 ) {
				willDraw = args[ 1 ].ToBool();
			}
			// Splits the move into steps of at most 3 pixels. Example: dist 10 at heading 0 gives
			// difX 10, difY 0 and times 4, so each 120 ms frame advances 2.5 pixels. dist 0 gives
			// times 0, so no frame runs.
			var dist = args[0].Int();
			var difX = (float)( Math.Cos( p.r * 2 * Math.PI / 360 ) * dist );
			var difY = (float)( Math.Sin( p.r * 2 * Math.PI / 360 ) * dist );
			var times = (int)Math.Ceiling( dist / 3.0 );
			p.prePos = p.currPos;
			p.moving = true;
			Task.Run( async () => {
				try{
					if ( p.showAnimate ) {
						for ( var i = 1; i <= times; i++ ) {
							if ( !p.alive ) {
								break;
							}
							// Each frame draws its own short segment from the previous step point
							// to the new one, so the whole line is built from times pieces.
							p.prePos = p.currPos;
							p.imgIdx = ++p.imgIdx % 8;
							var nx = p.currPos.Item1 + ( difX / times );
							var ny = p.currPos.Item2 + ( difY / times );
							p.currPos = ( nx, ny );
							MainThread.BeginInvokeOnMainThread( () => {
								t.Source = "gui" + p.imgIdx + ".png";
								t.LayoutBounds( p.currPos.Item1 - 15, p.currPos.Item2 - 15, 30, 30 );
								if ( willDraw ) {
									b.Add( new Polyline() {
										Points = new Microsoft.Maui.Controls.PointCollection(){
										new Point(p.prePos.Item1,p.prePos.Item2),
										new Point(p.currPos.Item1,p.currPos.Item2)
									},
										Stroke = p.color,
										StrokeThickness = p.strokeWidth
									} );
								}
								return;
							} );
							await Task.Delay( 120 );
						}
					} else {
						// Without animation the turtle jumps to the end point in one UI update.
						// The start point is captured in pre so the line still begins where the
						// move started.
						var (pre, nx, ny) = ( p.prePos, p.currPos.Item1 + difX, p.currPos.Item2 + difY );
						p.currPos = ( nx, ny );
						MainThread.BeginInvokeOnMainThread( () => {
							t.LayoutBounds( nx - 15, ny - 15, 30, 30 );
							if(willDraw){
								b.Add( new Polyline() {
									Points = new Microsoft.Maui.Controls.PointCollection(){
										new Point(pre.Item1,pre.Item2),
										new Point(nx,ny)
									},
									Stroke = p.color,
									StrokeThickness = p.strokeWidth
								} );
							}
							return;
						} );
					}
				} catch(Exception ex){
					Console.WriteLine( ex.ToString() );
				}finally{
					p.moving = false;
				}
			} );
			// Blocks the calling thread until the worker finishes, so a script runs its commands
			// one after another in order.
			while(p.moving){
				System.Threading.Thread.Sleep( 100 );
			}
			return new Expr( TP.Bool, true );
		}
    }
	/// <summary>
	/// Turns the turtle to face an integer target point and then walks there in a straight line. An
	/// optional third argument controls drawing.
	/// </summary>
	class TurtleMoveTo : Qing.Lang.Native {
        public override string Name { get; set; } = "@前往";
        public override string Desc { get; set; } = "参数1-整数，参数2-整数，可选参数3-逻辑，返回逻辑；小乌龟前进到指定位置，参数1为X坐标，参数2为Y坐标，可选参数3表示是否画线，默认为真。";
        public override Expr Run( List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null ) {
			if ( args.Count < 2 ) {
				return Expr.Err( "#小乌龟@前往 函数的参数不足" );
			}
			if ( args[ 0 ].Tp != TP.Int || args[ 1 ].Tp != TP.Int ) {
				return Expr.Err( "#小乌龟@前往 函数的参数必须为整数类型" );
			}
			var p = ( obj.Raw as TurtlePaintPage );
			var t = p.Turtle;
			var b = p.Board;
			if(!p.alive) {
				return Expr.NoneExpr;
			}
			if ( p.moving ) {
				return new Expr( TP.Bool, false );
			}
			var willDraw = true;
			if ( args.Count > 2 ) {
				willDraw = args[ 2 ].ToBool();
			}
			var distX = args[ 0 ].Int();
			var distY = args[ 1 ].Int();
			var difX = distX - p.currPos.Item1;
			var difY = distY - p.currPos.Item2;
			var distance = Math.Sqrt( Math.Pow( difX, 2 ) + Math.Pow( difY, 2 ) );
			var times = (int)Math.Ceiling( distance / 3.0 );
			// Atan2 gives the bearing in radians in (-π, π]; it is converted to degrees, and the
			// current heading is subtracted to get the turn. Example from (65,315) at heading 0 to
			// (65,215): difX 0 and difY -100 give bearing -90 and difAngle -90. That makes atimes
			// 23 turn frames of about 3.9 degrees each, then distance 100 gives times 34 move
			// frames.
			var difAngle = (float)(Math.Atan2( difY, difX ) / 2 / Math.PI * 360 ) - p.r;//rotate angle
			var atimes = (int)Math.Ceiling(Math.Abs(difAngle) /4);
			p.prePos = p.currPos;
			p.moving = true;
			Task.Run( async () => {
				try{
					if ( p.showAnimate ) {
						var i = 1;
						float rotateAngle = 0;
						float originAngle = p.r;
						while(i<=atimes){
                            if(!p.alive){
								break;
                            }
							p.imgIdx = ++p.imgIdx % 8;
							// Each frame interpolates from originAngle rather than adding to p.r,
							// so the last frame lands on originAngle + difAngle.
							rotateAngle = originAngle + ( ( difAngle ) *i/ atimes );
							MainThread.BeginInvokeOnMainThread( () => {
								t.Source = "gui" + p.imgIdx + ".png";
								p.r = rotateAngle % 360;
								t.Rotation = p.r+90;
							} );
                            await Task.Delay( 120 );
							i++;
						}
						i = 1;
						while(i<=times){
							if ( !p.alive ) {
								break;
							}
							p.imgIdx = ++p.imgIdx % 8;
							// Positions interpolate from prePos, which stays at the start point
							// for the whole loop. Each line drawn therefore spans from the start
							// to the current point, overlapping the earlier lines along the same
							// straight path.
							var nx = p.prePos.Item1 + ( ( difX ) * i / times );
							var ny = p.prePos.Item2 + ( ( difY ) * i / times );
							p.currPos = ( nx, ny );
							MainThread.BeginInvokeOnMainThread( () => {
								t.Source = "gui" + p.imgIdx + ".png";
								t.LayoutBounds( p.currPos.Item1 - 15, p.currPos.Item2 - 15, 30, 30 );
								
								if ( willDraw ) {
									b.Add( new Polyline() {
										Points = new Microsoft.Maui.Controls.PointCollection(){
										new Point(p.prePos.Item1,p.prePos.Item2),
										new Point(p.currPos.Item1,p.currPos.Item2)
									},
										Stroke = p.color,
										StrokeThickness = p.strokeWidth
									} );
								}
								return;
							} );
							i++;
							await Task.Delay( 120 );
						}
					} else {
						// Without animation the heading becomes the target bearing reduced modulo
						// 360, the position becomes the exact integer target, and one line is
						// drawn from the start point.
						var (pre, r) = ( p.prePos, ( p.r + difAngle ) % 360 );
						p.currPos = (distX,distY);
						p.r = r;
						MainThread.BeginInvokeOnMainThread( () => {
                            t.LayoutBounds( distX - 15, distY - 15, 30, 30 );
                            t.Rotation = r + 90;
                            if (willDraw){
								b.Add( new Polyline() {
									Points = new Microsoft.Maui.Controls.PointCollection(){
										new Point(pre.Item1,pre.Item2),
										new Point(distX,distY)
									},
									Stroke = p.color,
									StrokeThickness = p.strokeWidth
								} );
							}
							return;
						} );
					}
				} catch(Exception ex){
					Console.WriteLine( ex.ToString() );
				}finally{
					p.moving = false;
				}
			} );
			while(p.moving){
				System.Threading.Thread.Sleep( 100 );
			}
			return new Expr( TP.Bool, true );
		}
    }
	/// <summary>
	/// Draws a circle of integer or float radius centred on the turtle. The turtle stays in place
	/// and, when animated, spins once.
	/// </summary>
	class TurtleCircle : Qing.Lang.Native {
        public override string Name { get; set; } = "@画圆";
        public override string Desc { get; set; } = "参数1-整数|小数，返回逻辑；小乌龟以当前位置为中心画圆，参数1指定半径";
        public override Expr Run( List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null ) {
			if ( args.Count < 1 ) {
				return Expr.Err( "#小乌龟@画圆 函数的参数不足" );
			}
			if ( args[ 0 ].Tp != TP.Int && args[0].Tp != TP.Float) {
				return Expr.Err( "#小乌龟@画圆 函数的参数必须为数值类型" );
			}
			var p = ( obj.Raw as TurtlePaintPage );
			var t = p.Turtle;
			var b = p.Board;
			if( !p.alive ) {
				return Expr.NoneExpr;
			}
			if ( p.moving ) {
				return new Expr( TP.Bool, false );
			}
			var r = 0f;
			if(args[0].Tp == TP.Int) {
				r = args[ 0 ].Int();
			} else {
				r = (float)args[ 0 ].Float();
			}
			float originAngle = p.r;
			// The ellipse starts at zero size and is added to the board at the turtle's position
			// before animating, so it visibly grows from the centre.
			var c = new Ellipse() { Stroke =p.color,
									StrokeThickness = p.strokeWidth,WidthRequest=0,HeightRequest=0};
			c.LayoutFlags( AbsoluteLayoutFlags.None );
			c.LayoutBounds( p.currPos.Item1, p.currPos.Item2 );
			MainThread.BeginInvokeOnMainThread( () => {
				b.Add(c);
			} );
			p.moving = true;
			Task.Run( async () => {
				try{
					if ( p.showAnimate ) {
						var i = 1;
						// Runs 36 frames. Each frame grows the radius by r/36 and sets the heading
						// to originAngle plus 10 degrees per frame, which makes one full turn.
						// Example: r 60 at frame 18 gives cr 30 and bounds (x-30, y-30, 60, 60).
						while ( i <= 36 ) {
							if ( !p.alive ) {
								break;
							}
							p.imgIdx = ++p.imgIdx % 8;
							var cr = r*(i/36f);
							p.r = originAngle+(i*10);
							MainThread.BeginInvokeOnMainThread( () => {
								t.Source = "gui" + p.imgIdx + ".png";
								t.Rotation = p.r+90;

								c.WidthRequest=cr*2;
								c.HeightRequest=cr*2;
								c.LayoutBounds( p.currPos.Item1 - cr, p.currPos.Item2 - cr,cr*2,cr*2 );
								// The modulo is applied on the main thread after the rotation is
								// set. After frame 36 the heading is originAngle + 360 reduced
								// modulo 360.
								p.r = p.r % 360;
								return;
							} );
							i++;
							await Task.Delay( 120 );
						}
					} else {
						// Without animation the ellipse is sized to the full radius in one update,
						// and the heading is left unchanged.
						MainThread.BeginInvokeOnMainThread( () => {
							c.WidthRequest=r*2;
							c.HeightRequest=r*2;
							c.LayoutBounds( p.currPos.Item1 - r, p.currPos.Item2 - r,r*2,r*2 );
							return;
						} );
					}
				} catch(Exception ex){
					Console.WriteLine( ex.ToString() );
				}finally{
					p.moving = false;
				}
			} );
			while(p.moving){
				System.Threading.Thread.Sleep( 100 );
			}
			return new Expr( TP.Bool, true );
		}
	}
	/// <summary>
	/// A left turn negates the given angle so the heading decreases, which is anticlockwise on
	/// screen.
	/// </summary>
	class TurtleTurnLeft : Qing.Lang.Native {
        public override string Name { get; set; } = "@左转";
        public override string Desc { get; set; } = "参数1-整数|小数，返回逻辑；小乌龟向左旋转参数1指定的角度。";
        public override Expr Run( List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null ) {
			if ( args.Count < 1 ) {
				return Expr.Err( "#小乌龟@左转需要传入一个角度" );
			}
			if ( args[ 0 ].Tp != TP.Int && args[0].Tp != TP.Float ) {
				return Expr.Err( "#小乌龟@左转角度的类型错误" );
			}
			var p = ( obj.Raw as TurtlePaintPage );
			var t = p.Turtle;
			var b = p.Board;
			if ( !p.alive ) {
				return Expr.NoneExpr;
			}
			if ( p.moving ) {
				return new Expr( TP.Bool, false );
			}
			float rotateAngle = 0;
			float endAngle = 0;
			if(args[0].Tp==TP.Int) {
				endAngle = args[ 0 ].Int();
				endAngle *= -1;
			}
			if(args[0].Tp == TP.Float){
				endAngle=(float)args[ 0 ].Float();
				endAngle *=-1;
			}
			p.moving = true;
			Task.Run( async () => {
				try{
					if ( p.showAnimate ) {
					
						float originAngle = p.r;
						// Steps 4 degrees toward endAngle and clamps the last step. Example: left
						// 10 gives endAngle -10, and rotateAngle goes -4, -8, then -12 clamped to
						// -10, so three frames run. An angle of 0 runs no frame.
						while(Math.Abs(rotateAngle) < Math.Abs(endAngle)){
							if(!p.alive) {
								break;
							}
							rotateAngle += 4 * Math.Sign(endAngle);
							if( Math.Abs(rotateAngle) > Math.Abs(endAngle)) {
								rotateAngle = endAngle;
                            }
							p.r = originAngle + rotateAngle;
							p.imgIdx = ++p.imgIdx % 8;
							MainThread.BeginInvokeOnMainThread( () => {
								t.Source = "gui" + p.imgIdx + ".png";
								t.Rotation = p.r+90;
								p.r = p.r%360;
								return;
							} );
							await Task.Delay( 120 );
						}
					} else {
						// Without animation there is one rotation. The heading is stored modulo
						// 360, while the sprite gets the unreduced value plus 90.
						var r = p.r +endAngle;
						p.r = r%360;
						MainThread.BeginInvokeOnMainThread( () => {
							t.Rotation = r+90;
							return;
						} );
					}
				} catch(Exception ex){
					Console.WriteLine( ex.ToString() );
				}finally{
					p.moving = false;
				}
			} );
			while(p.moving){
				System.Threading.Thread.Sleep( 100 );
			}
			return new Expr( TP.Bool, true );
		}
    }
	/// <summary>
	/// Works the same way as TurtleTurnLeft except that the angle keeps its sign, so positive
	/// values increase the heading and turn clockwise on screen.
	/// </summary>
	class TurtleTurnRight : Qing.Lang.Native {
        public override string Name { get; set; } = "@右转";
        public override string Desc { get; set; } = "参数1-整数|小数，返回逻辑；小乌龟向右旋转参数1指定的角度。";
        public override Expr Run( List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null ) {
			if ( args.Count < 1 ) {
				return Expr.Err( "#小乌龟@右转需要传入一个角度" );
			}
			if ( args[ 0 ].Tp != TP.Int && args[0].Tp != TP.Float ) {
				return Expr.Err( "#小乌龟@右转角度的类型错误" );
			}
			var p = ( obj.Raw as TurtlePaintPage );
			var t = p.Turtle;
			var b = p.Board;
			if ( !p.alive ) {
				return Expr.NoneExpr;
			}
			if ( p.moving ) {
				return new Expr( TP.Bool, false );
			}
			float rotateAngle = 0;
			float endAngle = 0;
			if(args[0].Tp==TP.Int) {
				endAngle = args[ 0 ].Int();
			}
			if(args[0].Tp == TP.Float){
				endAngle=(float)args[ 0 ].Float();
			}
			p.moving = true;
			Task.Run( async () => {
				try{
					if ( p.showAnimate ) {
					
						float originAngle = p.r;
						while(Math.Abs(rotateAngle) < Math.Abs(endAngle)){
							if(!p.alive) {
								break;
							}
							rotateAngle += 4 * Math.Sign(endAngle);
							if( Math.Abs(rotateAngle) > Math.Abs(endAngle)) {
								rotateAngle = endAngle;
                            }
							p.r = originAngle + rotateAngle;
							p.imgIdx = ++p.imgIdx % 8;
							MainThread.BeginInvokeOnMainThread( () => {
								t.Source = "gui" + p.imgIdx + ".png";
								t.Rotation = p.r+90;
								p.r = p.r%360;
								return;
							} );
							await Task.Delay( 120 );
						}
					} else {
						var r = p.r +endAngle;
						p.r = r%360;
						MainThread.BeginInvokeOnMainThread( () => {
							t.Rotation = r+90;
							return;
						} );
					}
				} catch(Exception ex){
					Console.WriteLine( ex.ToString() );
				}finally{
					p.moving = false;
				}
			} );
			while(p.moving){
				System.Threading.Thread.Sleep( 100 );
			}
			return new Expr( TP.Bool, true );
		}
    }
	/// <summary>
	/// Hides by scaling to 0 rather than removing the sprite, so position, heading and board
	/// children stay as they are. TurtleShow restores scale 1. Neither checks moving.
	/// </summary>
	class TurtleHide : Qing.Lang.Native {
        public override string Name { get; set; } = "@隐藏";
        public override string Desc { get; set; } = "无参，返回逻辑；隐藏小乌龟。";
        public override Expr Run( List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null ) {
			var t = ( obj.Raw as TurtlePaintPage ).Turtle;
			MainThread.BeginInvokeOnMainThread( () => {
				t.Scale = 0;
			} );
			return new Expr( TP.Bool, true );
		}
    }
    class TurtleShow : Qing.Lang.Native {
        public override string Name { get; set; } = "@显示";
        public override string Desc { get; set; } = "无参，返回逻辑；显示小乌龟。";
        public override Expr Run( List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null ) {
			var t = ( obj.Raw as TurtlePaintPage ).Turtle;
			MainThread.BeginInvokeOnMainThread( () => {
				t.Scale = 1;
			} );
			return new Expr( TP.Bool, true );
		}
    }
	/// <summary>
	/// Clearing the board children removes the sprite along with every line and circle, so the
	/// sprite is added back. Position, heading and pen settings are kept.
	/// </summary>
	class TurtleClear : Qing.Lang.Native {
        public override string Name { get; set; } = "@清空";
        public override string Desc { get; set; } = "无参，返回逻辑；情况清空现有线条。";
        public override Expr Run( List<Expr> args, Ctx ctx, Obj obj = null, List<Expr> namedArgs = null ) {
			var b = ( obj.Raw as TurtlePaintPage ).Board;
			var t = ( obj.Raw as TurtlePaintPage ).Turtle;
			MainThread.BeginInvokeOnMainThread( () => {
				b.Children.Clear();
				b.Children.Add( t );
			} );
			return new Expr( TP.Bool, true );
		}
    }
    /// <summary>
    /// Reads the colour as its ToString text. Writes accept only strings, which pass through
    /// QingExt.ExtUtil.ConvColor and then Color.Parse; any other type throws rather than returning
    /// an error Expr. The new colour applies to lines and circles created afterwards.
    /// </summary>
    class BindColor : SolriVex.GUI.GUIProp {
		public BindColor( Obj obj ) : base( obj ) {

		}
		public override Expr Qget(Qing.Lang.Ctx ctx=null) {
			return new Expr(TP.Str, (obj.Raw as TurtlePaintPage).color.ToString());
		}

        public  override Expr Gset( Expr val, Ctx ctx = null ) {
			if(val.Tp==TP.Str){
				var color = QingExt.ExtUtil.ConvColor(val.Str());
				lock(( obj.Raw as TurtlePaintPage).color){
					(obj.Raw as TurtlePaintPage ).color = Color.Parse( color );
                }
            } else {
				throw new Exception( "小乌龟绘图的颜色值必须为字符串" );
            }
			return val;
        }
    }
    /// <summary>
    /// Reads the heading as TP.Float. Writes accept ints or floats, store the heading without a
    /// modulo, and rotate the sprite on the main thread; other types throw.
    /// </summary>
    class BindAngle : SolriVex.GUI.GUIProp {
		public BindAngle( Obj obj ) : base( obj ) {

		}
		public override Expr Qget(Qing.Lang.Ctx ctx=null) {
			return new Expr(TP.Float,  (decimal)(obj.Raw as TurtlePaintPage).r );
		}

        public override Expr Gset( Expr val, Ctx ctx = null ) {
			if(val.Tp == TP.Int || val.Tp == TP.Float ) {
				var angle = 0f;
				if(val.Tp==TP.Int){
					angle = val.Int();
                } else {
					angle = (float)val.Float();
				}
				( obj.Raw as TurtlePaintPage ).r = angle;
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread( () => {
					((obj.Raw as TurtlePaintPage).Turtle ).Rotation = angle+90;
                } );
            } else {
				throw new Exception( "小乌龟的角度值必须为数值" );
            }
			return val;
        }
    }
    class BindXY : SolriVex.GUI.GUIProp {
		public BindXY( Obj obj ) : base( obj ) {
		}
		/// <summary>
		/// Returns the position as a two-element array, truncating the float coordinates to
		/// integers.
		/// </summary>
		public override Expr Qget(Qing.Lang.Ctx ctx=null) {
			return new Expr(TP.Arr, 0 ,
				new List<Expr>(){
					new Expr(TP.Int, (int)(obj.Raw as TurtlePaintPage).currPos.Item1),
					new Expr(TP.Int, (int)(obj.Raw as TurtlePaintPage).currPos.Item2)
				}
			);
		}

		/// <summary>
		/// A write needs an array whose first two elements are ints, and any extra elements are
		/// ignored. It moves currPos and the sprite but leaves prePos alone and draws nothing.
		/// </summary>
		public override Expr Gset( Expr val, Ctx ctx = null ) {
			if ( val.Tp == TP.Arr && val.List.Count>=2 && val.List[0].Tp == TP.Int&&val.List[1].Tp==TP.Int) {
				( obj.Raw as TurtlePaintPage ).currPos = (val.List[0].Int(),val.List[1].Int())!;
				Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread( () => {
					var x = val.List[0].Int()-15;
					var y = val.List[ 1 ].Int()-15;
					(obj.Raw as TurtlePaintPage).Turtle.LayoutBounds( x,y,30,30 );
				} );
			} else {
				throw new Exception( "小乌龟的坐标数值有误" );
			}
			return val;
		}
    }
    /// <summary>
    /// Line width for segments and circles created after the change; ints and floats are accepted
    /// and stored as float.
    /// </summary>
    class BindStrokeWidth : SolriVex.GUI.GUIProp {
        public BindStrokeWidth( Obj obj ) : base( obj ) {

		}
		public override Expr Qget(Qing.Lang.Ctx ctx=null) {
			return new Expr(Qing.Lang.TP.Float, (decimal)(obj.Raw as TurtlePaintPage).strokeWidth);
		}

        public override Expr Gset( Expr val, Ctx ctx = null ) {
			if(val.Tp == TP.Int || val.Tp == TP.Float ) {
				lock(obj.Raw as TurtlePaintPage) {
					if(val.Tp==TP.Int) {
						(obj.Raw as TurtlePaintPage).strokeWidth = val.Int();
                    } else {
						(obj.Raw as TurtlePaintPage).strokeWidth = (float)val.Float();
					}
				}
			} else {
				throw new Exception( "小乌龟绘图的线宽值必须为数值类型" );
			}
			return val;
        }
    }
    /// <summary>
    /// Any value is accepted through ToBool. Commands check showAnimate when their worker starts,
    /// so a change takes effect from the next command.
    /// </summary>
    class BindShowAnimate : SolriVex.GUI.GUIProp {
        public BindShowAnimate( Obj obj ) : base( obj ) {

		}
		public override Expr Qget(Qing.Lang.Ctx ctx=null) {
			return new Expr(TP.Bool, (obj.Raw as TurtlePaintPage).showAnimate);
		}

        public override Expr Gset( Expr val, Ctx ctx = null ) {
			lock(obj.Raw) {
				(obj.Raw as TurtlePaintPage).showAnimate = val.ToBool();
            }
			return val;
        }
    }
}
