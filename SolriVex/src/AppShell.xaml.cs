
/*
 * Shell that App installs as its main page; its content is defined in the paired XAML.
 */
namespace SolriVex;

public partial class AppShell : Shell
{

    public AppShell()
	{
		InitializeComponent();
	}

}
