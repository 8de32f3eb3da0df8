/*
 * Gives scripts three kinds of native-backed objects: an IPv4 socket, a string buffer and a timer
 * factory. PortObj wraps a Socket, and init fills its Map with two replaceable handler functions,
 * a receive buffer length, three state flags and the native methods. Host flow is bind, listen,
 * then start, which loops accepting and hands each new PortObj to @处理连接. Client flow is connect,
 * then start, which loops receiving and hands each byte chunk to @处理消息. Stop, close and failed I/O
 * clear #运行中 or set #已关闭, and the loops and send read these flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using Qing.Lang;
using Qing.Std;

namespace Qing.Proto
{
    /// <summary>
    /// A script-visible socket; every native below casts its obj argument to PortObj, so they only
    /// work when called as methods of one.
    /// </summary>
    public class PortObj : Obj
    {
        /// <summary>
        /// The default constructor always makes an IPv4 TCP stream socket, whatever the caller
        /// needs.
        /// </summary>
        public PortObj(Ctx ctx) : base(ctx)
        {
            Raw = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            init(ctx);
        }

        /// <summary>
        /// Wraps an already open socket, as accept does; init still runs, so the wrapper starts
        /// with fresh flags (not host, not running, not closed) and default handlers.
        /// </summary>
        public PortObj(Socket socket, Ctx ctx) : base(ctx)
        {
            this.Raw = socket;
            init(ctx);
        }

        /// <summary>
        /// The protocol string picks TCP or UDP through NewSocket; the address family is always
        /// IPv4.
        /// </summary>
        public PortObj(string protocol, Ctx ctx) : base(ctx)
        {
            this.Raw = NewSocket(protocol);
            init(ctx);
        }

        /// <summary>
        /// Shadows the base Raw with a typed view; the setter stores into base.Raw, so both names
        /// refer to one object and the getter's cast fails if base.Raw holds something else.
        /// </summary>
        public new Socket Raw
        {
            get { return (Socket)base.Raw; }
            set { base.Raw = value; }
        }

        /// <summary>
        /// The tp argument is ignored; the label passed to the base is always the socket label.
        /// </summary>
        public override string toStr(string tp = "")
        {
            return base.toStr("#套接字");
        }

        /// <summary>
        /// 协议，tcp或udp
        /// </summary>
        /// <param name="protocol"></param>
        /// <returns></returns>
        public static Socket NewSocket(string protocol)
        {
            // Defaults are TCP over a stream; only the exact spellings "udp", "UDP" and "Udp"
            // switch to UDP datagrams, so "uDp" or an empty string yields TCP.
            ProtocolType protocolType = ProtocolType.Tcp;
            SocketType socketType = SocketType.Stream;
            if (protocol == "udp" || protocol == "UDP" || protocol == "Udp")
            {
                protocolType = ProtocolType.Udp;
                socketType = SocketType.Dgram;
            }
            return new Socket(AddressFamily.InterNetwork, socketType, protocolType);
        }

        public void init(Ctx ctx)
        {
            // Each handler starts as a parsed and evaluated empty function literal, so start can
            // call it before the script replaces it; scripts override these keys to react to
            // connections or messages.
            Map["@处理连接"] = new Parser().Parse("@【】｛｝", Env.LibCtx, "标准输入")[0].Eval(ctx);
            Map["@处理消息"] = new Parser().Parse("@【】｛｝", Env.LibCtx, "标准输入")[0].Eval(ctx);
            // 2048 bytes is the default buffer for both the start loop and receive.
            Map["#接收缓存长度"] = new Expr(TP.Int, 2048, path: "标准输入");
            // #是主机 chooses start's branch, #运行中 keeps its loop alive, and #已关闭 makes send return 0
            // without touching the socket.
            Map["#是主机"] = new Expr(TP.Bool, false, path: "标准输入");
            Map["#运行中"] = new Expr(TP.Bool, false, path: "标准输入");
            Map["#已关闭"] = new Expr(TP.Bool, false, path: "标准输入");
            Map["@绑定"] = new Expr(new PortBind(), path: "标准输入");
            Map["@连接"] = new Expr(new PortConnect(), path: "标准输入");
            Map["@监听"] = new Expr(new PortListen(), path: "标准输入");
            Map["@等待连接"] = new Expr(new PortAccept(), path: "标准输入");
            Map["@启动"] = new Expr(new PortStart(), path: "标准输入");
            Map["@停止"] = new Expr(new PortStop(), path: "标准输入");
            Map["@发送"] = new Expr(new PortSend(), path: "标准输入");
            Map["@接收"] = new Expr(new PortReceive(), path: "标准输入");
            Map["@关闭"] = new Expr(new PortClose(), path: "标准输入");
            Map["@远端地址"] = new Expr(new PortRemote(), path: "标准输入");
        }

        class PortBind : Native
        {
            public override string Name { get; set; } = "绑定";
            public override string Desc { get; set; } = "参数1-字符串，返回逻辑；根据传入的套接字路径，绑定端口";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                if (args.Count > 0 && args[0].Tp == TP.Str)
                {
                    try
                    {
                        var ep = IPEndPoint.Parse(args[0].Str());
                        ((PortObj)obj).Raw.Bind(ep);
                        // Marking the object as host makes a later start run the accept loop
                        // instead of the receive loop.
                        obj.PutNow("#是主机", new Expr(TP.Bool, true, path: "标准输入"));
                        return new Expr(TP.Bool, true, path: "标准输入");
                    }
                    catch (Exception ex)
                    {
                        return Expr.Err("套接字绑定端口失败=>" + ex.Message, path: "标准输入");
                    }
                }
                return Expr.Err("套接字类型·绑定方法参数错误", path: "标准输入");
            }
        }

        class PortConnect : Native
        {
            public override string Name { get; set; } = "连接";
            public override string Desc { get; set; } = "参数1-字符串，返回逻辑；根据传入的套接字路径，进行连接";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                if (args.Count > 0 && args[0].Tp == TP.Str)
                {
                    try
                    {
                        // Parsing follows the same format as bind, and on success the host flag is
                        // cleared so start runs the receive loop.
                        var ep = IPEndPoint.Parse(args[0].Str());
                        ((PortObj)obj).Raw.Connect(ep);
                        obj.PutNow("#是主机", new Expr(TP.Bool, false, path: "标准输入"));
                        return new Expr(TP.Bool, true, path: "标准输入");
                    }
                    catch (Exception ex)
                    {
                        return Expr.Err("套接字连接失败=>" + ex.Message, path: "标准输入");
                    }
                }
                return Expr.Err("套接字类型·连接方法参数错误", path: "标准输入");
            }
        }

        class PortListen : Native
        {
            public override string Name { get; set; } = "监听";
            public override string Desc { get; set; } = "可选参数1-整数，返回逻辑；根据传入的端口号，开始监听端口";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                // The integer is handed to Socket.Listen as its backlog argument; without an
                // integer argument 0 is passed, and the listening address comes from an earlier
                // bind.
                int port = 0;
                if (args.Count > 0 && args[0].Tp == TP.Int)
                {
                    port = args[0].Int();
                }
                ((PortObj)obj).Raw.Listen(port);
                return new Expr(TP.Bool, true, path: "标准输入");
            }
        }

        class PortAccept : Native
        {
            public override string Name { get; set; } = "等待连接";
            public override string Desc { get; set; } = "无参，返回对象；监听中的端口，等待新的连接，返回套接字对象";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                // Accept blocks until a client arrives; the accepted socket gets its own PortObj
                // with independent flags and handlers.
                Socket socket = ((PortObj)obj).Raw.Accept();
                return new Expr(TP.Obj, new PortObj(socket, ctx), path: "标准输入");
            }
        }

        class PortStart : Native
        {
            public override string Name { get; set; } = "启动";
            public override string Desc { get; set; } = "无参数，返回空；设置好套接字的监听响应逻辑后，启动循环监听";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                Socket socket = ((PortObj)obj).Raw;

                // The running flag is set before the loop, and isrun keeps a reference to that
                // same Expr, so stop or close changing its Val is seen on the next pass.
                obj.PutNow("#运行中", new Expr(TP.Bool, true, path: "标准输入"));
                // The host flag is read once, so rebinding or connecting during the loop does not
                // switch branches.
                bool isHost = obj.GetNow("#是主机").ToBool();
                Expr isrun = obj.GetNow("#运行中");

                if (isHost)
                {
                    // The flag is only checked after Accept returns, so a stop request ends the
                    // loop once the next connection has been handled.
                    while (isrun.ToBool())
                    {
                        var newSocket = socket.Accept();
                        var proObj = new Expr(TP.Obj, new PortObj(newSocket, ctx), path: "标准输入");
                        // The handler is looked up on every pass, so a script can replace it while
                        // the loop runs; an error result is echoed and the loop continues.
                        Expr res = obj.GetNow("@处理连接").Func().Run(new List<Expr> { proObj }, ctx);
                        if (res.Tp == TP.Err)
                        {
                            res.Echo();
                        }
                    }
                }
                else
                {
                    // reTimes counts consecutive zero-byte reads; reads of 0 then 0 close the
                    // socket, while 0, 5, 0 resets the count at the 5 and keeps running.
                    int reTimes = 0;
                    // The buffer length is read once before the loop, so changing #接收缓存长度 later
                    // does not resize buffers already being used here.
                    int buffLen = obj.GetNow("#接收缓存长度").Int();
                    while (socket.Connected && isrun.ToBool())
                    {
                        // A new buffer each pass keeps the slice handed to the handler from being
                        // overwritten by the next read.
                        byte[] buffer = new byte[buffLen];
                        int received;
                        try
                        {
                            received = socket.Receive(buffer);
                        }
                        catch (Exception)
                        {
                            // Any receive exception, including one caused by close from another
                            // thread, ends the loop with the flags marked stopped and closed
                            // before the socket is closed.
                            isrun.Val = false;
                            var closeIt = obj.Get("#已关闭");
                            // Flag writes lock the flag's Expr, the same object stop, send and
                            // close lock.
                            lock (closeIt)
                            {
                                closeIt.Val = true;
                            }
                            socket.Close();
                            break;
                        }
                        if (received == 0)
                        {
                            reTimes++;
                            if (reTimes == 2)
                            {
                                isrun.Val = false;
                                var closeIt = obj.Get("#已关闭");
                                lock (closeIt)
                                {
                                    closeIt.Val = true;
                                }
                                socket.Close();
                                break;
                            }
                            continue;
                        }
                        else
                        {
                            reTimes = 0;
                        }
                        // The range copies only the received prefix, so a 2048-byte buffer holding
                        // 10 bytes gives the handler a 10-byte array.
                        var it = new Expr(TP.Bin, buffer[..(received)], path: "标准输入");
                        Expr res = obj.GetNow("@处理消息").Func().Run(new List<Expr> { it }, ctx);
                        if (res.Tp == TP.Err)
                        {
                            res.Echo();
                        }
                    }
                }
                // The loop's end always yields an empty Expr; errors inside the loop are echoed,
                // not returned.
                return new Expr(path: "标准输入");
            }
        }

        class PortStop : Native
        {
            public override string Name { get; set; } = "停止";
            public override string Desc { get; set; } = "无参数，返回逻辑；停止循环监听";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                // Only the flag changes; the socket stays open, so a blocked Accept or Receive in
                // start keeps waiting until it returns.
                Expr it = obj.GetNow("#运行中");
                lock (it) {
                    it.Val = false;

                }
                return new Expr(TP.Bool, true, path: "标准输入");
            }
        }

        class PortSend : Native
        {
            public override string Name { get; set; } = "发送";
            public override string Desc { get; set; } = "参数1-字符串|二进制，返回整数；通过打开的套接字传送数据，返回传送的字节数";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                if (args.Count == 0)
                {
                    return Expr.Err("套接字类型·发送方法参数不足", path: "标准输入");
                }
                Socket socket = ((PortObj)obj).Raw;

                // Once a send failure, the receive loop or close has set the closed flag, every
                // send prints a notice and returns 0 without using the socket.
                if (obj.GetNow("#已关闭").ToBool())
                {
                    System.Console.WriteLine("Socket连接已关闭，无法发送数据");
                    return new Expr(TP.Int, 0, path: "标准输入");
                }
                if (args[0].Tp == TP.Bin)
                {
                    int n;
                    try
                    {
                        // A send exception is printed, marks the socket closed so later sends
                        // short-circuit, and reports 0 bytes instead of an error.
                        n = socket.Send(args[0].Bin());

                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                        var closeIt = obj.Get("#已关闭");
                        lock (closeIt)
                        {
                            closeIt.Val = true;
                        }
                        n = 0;
                    }
                    return new Expr(TP.Int, n, path: "标准输入");
                }
                else if (args[0].Tp == TP.Str)
                {
                    // Strings are encoded as UTF-8 unless a second string argument names another
                    // encoding for EncodeUtil.parseEncode; the result counts bytes, not
                    // characters.
                    Encoding encoding = Encoding.UTF8;
                    if (args.Count > 1 && args[1].Tp == TP.Str)
                    {
                        encoding = EncodeUtil.parseEncode(args[1].Str());
                    }
                    int n;
                    try
                    {
                        n = socket.Send(encoding.GetBytes(args[0].Str()));
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                        var closeIt = obj.Get("#已关闭");
                        lock (closeIt)
                    {
                        closeIt.Val = true;
                        }
                        n = 0;
                    }

                    return new Expr(TP.Int, n, path: "标准输入");
                }
                // Any first argument other than binary or string is an error.
                return Expr.Err("套接字类型·发送方法参数错误", path: "标准输入");
            }
        }

        class PortReceive : Native
        {
            public override string Name { get; set; } = "接收";
            public override string Desc { get; set; } = "可选参数1-整数，返回二进制；从打开的套接字接收数据，传入的整数作为缓存长度";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                // The buffer length from the map is the default; an integer argument overrides it
                // for this call only and does not change the stored value.
                int buffLen = obj.GetNow("#接收缓存长度").Int();
                if (args.Count > 0 && args[0].Tp == TP.Int)
                {
                    buffLen = args[0].Int();
                }
                byte[] buffer = new byte[buffLen];
                // Receive blocks until data arrives, and unlike start it leaves the flags alone,
                // so a zero-byte result just returns an empty binary.
                int received = ((PortObj)obj).Raw.Receive(buffer);
                return new Expr(TP.Bin, buffer[..(received)], path: "标准输入");
            }
        }

        class PortClose : Native
        {
            public override string Name { get; set; } = "关闭";
            public override string Desc { get; set; } = "无参，返回逻辑；关闭套接字";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                // 因为直接关闭套接字，会导致运行中的接收数据方法出现问题，所以先设置运行中为false，再关闭套接字
                //但是如果在接收数据方法的处理中调用关闭方法，会导致接收数据方法无法继续接收数据
                //所以不能在接收处理方法中调用关闭方法
                Expr isRunning = obj.GetNow("#运行中");
                // The flag is cleared only when it is set; close, and the closed flag after it,
                // run either way.
                if (isRunning.ToBool()) {
                    lock (isRunning) {
                        isRunning.Val = false;
                    }
                }
                ((PortObj)obj).Raw.Close();
                Expr closeIt = obj.Get("#已关闭");
                lock (closeIt)
                {
                    closeIt.Val = true;
                }
                return new Expr(TP.Bool, true, path: "标准输入");
            }
        }

        class PortRemote : Native
        {
            public override string Name { get; set; } = "远端地址";
            public override string Desc { get; set; } = "无参，返回字符串；获取套接字远端的地址";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                // RemoteEndPoint is null on a socket that is not connected, such as a listener,
                // and that case becomes an empty string.
                return new Expr(TP.Str, ((PortObj)obj).Raw.RemoteEndPoint?.ToString() ?? "", path: "标准输入");
            }
        }
    }

    /// <summary>
    /// Each call returns a new, independent buffer object.
    /// </summary>
    class StrBuilder : Native
    {
        public override string Name { get; set; } = "创建缓冲字符串";
        public override string Desc { get; set; } = "无参，返回缓冲字符串对象；创建缓冲字符串，用于文本频繁修改";

        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            return new Expr(TP.Obj, new StringBuilderObj(), path: "标准输入");
        }
    }

    public class StringBuilderObj : Obj
    {
        /// <summary>
        /// Every method below casts obj.Raw to StringBuilder, so they share the one builder created
        /// here.
        /// </summary>
        public StringBuilderObj()
        {
            Raw = new StringBuilder();
            Map["@清空"] = new Expr(TP.Native, new Clear(), path: "标准输入");
            Map["@转字符串"] = new Expr(TP.Native, new ToStr(), path: "标准输入");
            Map["@追加"] = new Expr(TP.Native, new Append(), path: "标准输入");
            Map["@插入"] = new Expr(TP.Native, new Insert(), path: "标准输入");
            Map["@移除"] = new Expr(TP.Native, new Remove(), path: "标准输入");
        }

        class Clear : Native
        {
            public override string Name { get; set; } = "清空";
            public override string Desc { get; set; } = "无参，返回逻辑；清空缓存";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                var it = (StringBuilder)obj.Raw;
                // Returns false when there was nothing to clear and true after clearing, so the
                // result tells whether the buffer changed.
                if (it.Length == 0)
                {
                    return new Expr(TP.Bool, false, path: "标准输入");
                }
                it.Clear();
                return new Expr(TP.Bool, true, path: "标准输入");
            }
        }

        class ToStr : Native
        {
            public override string Name { get; set; } = "转字符串";
            public override string Desc { get; set; } = "无参，返回字符串；缓存转为字符串";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                var it = (StringBuilder)obj.Raw;
                return new Expr(TP.Str, it.ToString(), path: "标准输入");
            }
        }

        class Append : Native
        {
            public override string Name { get; set; } = "追加";
            public override string Desc { get; set; } = "参数1-字符串，可选参数2-逻辑，返回逻辑；追加字符串，若参数2为真，追加换行";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                if (args.Count == 0 || args[0].Tp != TP.Str)
                {
                    return Expr.Err("缓冲字符串@追加 方法参数错误", path: "标准输入");
                }
                var str = (StringBuilder)obj.Raw;
                str.Append(args[0].Str());
                // Any truthy second argument appends a single "\n", not the platform line ending.
                if (args.Count > 1 && args[1].ToBool())
                {
                    str.Append("\n");
                }
                return new Expr(TP.Bool, true, path: "标准输入");
            }
        }

        class Insert : Native
        {
            public override string Name { get; set; } = "插入";
            public override string Desc { get; set; } = "参数1-整数，参数2-字符串，返回逻辑；在参数1指定的位置插入参数2对应的字符串";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                if (args.Count < 2 || args[0].Tp != TP.Int || args[1].Tp != TP.Str)
                {

                    return Expr.Err("缓冲字符串@插入 方法参数错误", path: "标准输入");
                }
                var str = (StringBuilder)obj.Raw;
                // Only the upper bound is checked here; a position equal to Length appends, so
                // "abc" with position 3 and "d" gives "abcd".
                if (args[0].Int() > str.Length)
                {
                    return Expr.Err("缓冲字符串@插入 方法的位置参数越界", path: "标准输入");
                }
                str.Insert(args[0].Int(), args[1].Str());
                return new Expr(TP.Bool, true, path: "标准输入");
            }
        }

        class Remove : Native
        {
            public override string Name { get; set; } = "移除";
            public override string Desc { get; set; } = "参数1-整数，参数2-整数，返回逻辑；在参数1指定的位置移除参数2指定长度的字符串";

            public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
            {
                if (args.Count == 0 || args[0].Tp != TP.Int)
                {
                    return Expr.Err("缓冲字符串@移除 方法参数错误", path: "标准输入");
                }
                // A length, when given, must be a positive integer; zero or a non-integer is
                // rejected rather than treated as "to the end".
                if (args.Count > 1)
                {
                    if (args[1].Tp != TP.Int || args[1].Int() <= 0)
                    {
                        return Expr.Err("缓冲字符串@移除 方法参数错误", path: "标准输入");
                    }
                }
                // -1 marks "no length given"; because positive lengths are enforced above, only
                // that case reaches the remove-to-end branch.
                int length = -1;
                if (args.Count > 1)
                {
                    length = args[1].Int();
                }
                var str = (StringBuilder)obj.Raw;
                // The position must fall inside the text, so an empty buffer always returns this
                // error.
                if (args[0].Int() >= str.Length)
                {
                    return Expr.Err("缓冲字符串@移除 方法的位置参数越界", path: "标准输入");
                }
                if (length <= 0)
                {
                    // Without a length everything from the position onward goes: "hello" at
                    // position 1 becomes "h".
                    str.Remove(args[0].Int(), str.Length - args[0].Int());
                }
                else if (args[0].Int() + length > str.Length)
                {
                    return Expr.Err("缓冲字符串@移除 方法的长度参数越界", path: "标准输入");
                }
                else
                {
                    str.Remove(args[0].Int(), args[1].Int());
                }
                return new Expr(TP.Bool, true, path: "标准输入");
            }
        }
    }

    /// <summary>
    /// Validates the interval and callback types before building a TimerObj; the timer's behaviour
    /// lives in TimerObj.
    /// </summary>
    public class CreateTimer : Native
    {
        public override string Name { get; set; } = "创建定时器";
        public override string Desc { get; set; } = "参数1-整数1，参数2-代码块|函数，可选参数3-逻辑；创建定时器，参数1为间隔毫秒数，参数2为定时执行的代码块或函数，可选参数3设置定时器是否忽略异常，默认为真";

        public override Expr Run(List<Expr> args, Ctx ctx, Obj? obj = null, List<Expr>? namedArgs = null)
        {
            if (args.Count < 2)
            {
                return Expr.Err("创建定时器的参数不足", path: "标准输入");
            }
            if (args[0].Tp != TP.Int || (args[1].Tp != TP.Brace && args[1].Tp != TP.Func))
            {
                return Expr.Err("创建定时器的参数类型错误", path: "标准输入");
            }
            // Errors are ignored by default; only an explicit third argument that is false changes
            // it.
            bool ignore = true;
            if (args.Count > 2)
            {
                ignore = args[2].ToBool();
            }
            return new Expr(TP.Obj, new TimerObj(args[0].Int(), args[1], ignore), path: "标准输入");
        }
    }
}
