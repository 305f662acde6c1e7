// Stand-in for Caliburn.Micro's WPF part (Caliburn.Micro.Platform): the View class of attached
// properties. The program only imports its name, so it is empty.
namespace Caliburn.Micro
{
    public static class View
    {
    }
}
