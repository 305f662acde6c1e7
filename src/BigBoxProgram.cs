/*
 * Sets the root folder to the startup directory's parent, then hooks assembly resolution so
 * CefSharp assemblies load from ThirdParty/Chromium under that root, or from the root itself.
 * Config files are set up unless -startupvid is the only argument, then App runs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using CefSharp;
using Unbroken.ValtaLor;
using Application = System.Windows.Forms.Application;

namespace Unbroken.ValtaLor.Windows.BigBox
{
	public static class BigBoxProgram
	{
		[STAThread]
		// ReSharper disable once UnusedMember.Global
		public static void Main()
		{
			// This must come before the resolver is hooked, because OnAssemblyResolve builds its
			// paths from RootFolder.
			NamingHelper.RootFolder = (new DirectoryInfo(Application.StartupPath).Parent
				?? throw new DirectoryNotFoundException()).FullName;
			AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
			_ = Tablet.TabletDevices;
			var args = Environment.GetCommandLineArgs();
			if (args.Length != 2 || args[1] != "-startupvid")
			{
				Root.EnsureConfigFilesAndFolders();
			}

			App app = new App();
			app.InitializeComponent();
			app.Run();
		}
		private static Assembly? OnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			if (args.Name?.StartsWith("CefSharp") == true)
			{
				// ReSharper disable once PossibleNullReferenceException
				string assemblyName = args.Name.Split(',', 2)[0] + ".dll";
				string path = Path.Combine(
					NamingHelper.RootFolder, "ThirdParty", "Chromium",
					assemblyName
				);
				if (!File.Exists(path))
				{
					path = Path.Combine(
						NamingHelper.RootFolder,
						assemblyName
					);
					if (File.Exists(path))
					{
						return Assembly.LoadFile(path);
					}

					// Returning null leaves the load failure to the runtime.
					return null;
				}

				return Assembly.LoadFile(path);
			}
			// Theme XAML names the core controls' assembly; those types are compiled into this one.
			if (args.Name?.Split(',', 2)[0] == "Unbroken.ValtaLor.Windows")
			{
				return typeof(BigBoxProgram).Assembly;
			}
			return null;
		}
	}
}
