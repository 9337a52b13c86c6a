using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Matrox.Utilities;
using Xunit;

namespace Utilities.Tests
{
	public class SampleSettings : SettingsBase
	{
		public string Name { get; set; }

		public int Interval { get; set; }

		public static SampleSettings LoadFrom(string file)
		{
			return (SampleSettings)Load(file, typeof(SampleSettings));
		}

		public void SaveTo(string file)
		{
			Save(this, file);
		}
	}

	public class MatroxUtilitiesTests
	{
		[Fact]
		public void SettingsRoundTripThroughXml()
		{
			string file = Path.GetTempFileName();
			try
			{
				new SampleSettings { Name = "encoder", Interval = 250 }.SaveTo(file);
				SampleSettings loaded = SampleSettings.LoadFrom(file);
				Assert.Equal("encoder", loaded.Name);
				Assert.Equal(250, loaded.Interval);

				File.WriteAllText(file, "<SampleSettings><Name>broken");
				Assert.Null(SampleSettings.LoadFrom(file));
				Assert.Null(SimpleXmlSerializer.Load(file + ".missing", typeof(SampleSettings)));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void FixedSizeLogFlushesOrDiscardsWhenFull()
		{
			string file = Path.GetTempFileName();
			try
			{
				var flushing = new FixedSizeLog(file, 20, LogFullBehavior.FlushExistingContent);
				flushing.Log("first line");
				flushing.Log("second line");
				Assert.Equal(new[] { "second line" }, File.ReadAllLines(file));

				File.Delete(file);
				var discarding = new FixedSizeLog(file, 20, LogFullBehavior.DiscardNewContent);
				discarding.Log("first line");
				discarding.Log("second line");
				Assert.Equal(new[] { "first line" }, File.ReadAllLines(file));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void QueuedLockLetsThreadsInOneAtATime()
		{
			var queuedLock = new QueuedLock();
			int inside = 0, most = 0;
			Task[] tasks = Enumerable.Range(0, 8).Select(_ => Task.Run(() =>
			{
				for (int i = 0; i < 50; i++)
				{
					queuedLock.Enter();
					most = Math.Max(most, Interlocked.Increment(ref inside));
					Interlocked.Decrement(ref inside);
					queuedLock.Exit();
				}
			})).ToArray();

			Assert.True(Task.WaitAll(tasks, TimeSpan.FromSeconds(20)), "the lock dead-locked");
			Assert.Equal(1, most);
		}

		[Fact]
		public void FixedQueueAndDataRingKeepTheNewest()
		{
			var queue = new FixedQueue<int>(3);
			for (int i = 1; i <= 5; i++)
			{
				queue.Enqueue(i);
			}

			Assert.Equal(new[] { 3, 4, 5 }, queue.ToArray());
			queue.Capacity = 2;
			Assert.Equal(new[] { 4, 5 }, queue.ToArray());

			var ring = new MemoryDataRing<string>(3);
			Assert.Null(ring.RetrieveLastData());
			for (int i = 1; i <= 5; i++)
			{
				ring.InsertData(i * 10, "v" + i);
			}

			Assert.Equal("v5", ring.RetrieveLastData());
			Assert.Equal(new[] { "v4", "v5" }, ring.GetDataSince(40));
			Assert.Equal(new[] { "v3", "v4" }, ring.GetDataFromInterval(30, 50));
		}
	}
}
