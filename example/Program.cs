using WindowsPhone;

namespace CarbCounter
{
    // The phone's part at launch: the application, then its main page on the stand-in screen
    public class Program
    {
        public static void Main()
        {
            new App();
            Emulator.Run(new MainPage());
        }
    }
}
