// The start of SolriVex on the phone stand-in: each line typed on standard input goes into the console's entry and taps 运行.
namespace Phone;

public static class Program
{
    public static void Main()
    {
        var phone = PhoneHost.Current;
        string line;
        while ((line = Console.ReadLine()) != null) phone.Type(line);
        phone.WaitIdle();
    }
}
