// Stand-in for Meta.Vlc (a libVLC video player for WPF): one plain type in each namespace the program
// imports. The program uses no member of either, and no video is played.
namespace Meta.Vlc
{
    public static class ApiManager
    {
    }
}

namespace Meta.Vlc.Wpf
{
    public class VlcPlayer : System.Windows.Controls.Image
    {
    }
}
