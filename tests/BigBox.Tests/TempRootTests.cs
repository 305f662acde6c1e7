using System;
using System.IO;
using System.Threading;
using Unbroken.ValtaLor;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Xunit;

namespace BigBox.Tests
{
    // The data manager works on static state (root folder, Root.DataManager), so the tests that use it derive
    // from this class, each in a new temporary root, and share one collection, whose tests run one at a time.
    [Collection("Shared static state")]
    public abstract class TempRootTests : IDisposable
    {
        protected readonly string _root;

        protected TempRootTests(string name)
        {
            _root = Directory.CreateTempSubdirectory(name).FullName;
            NamingHelper.RootFolder = _root;
            DataManagerBase.Instance = null;
            Root.CurrentBigBoxTheme = null;
            Root.BigBoxThemeOverride = null;
        }

        public void Dispose()
        {
            WaitForSaves();
            Root.DataManager = null;
            Directory.Delete(_root, true);
        }

        protected static void WaitForSaves()
        {
            while (DataManager.SavingThreadStillAlive)
            {
                Thread.Sleep(10);
            }
        }

        protected static DataManager Load() => Root.DataManager = new DataManager(false, false);

        // Writes a file under the root and returns its full path.
        protected string Write(string path, string content)
        {
            var full = Path.Combine(_root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, content);
            return full;
        }
    }
}
