/*
 * Provides a code editor panel with on-screen symbol keys, undo, word completion, run, clear, open
 * and save. Every text change is caught in the TextChanged handler set up in the constructor,
 * which pushes the previous text and cursor onto two parallel history lists and, 60 ms later on
 * the main thread, rebuilds the completion list with makePrompt. The undo key pops those lists and
 * raises IsSetBack so that its own text change is not recorded again. Open and confirm-save ask
 * for storage permissions first, then use the platform file or folder pickers.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Storage;

namespace SolriVex.Views;

public partial class EditorBoxView : ContentView
{
    /// <summary>
    /// Undo stack of earlier editor texts, kept index-for-index with cursorHistory; both start with
    /// one entry so their counts always match.
    /// </summary>
    public List<string> codeHistory = new List<string >() { "" };
    public List<int> cursorHistory = new List<int>() { 0 };
    public bool isPromptInput = false;
    public bool IsSetBack = false;

    public EditorBoxView()
    {
        InitializeComponent();
        BindingContext = this;
        CodeEditor.TextChanged += (s, e) =>
        {
            // A change made by undo is skipped once here, so restoring old text does not push
            // itself back onto the history.
            if (IsSetBack)
            {
                IsSetBack = false;
                return;
            }
            // The oldest entry is dropped before adding, so the lists hold at most 11 entries: at
            // 11, one is removed and one added.
            if (codeHistory.Count > 10)
            {
                codeHistory.RemoveAt(0);
                cursorHistory.RemoveAt(0);
            }
            codeHistory.Add(e.OldTextValue);
            // Clamped because the cursor may already point past the end of the old, shorter text.
            cursorHistory.Add(Math.Min(CodeEditor.CursorPosition, e.OldTextValue.Length));
            if (codeHistory.Count > 1 && !SetBackBtn.IsEnabled)
            {
                SetBackBtn.IsEnabled = true;
                SetBackBtn.TextColor = Color.Parse("#339999");
            }
            // The prompt is rebuilt on the main thread 60 ms after the change, not inside the
            // event itself.
            Task.Run(async () =>
            {
                await Task.Delay(60);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    makePrompt();
                });
            });
        };
    }

    private void InputSymbol(object sender, EventArgs args)
    {
        var btn = (Button)sender;
        var idx = CodeEditor.CursorPosition;
        var str = CodeEditor.Text;
        var tmpStrL = "";
        var tmpStrR = "";
        if (idx > 0)
        {
            tmpStrL = CodeEditor.Text.Substring(0, idx);
        }
        if (idx < CodeEditor.Text.Length)
        {
            tmpStrR = CodeEditor.Text[idx..];
        }
        // Pads to the next multiple of four columns, counting only the blanks just left of the
        // cursor on this line, e.g. 6 blanks gives 4 - 2 = 2 spaces; 4 blanks gives a full 4.
        if (btn.Text == "Tab")
        {
            var cnt = 0;
            for (var i = Math.Min(idx - 1, str.Length - 1); i >= 0; i--)
            {
                if (str[i] == '\n' || !char.IsWhiteSpace(str[i]))
                {
                    break;
                }
                cnt++;
            }
            var space = 4 - (cnt % 4);
            var spaceStr = "".PadRight(space, ' ');
            CodeEditor.Text = tmpStrL + spaceStr + tmpStrR;
            CodeEditor.CursorPosition = idx + space;
            return;
        }
        else if (btn.Text == "换行")
        {
            var cnt = 0;
            for (var i = Math.Min(idx - 1, str.Length - 1); i >= 0; i--)
            {
                if (str[i] == '\n')
                {
                    cnt++;
                    break;
                }
                else if (!char.IsWhiteSpace(str[i]))
                {
                    cnt = 0;
                }
                else
                {
                    cnt++;
                }
            }
            cnt -= cnt % 4;
            var spaceStr = "\n".PadRight(cnt + 1, ' ');
            CodeEditor.Text = tmpStrL + spaceStr + tmpStrR;
            CodeEditor.CursorPosition = idx + cnt + 1;
            return;
        }
        else if (btn.Text == "撤销")
        {
            if (codeHistory.Count > 0)
            {
                // IsSetBack is only raised when the text will really change, since an unchanged
                // assignment raises no TextChanged to clear it.
                IsSetBack = CodeEditor.Text != codeHistory[^1];
                CodeEditor.Text = codeHistory[^1];
                CodeEditor.CursorPosition = cursorHistory[^1];
                codeHistory.RemoveAt(codeHistory.Count - 1);
                cursorHistory.RemoveAt(cursorHistory.Count - 1);
                if (codeHistory.Count == 0)
                {
                    btn.TextColor = Color.Parse("White");
                    btn.IsEnabled = false;
                }
            }
            return;
        }
        else if(btn.Text.Length == 1)
        {
            CodeEditor.Text = tmpStrL + btn.Text + tmpStrR;
        }
        else if(btn.Text.Length == 3)
        {
            CodeEditor.Text = tmpStrL + btn.Text[0] + btn.Text[2] + tmpStrR;
        }
        // The cursor move is queued to run after the text assignment has been handled.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            CodeEditor.CursorPosition = idx + 1;
        });
    }

    public void makePrompt()
    {
        Prompt.Children.Clear();
        var idx = CodeEditor.CursorPosition;
        if (idx == 0) return;
        var str = CodeEditor.Text;
        var strL = str[..idx];
        // 判断strL中从idx往左是否遇到空白符
        var prefix = "";
        // Walks left from the cursor collecting non-blank characters, and stops after taking a '#'
        // or '@', so "x#fo|" gives the prefix "#fo".
        for (idx--; idx >= 0; idx--)
        {
            if (char.IsWhiteSpace(str[idx])) break;
            prefix = str[idx] + prefix;
            if (str[idx] == '#') break;
            if (str[idx] == '@') break;
        }
        if(prefix.Trim() == "") return;
        var list = new List<string>();
        // Candidates come first from the parsed slices of the current text, newest first, then
        // library keys, then parser marks, up to nine distinct ones that extend the prefix without
        // equalling it.
        var slices = new Qing.Lang.Parser().SliceText(str, "");
        for(var i = slices.Count - 1; i >= 0; i--)
        {
            if(list.Count >= 9) break;
            if(slices[i].Str.StartsWith(prefix) && slices[i].Str != prefix && !list.Contains(slices[i].Str))
            {
                list.Add(slices[i].Str);
            }
        }
        foreach(var key in MainPage.libKeys)
        {
            if(list.Count >= 9) break;
            if(key.StartsWith(prefix) && key != prefix && !list.Contains(key))
            {
                list.Add(key);
            }
        }
        foreach(var mark in Qing.Lang.Parser.Marks)
        {
            if(list.Count >= 9) break;
            if(mark.StartsWith(prefix) && mark != prefix && !list.Contains(mark))
            {
                list.Add(mark);
            }
        }
        if(list.Count > 0)
        {
            PromptBox.IsVisible = true;
            // Added in reverse so the first-found candidate ends up last in the Prompt layout.
            for(int i = list.Count - 1; i >= 0; i--)
            {
                var tmp = list[i];
                Prompt.Add(new PromptItem(tmp)
                {
                    HorizontalOptions = LayoutOptions.End,
                    BackgroundColor = Color.Parse("#66CCCCCC"),
                    OnClick = (s, e) =>
                    {
                        var text = CodeEditor.Text;
                        var idx = CodeEditor.CursorPosition;
                        var strL = "";
                        var strR = "";
                        if (idx > 0)
                        {
                            strL = text.Substring(0, idx);
                        }
                        if (idx < text.Length)
                        {
                            strR = text[idx..];
                        }
                        // Inserts only the untyped remainder at the cursor's position at click
                        // time, using the prefix captured when the list was built.
                        CodeEditor.Text = strL + tmp[prefix.Length..] + strR;
                        CodeEditor.CursorPosition = idx + tmp.Length - prefix.Length;
                        isPromptInput = true;
                    },
                });
            }
        }
        else
        {
            PromptBox.IsVisible = false;
        }
    }

    private void RunBtnClicked(object sender, EventArgs e)
    {
        var code = CodeEditor.Text.Trim();
        if(code == "")
        {
            Toast.Make("请输入代码").Show();
            return;
        }
        // The console tab is switched to before the trimmed code is handed to
        // MainPage.Instance.RunCode.
        G.TabConsoleTapped(sender, e);
        MainPage.Instance.RunCode(code);
    }

    private void ClearBtnClicked(object sender, EventArgs e)
    {
        // This goes through TextChanged, so the cleared text is recorded and can be undone.
        CodeEditor.Text = "";
        CodeEditor.CursorPosition = 0;
    }

    private async void OpenBtnClicked(object sender, EventArgs e)
    {
        // Permissions are requested outside the try, so only picking and reading failures become a
        // toast.
        await CheckPermissions();
        try
        {
            var result = await FilePicker.Default.PickAsync(null);
            if (result != null)
            {
                var s = File.ReadAllText(result.FullPath);
                // Loading replaces the whole text, which also records the previous text in the
                // undo history.
                CodeEditor.Text = s;
            }
        }
        catch (Exception ex)
        {
            await Toast.Make(ex.Message).Show();
        }
    }

    private void SaveBtnClicked(object sender, EventArgs e)
    {
        // The save box is shown by scaling it to full size; clearing is blocked while it is open,
        // and cancel restores both.
        SaveBox.Scale = 1;
        ClearBtn.IsEnabled = false;
    }

    private async void ConfirmSaveClicked(object sender, EventArgs e)
    {
        if(FileNameEntry.Text.Trim() == "")
        {
            await Toast.Make("请输入保存的文件名").Show();
            return;
        }
        await CheckPermissions();
        var token = CancellationToken.None;
        var r = await FolderPicker.Default.PickAsync(token);
        if (!r.IsSuccessful)
        {
            await Toast.Make("未选择存储目录").Show();
            return;
        }
        // The trimmed file name and the full, untrimmed editor text are passed on with the chosen
        // folder's path.
        await G.SaveFile(r.Folder.Path, FileNameEntry.Text.Trim(), CodeEditor.Text, token);
    }

    private void CancelSaveClicked(object sender, EventArgs e)
    {
        SaveBox.Scale = 0;
        ClearBtn.IsEnabled = true;
    }

    /// <summary>
    /// Read and then write access are each asked for, with one more request when the first is not
    /// granted; the method returns whatever the final status is.
    /// </summary>
    public async Task CheckPermissions()
    {
        var status = await Permissions.RequestAsync<Permissions.StorageRead>();
        if (status != PermissionStatus.Granted)
        {
            await Permissions.RequestAsync<Permissions.StorageRead>();
        }

        status = await Permissions.RequestAsync<Permissions.StorageWrite>();
        if (status != PermissionStatus.Granted)
        {
            await Permissions.RequestAsync<Permissions.StorageWrite>();
        }
    }
}
