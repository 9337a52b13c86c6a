using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using Garvevik.Device.Types;
using Garvevik.Types;

namespace Garvevik.Device.Tests
{
	/// <summary>
	/// Receives a device's events in this process: its info and its statistics. The encoder and
	/// decoder tests each name theirs Listener.
	/// </summary>
	public class DeviceListener<TInfo, TStatistics> : MarshalByRefObject
		where TInfo : DeviceInfoData
		where TStatistics : DeviceStatistics
	{
		public readonly BlockingCollection<TInfo> Infos = new BlockingCollection<TInfo>();
		public readonly BlockingCollection<TStatistics> Statistics = new BlockingCollection<TStatistics>();

		public void OnInfoChanged(object sender, InfoChangedEventArgs e)
		{
			Infos.Add((TInfo)e.Info);
		}

		public void OnStatisticsCreated(object sender, StatisticsCreatedEventArgs e)
		{
			Statistics.Add((TStatistics)e.Statistics);
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>Waits for an item that matches, dropping the others.</summary>
		public static bool WaitFor<T>(BlockingCollection<T> items, Func<T, bool> match, double seconds)
		{
			var watch = Stopwatch.StartNew();
			T item;
			while (items.TryTake(out item, TimeSpan.FromSeconds(Math.Max(0, seconds - watch.Elapsed.TotalSeconds))))
			{
				if (match(item))
				{
					return true;
				}
			}

			return false;
		}
	}
}
