using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs a test body in a fresh copy of the game, the host and the stand-ins, as a new start of
    /// the program would: no static of an earlier run is left. Devices and the server are folders
    /// (GAME_DATA, GAME_SERVER), so a body run twice on the same folders is a restart.
    /// </summary>
    public static class Isolated
    {
        static readonly string[] Fresh = { "Host", "Game", "Stubs", "Tests" };

        /// <summary>A new server and a new device for this test; returns the test's folder.</summary>
        public static string NewWorld(string facebook = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "baloot-tests", Guid.NewGuid().ToString("N"));
            Device(dir, "device");
            Environment.SetEnvironmentVariable("GAME_SERVER", Path.Combine(dir, "server"));
            Environment.SetEnvironmentVariable("GAME_FACEBOOK", facebook);
            return dir;
        }

        /// <summary>Makes the named device of the test's folder the current one.</summary>
        public static void Device(string dir, string name) =>
            Environment.SetEnvironmentVariable("GAME_DATA", Path.Combine(dir, name));

        /// <summary>Starts the program afresh and runs the static body in it.</summary>
        public static void Run(Action body)
        {
            var context = new Context();
            Assembly tests = context.LoadFromAssemblyPath(typeof(Isolated).Assembly.Location);
            MethodInfo method = tests.GetType(body.Method.DeclaringType.FullName)
                .GetMethod(body.Method.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            try { method.Invoke(null, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        class Context : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name) =>
                Array.IndexOf(Fresh, name.Name) < 0 ? null
                    : LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }
    }
}
