// Stand-in for ValtaLor.exe, the desktop companion program that Big Box starts (Core\ValtaLor.exe)
// for desktop mode: it exits at once with code 0.
internal static class Program
{
    private static int Main(string[] args)
    {
        return 0;
    }
}
