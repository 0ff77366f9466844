// What every test starts from: an empty engine with its own data folder, as a fresh install.
using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jallerio.Tests
{
	public abstract class Game : IDisposable
	{
		protected Game()
		{
			Engine.Reset();
			Engine.DataFolder = Path.Combine(Path.GetTempPath(), "jallerio-tests", Guid.NewGuid().ToString("N"));
		}

		public virtual void Dispose()
		{
			Engine.Reset();
			try { Directory.Delete(Engine.DataFolder, true); } catch (IOException) { }
		}
	}
}
