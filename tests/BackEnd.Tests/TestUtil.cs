using System;
using System.IO;
using System.Reflection;

// Windows Forms under Mono (libgdiplus, fontconfig) and the stand-ins' static stores are not safe
// for tests running side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
	// Reaches the private members that the programs' own event handlers use.
	static class Priv
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public static object Call(object target, string name, params object[] args)
		{
			Type t = target as Type ?? target.GetType();
			return t.GetMethod(name, All).Invoke(target is Type ? null : target, args);
		}

		public static T Get<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, All).GetValue(target);
		}

		public static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static string Here => AppDomain.CurrentDomain.BaseDirectory;
	}
}
