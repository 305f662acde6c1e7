// Stand-in for UPF (a WPF UI toolkit): the program only imports the UPF namespace and uses none of its
// members, so one empty type makes the namespace exist.
namespace UPF
{
    public static class UpfLibrary
    {
    }
}
