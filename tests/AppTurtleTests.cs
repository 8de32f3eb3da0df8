/*
 * Tests the drawing board and the photo picker. Turtle commands are either typed into the console
 * or run from the test thread with QingHost.Run. Run works on the page's contexts because Handset
 * points Env at them.
 */
using Xunit;
using static Tests.AppHost;

namespace Tests;

[Collection("Env")]
public class AppTurtleTests
{
    [Fact]
    public void TurtleMovesTurnsAndDraws()
    {
        // Bubble 7 is the position after 前进【30】. Bubble 9 is the angle after 左转【90】, which lowers
        // it to -90.
        var (bubbles, printed) = Type("@启动画板【】", "#小乌龟#显示动画 = 假", "#小乌龟@前进【30】", "#小乌龟#坐标", "#小乌龟@左转【90】 #小乌龟#角度");
        Assert.Contains("[页面] TurtlePaintPage", printed);
        Assert.Equal("【95，315】", bubbles[7].Text);
        Assert.Equal("-90", bubbles[9].Text);
        var more = Type("#小乌龟@前进【“a”】", "#小乌龟#颜色 = “红” #小乌龟#线宽 = 3 #小乌龟@画圆【10】 #小乌龟@隐藏【】 #小乌龟@显示【】 #小乌龟@前往【10，10】 #小乌龟@移动到【20，20】 #小乌龟@右转【45】 #小乌龟@清空【】 【#小乌龟#颜色，#小乌龟#线宽，#小乌龟#坐标，#小乌龟#角度】").Bubbles;
        Assert.Equal("#小乌龟@前进 函数的参数必须为整数类型", more[1].Text);
        // The color reads back as the color's text. 清空 leaves the turtle at 【20，20】, where 移动到 put
        // it.
        Assert.StartsWith("【“[Color: Red=1, Green=0, Blue=0, Alpha=1]”，3，【20，20】，", more[3].Text);
        Handset.Invoke(() => Main.Navigation.PopAsync());
    }

    [Fact]
    public void EachTurtleCommandStartsWhereTheOneBeforeEnded()
    {
        Type("@启动画板【】", "#小乌龟#显示动画 = 假");
        // The main thread is kept busy for 1.5 s, so the commands below are issued while it cannot
        // draw. Each one still starts where the last ended: #a reads 【100，100】 right after 移动到.
        Handset.Post(() => Thread.Sleep(1500));
        var seen = QingHost.Run("#小乌龟@移动到【100，100】 #a = #小乌龟#坐标 #小乌龟@左转【90】 #小乌龟@前进【10】 #小乌龟@前往【90，100】 【#a，#小乌龟#坐标，#小乌龟#角度】").ToStr();
        Handset.WaitIdle();
        Assert.Equal("【【100，100】，【90，100】，135】", seen);
        Handset.Invoke(() => Main.Navigation.PopAsync());
    }

    [Fact]
    public void PhotoPickerAddsPreviewsRemovesAndResizesTiles()
    {
        var gallery = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(gallery, "note.txt"), "not a photo");
        foreach (var name in new[] { "a.png", "b.png" }) File.WriteAllBytes(Path.Combine(gallery, name), new byte[] { 137, 80, 78, 71 });
        Environment.SetEnvironmentVariable("SOLRIVEX_GALLERY", gallery);
        // The gallery variable is set before the picker is made. Only the two .png files are
        // expected to be picked.
        var picker = Handset.Invoke(() => new SolriVex.Views.PhotoPickerView());
        var page = Handset.Invoke(() => new Microsoft.Maui.Controls.ContentPage { Content = picker });
        Handset.Invoke(() => Main.Navigation.PushAsync(page));
        Handset.WaitIdle();
        Microsoft.Maui.Controls.Image ImageOf(int tile, int index) => (Microsoft.Maui.Controls.Image)((Microsoft.Maui.Controls.AbsoluteLayout)((Microsoft.Maui.Controls.Frame)picker.FlexBox.Children[tile]).Content).Children[index];
        Handset.Invoke(() => Ui.Tap(ImageOf(0, 0)));
        Assert.Equal(3, Handset.Invoke(() => picker.FlexBox.Children.Count));
        Assert.Equal(2, picker.Files.Count);
        Assert.All(picker.Files, f => Assert.StartsWith("file://", f));
        // Tile 1's image opens the previewer at carousel position 1.
        Handset.Invoke(() => Ui.Tap(ImageOf(1, 0)));
        Handset.WaitIdle();
        Assert.Equal(1, Handset.Invoke(() => ((SolriVex.Views.ImagePreviewer)Main.Navigation.NavigationStack[^1]).Carousel.Position));
        Handset.Invoke(() => Main.Navigation.PopAsync());
        // The second image of tile 0 removes that photo, leaving one file.
        Handset.Invoke(() => Ui.Tap(ImageOf(0, 1)));
        Assert.Equal(2, Handset.Invoke(() => picker.FlexBox.Children.Count));
        Assert.Single(picker.Files);
        // Laid out 300 wide, the two tiles sit at two distinct X offsets, that is, in two columns.
        var columns = Handset.Invoke(() =>
        {
            Microsoft.Maui.ILayout flex = picker.FlexBox;
            flex.CrossPlatformMeasure(300, double.PositiveInfinity);
            flex.CrossPlatformArrange(new Microsoft.Maui.Graphics.Rect(0, 0, 300, 400));
            return picker.FlexBox.Children.Cast<Microsoft.Maui.Controls.View>().Select(v => v.Frame.X).Distinct().Count();
        });
        Assert.Equal(2, columns);
        // ItemHeight is passed on to every tile's HeightRequest.
        Handset.Invoke(() => picker.ItemHeight = 120);
        Assert.All(Handset.Invoke(() => picker.FlexBox.Children.Cast<Microsoft.Maui.Controls.View>().Select(v => v.HeightRequest).ToList()), h => Assert.Equal(120, h));
        Handset.Invoke(() => Main.Navigation.PopAsync());
        Directory.Delete(gallery, true);
    }
}
