using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Inked.Tests
{
    // Each test starts from an empty world, a fresh clock and its own save folder.
    public abstract class GameTest : IDisposable
    {
        protected GameTest()
        {
            Engine.Reset();
            Engine.persistentDataPath = Path.Combine(Path.GetTempPath(), "inked-tests", Guid.NewGuid().ToString("N"));
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            if (Directory.Exists(Engine.persistentDataPath))
            {
                Directory.Delete(Engine.persistentDataPath, true);
            }
        }
    }
}
