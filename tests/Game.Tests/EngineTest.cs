using System;
using System.IO;
using StandIn;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of every test: a fresh engine with its data paths in a new temporary folder.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataRoot;

        protected EngineTest()
        {
            DataRoot = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Driver.EchoLog = false;
            Driver.Reset(DataRoot);
        }

        public virtual void Dispose()
        {
            Driver.Reset(DataRoot);
            try { Directory.Delete(DataRoot, true); } catch (IOException) { }
        }
    }
}
