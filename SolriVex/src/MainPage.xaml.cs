using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using CommunityToolkit.Maui.Alerts;
using Qing.Lang;
using Qing.Std;
using Qing.Ext;
using SolriVex.QingExt;
using SolriVex.GUI;
using SolriVex.Views;
using Qing.Script;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;
namespace SolriVex;

public partial class MainPage : ContentPage
{
    public static MainPage Instance{get;set;}
    public Ctx LibCtx;
    public Ctx UsrCtx;
    public bool running=false;
    public object consoleLock=new object();
    public bool isPromptInput=false;
    public EditorBoxView EditorBox=new EditorBoxView();
    public bool waitScroll=false;
    public static List<string> libKeys=new List<string>();
    private  DateTime lastBack=DateTime.Now;
    public MainPage()
	{
        Instance=this;
		InitializeComponent();
        BindingContext=this;
        Env.ConsoleGUI=this;
        LineEntry.Focused+=(s,e)=>{SymbolBox.IsVisible=e.IsFocused;};
        LibCtx=new Ctx(CtxTp.Basic);
        StdInit.InitStd(LibCtx);
        ExtInit.InitExt(LibCtx);
        AppExtInit.InitExt(LibCtx);
        GUI.GUI.InitGUILib(LibCtx);
        Expr.EvalExprs(new Parser().Parse(InitScript.Script,LibCtx,"标准输入"),LibCtx);
        Env.LibCtx=LibCtx;
        UsrCtx=new Ctx(LibCtx,CtxTp.Basic);
        Env.UsrCtx=UsrCtx;
        foreach(string k in LibCtx.Map.Keys) 
        libKeys.Add(k);
        LineEntry.TextChanged+=(s,e)=>
        {
            Task.Run(async ()=>{
                await Task.Delay(60);
                MainThread.BeginInvokeOnMainThread(()=>makePrompt());
            });
        };
        G.TabConsoleTapped=(s,e)=>{
                if(MainBox.Children[1]==ConsoleBox)return;
                SymbolBox.IsVisible=false;
                PromptBox.IsVisible=false;
                MainBox.Children[1]=ConsoleBox;
                TabConsole.IsEnabled=false;
                TabConsole.BackgroundColor=Color.Parse("#F0FFF0");
                TabConsoleLabel.TextColor=Color.Parse("#444");
                TabEditor.IsEnabled=true;
                TabEditor.BackgroundColor=Color.Parse("#ff9933");
                TabEditorLabel.TextColor=Color.Parse("White");
        };
        G.TabEditorTapped=(s,e)=>{
                if(MainBox.Children[1]==EditorBox)return;
                MainBox.Children[1]=EditorBox;
                TabEditor.IsEnabled=false;
                TabEditor.BackgroundColor=Color.Parse("White");
                TabEditorLabel.TextColor=Color.Parse("#444");
                TabConsole.IsEnabled=true;
                TabConsole.BackgroundColor=Color.Parse("#ff9933");
                TabConsoleLabel.TextColor=Color.Parse("White");
        };
    }
    protected override bool OnBackButtonPressed()
    {
        DateTime curtime=DateTime.Now;
        if(curtime-lastBack<TimeSpan.FromMilliseconds(1500)){
             base.OnBackButtonPressed();
             return false;
        }
        Toast.Make("再按一次退出").Show();
        lastBack=curtime;
        return true;
    }
    public Entry GetLineEntry()=>LineEntry;
    public Button GetRunBtn()=>RunBtn;
    void InputSymbol(object sender,EventArgs args)
    {   
        Button btn=(Button)sender;
        int idx=LineEntry.CursorPosition;
        string prefix="";
        string suffix="";
        if(idx>0){
            prefix=LineEntry.Text[0..idx];
        }
        if(idx<LineEntry.Text.Length){
            suffix=LineEntry.Text[idx..];
        }
        if(btn.Text.Length==1)LineEntry.Text=prefix+btn.Text+suffix;
        else if(btn.Text.Length==3)LineEntry.Text=prefix+btn.Text[0]+btn.Text[2]+suffix;
        MainThread.BeginInvokeOnMainThread(()=>LineEntry.CursorPosition=idx+1);
    }
    void RunButtonTapped(object sender,EventArgs args)
    {
#if ANDROID
        if(Platform.CurrentActivity.CurrentFocus!=null){
            Platform.CurrentActivity.HideKeyboard(Platform.CurrentActivity.CurrentFocus);
        }
#endif
        RunBtn.Focus();
        string code=LineEntry.Text.Trim();
        if(code==""){
            Toast.Make("请输入代码").Show();
            return;
        }
        RunCode(code);
    }
    public void RunCode(string code)
    {
        if(G.ReadingInput){
            G.CommandLineInput=code;
            G.ReadingInput=false;
            RunBtn.IsEnabled=false;
            LineEntry.Text="";
            LineEntry.CursorPosition=0;
            SymbolBox.IsVisible=false;
            return;
        }
        ConsoleShow(code,1);
        LineEntry.Text="";
        LineEntry.CursorPosition=0;
        SymbolBox.IsVisible=false;
        RunBtn.IsEnabled=false;
        Task.Run(()=>{
            try{
                Expr res=Expr.EvalExprs(new Parser().Parse(code,UsrCtx,"标准输入"),UsrCtx);
                ConsoleShow(res.ToStr(),0);
            }catch(Exception ex){
                ConsoleShow(ex.Message,0);
            }
            MainThread.BeginInvokeOnMainThread(()=>RunBtn.IsEnabled=true);
        });
    }
    public void ConsoleShow(string msg,int tp=0)
    {
        MainThread.BeginInvokeOnMainThread(()=>{
            lock(consoleLock){
                if(tp==0 && ConsoleView.Children.Count>0){
                    ConsoleItemView ice=(ConsoleItemView)ConsoleView.Children[ConsoleView.Children.Count-1];
                    if(ice.TP==0)ice.AppendText(msg);
                    else ConsoleView.Add(new ConsoleItemView(msg,tp));
                }else ConsoleView.Add(new ConsoleItemView(msg,tp));
            }
            if(!waitScroll){
                waitScroll=true;
                 Task.Run(async ()=>{
                await Task.Delay(50);
                Action action=async ()=>{
                    await ConsoleScrollView.ScrollToAsync(0, ConsoleScrollView.ContentSize.Height-ConsoleScrollView.Height, false);
                    waitScroll=false;
                };
                MainThread.BeginInvokeOnMainThread(action);
            });
            }
        });
    }
    void LineEntryTapped(object sender,TappedEventArgs e)
    {
        SymbolBox.IsVisible=true;
    }
    void ConsoleViewTapped(object sender,TappedEventArgs e)
    {
        SymbolBox.IsVisible=false;
#if ANDROID
        if(Platform.CurrentActivity.CurrentFocus!=null){
            Platform.CurrentActivity.HideKeyboard(Platform.CurrentActivity.CurrentFocus);
        }
#endif
    }
    public void makePrompt()
    {
        Prompt.Children.Clear();
        int idx=LineEntry.CursorPosition;
        if(idx==0)return;
        string text=LineEntry.Text;
        string prefix="";
        idx--;
        while(idx>=0){
            if(Char.IsWhiteSpace(text[idx]))break;
            prefix=text[idx]+prefix;
            if(text[idx]=='#' || text[idx]=='@')break;
            idx--;
        }
        if(prefix.Trim()==""){
            return;
        }
        List<string> prompts=new List<string>();
        List<Token> tokens=new Parser().SliceText(text);
        for(int i=tokens.Count-1;i>=0;i--){
            if(prompts.Count>=6)break;
            if(tokens[i].Str.StartsWith(prefix) && tokens[i].Str!=prefix && !prompts.Contains(tokens[i].Str))
            prompts.Add(tokens[i].Str);
        }
        foreach(string k in libKeys){
            if(prompts.Count>=6)break;
            if(k.StartsWith(prefix) && k!=prefix && !prompts.Contains(k))
            prompts.Add(k);
        }
        foreach(string p in Parser.Marks){
            if(prompts.Count>=6)break;
            if(p.StartsWith(prefix) && p!=prefix && !prompts.Contains(p))
            prompts.Add(p);
        }
        if(prompts.Count>0){
        PromptBox.IsVisible=true;
        for(int i=prompts.Count-1;i>=0;i--){
            string p=prompts[i];
            Prompt.Add(new PromptItem(p){OnClick=(s,e)=>{
                string curText=LineEntry.Text;
                int pos=LineEntry.CursorPosition;
                string head="";
                string tail="";
                if(pos>0){
                    head=curText[0..pos];
                }
                if(pos<curText.Length){
                    tail=curText[pos..];
                }
                LineEntry.Text=head+p[prefix.Length..]+tail;
                LineEntry.CursorPosition=pos+p.Length-prefix.Length;
                isPromptInput=true;
            }});
        }
        }else PromptBox.IsVisible=false;
    }
    void TabConsoleTapped(object sender,TappedEventArgs e)
    {
        G.TabConsoleTapped.Invoke(sender,e);
    }
    void TabEditorTapped(object sender,TappedEventArgs e)
    {
        G.TabEditorTapped.Invoke(sender,e);
    }
    void ResetClicked(object sender,EventArgs e)
    {
        LibCtx=new Ctx(CtxTp.Basic);
        StdInit.InitStd(LibCtx);
        ExtInit.InitExt(LibCtx);
        AppExtInit.InitExt(LibCtx);
        GUI.GUI.InitGUILib(LibCtx);
        Expr.EvalExprs(new Parser().Parse(InitScript.Script,LibCtx,"标准输入"),LibCtx);
        Env.LibCtx=LibCtx;
        UsrCtx=new Ctx(LibCtx,CtxTp.Basic);
        Env.UsrCtx=UsrCtx;
        foreach(System.Timers.Timer tr in Env.Timers){
            try{
            tr.Stop();
            tr.Dispose();
            }catch(Exception ex){
                Console.WriteLine(ex.Message);
            }
        }
        Env.Timers.Clear();
        MainThread.BeginInvokeOnMainThread(()=>ConsoleView.Children.Clear());
    }
}
