using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs a test's body as a new start of the game would: the game's assemblies are loaded afresh, so
/// no static state carries over, and the data folder is new and empty.
/// </summary>
static class Fresh
{
    static readonly string Dir = Path.GetDirectoryName(typeof(Fresh).Assembly.Location);

    /// <summary>The body must not capture variables: it runs as its own copy in the new load context.</summary>
    public static void Run(Action body, string dataDir = null)
    {
        var data = dataDir ?? Directory.CreateTempSubdirectory("game-test-").FullName;
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
        var context = new GameContext();
        try
        {
            var type = context.LoadFromAssemblyPath(typeof(Fresh).Assembly.Location).GetType(body.Method.DeclaringType.FullName);
            var method = type.GetMethod(body.Method.Name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            method.Invoke(method.IsStatic ? null : Activator.CreateInstance(type, true), null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            context.Unload();
            Environment.SetEnvironmentVariable("TOURNAMENT_BACKEND_FILE", null);
        }
    }

    sealed class GameContext : AssemblyLoadContext
    {
        static readonly string[] Isolated = { "Tests", "Host", "Game", "UnityEngine" };

        public GameContext() : base(isCollectible: true) { }

        protected override Assembly Load(AssemblyName name)
        {
            return Isolated.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(Dir, name.Name + ".dll")) : null;
        }
    }
}
