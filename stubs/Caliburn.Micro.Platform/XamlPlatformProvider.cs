// Stand-in for Caliburn.Micro's WPF part (Caliburn.Micro.Platform): the platform provider, which runs
// Caliburn's UI work (bindable collections' and properties' change notifications) on the WPF
// application's dispatcher thread.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public class XamlPlatformProvider : DefaultPlatformProvider
    {
        static Dispatcher Dispatcher => Application.Current?.Dispatcher;

        static bool OnDispatcher => Dispatcher == null || Dispatcher.CheckAccess();

        public override void BeginOnUIThread(Action action)
        {
            if (Dispatcher == null)
                action();
            else
                Dispatcher.BeginInvoke(action);
        }

        public override Task OnUIThreadAsync(Func<Task> action)
        {
            return OnDispatcher ? action() : Dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        public override void OnUIThread(Action action)
        {
            if (OnDispatcher)
                action();
            else
                Dispatcher.Invoke(action);
        }
    }
}
