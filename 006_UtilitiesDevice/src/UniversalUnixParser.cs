using System;
using System.Collections.Generic;

namespace Utilities.Device
{
	/// <summary>
	/// Parses the "Key = Value" output of Unix tools such as connmanctl.
	/// </summary>
	public static class UniversalUnixParser
	{
		/// <summary>
		/// Parses one property a line. A value in brackets becomes a dictionary when its items are
		/// "name=value" pairs ("[ Method=auto, Interface=eth0 ]"), and a list otherwise
		/// ("[ 192.168.0.1 ]"); any other value stays a string.
		/// </summary>
		/// <returns>The properties by name.</returns>
		/// <param name="content">The output of the process.</param>
		public static Dictionary<string, object> ParseProcessContent(string content)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			foreach (string line in content.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int separator = line.IndexOf(" = ", StringComparison.Ordinal);
				if (separator <= 0)
				{
					continue;
				}

				string key = line.Substring(0, separator).Trim();
				string value = line.Substring(separator + 3).Trim();

				if (value.StartsWith("[") && value.EndsWith("]"))
				{
					string[] items = value.Substring(1, value.Length - 2).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (items.Length > 0 && Array.TrueForAll(items, item => item.Contains("=")))
					{
						Dictionary<string, string> pairs = new Dictionary<string, string>();
						foreach (string item in items)
						{
							string[] pair = item.Split(new[] { '=' }, 2);
							pairs[pair[0]] = pair[1];
						}

						properties[key] = pairs;
					}
					else
					{
						properties[key] = new List<string>(items);
					}
				}
				else
				{
					properties[key] = value;
				}
			}

			return properties;
		}
	}
}
