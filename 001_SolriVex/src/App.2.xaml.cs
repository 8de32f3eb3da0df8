namespace SolriVex;

#nullable disable
public partial class App : Application
{
    public App()
    {
        InitializeComponent();
        MainPage = new MainPage();
    }
}
#nullable restore
