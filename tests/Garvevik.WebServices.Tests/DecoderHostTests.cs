using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Garvevik.Types;
using Garvevik.WebServiceModel;
using Xunit;

namespace Garvevik.WebServices.Tests
{
	/// <summary>
	/// Garvevik.Decoder.exe and Garvevik.Decoder.WebServiceHost.exe, started once for the tests of
	/// the collection, from the decoder's default settings and with no saved users.
	/// </summary>
	public sealed class DecoderHost : IDisposable
	{
		private readonly MonoProgram decoder;
		private readonly MonoProgram host;

		public DecoderHost()
		{
			File.Delete(EncoderHost.UsersFile);
			File.Delete("/rw/config/Decoder.Settings.bin");
			File.Delete("/tmp/Decoder_pid");

			decoder = MonoProgram.StartDevice("Garvevik.Decoder.exe");
			host = MonoProgram.Start("Garvevik.Decoder.WebServiceHost.exe", "GARVEVIK_DEFAULT_ADMIN_PASSWORD=" + EncoderHost.AdminPassword);
			Assert.True(MonoProgram.WaitFor(() => Client.IsServing() || host.HasExited, 30), "the host does not serve");
			Assert.False(host.HasExited, "the host ended at start");
		}

		public void Dispose()
		{
			host.Dispose();
			decoder.Dispose();
			File.Delete(EncoderHost.UsersFile);
		}
	}

	[CollectionDefinition("Decoder host")]
	public class DecoderHostCollection : ICollectionFixture<DecoderHost>
	{
	}

	/// <summary>
	/// The routes of the decoder host (010's decoder routes), driven over HTTP as a client does.
	/// </summary>
	[Collection("Decoder host")]
	public class DecoderHostTests
	{
		const string FailsafeFolder = "/failsafe";

		[Fact]
		public void UploadSessionIsExclusiveAndFailSafeFilesAreDeletedOneOrAll()
		{
			bool createdFolder = !Directory.Exists(FailsafeFolder);
			Directory.CreateDirectory(FailsafeFolder);
			File.WriteAllText(Path.Combine(FailsafeFolder, "b.txt"), "b");
			File.WriteAllText(Path.Combine(FailsafeFolder, "c.txt"), "c");

			try
			{
				using (Client admin = EncoderHost.Admin())
				{
					BeginFileUploadResponse begin = admin.Call<BeginFileUploadResponse>(HttpMethod.Post, "/api/upload/begin", new BeginFileUpload());
					Assert.False(string.IsNullOrEmpty(begin.SessionKey));
					Assert.True(begin.Results.IsSuccessPresent(), begin.Results.ToString());

					Assert.Equal(ResultValue.Busy, admin.Call<BeginFileUploadResponse>(HttpMethod.Post, "/api/upload/begin", new BeginFileUpload()).Results.Single().Value);
					Assert.Empty(admin.Call<EndFileUploadResponse>(HttpMethod.Post, "/api/upload/end/other" + begin.SessionKey, new EndFileUpload()).Results);

					EndFileUploadResponse end = admin.Call<EndFileUploadResponse>(HttpMethod.Post, "/api/upload/end/" + begin.SessionKey, new EndFileUpload());
					Assert.True(end.Results.IsSuccessPresent(), end.Results.ToString());
					Assert.NotNull(end.ContextData.Info);
					string next = admin.Call<BeginFileUploadResponse>(HttpMethod.Post, "/api/upload/begin", new BeginFileUpload()).SessionKey;
					Assert.False(string.IsNullOrEmpty(next));
					admin.Call<EndFileUploadResponse>(HttpMethod.Post, "/api/upload/end/" + next, new EndFileUpload());

					File.WriteAllText(Path.Combine(FailsafeFolder, "b.txt"), "b");
					File.WriteAllText(Path.Combine(FailsafeFolder, "c.txt"), "c");
					DeleteFileResponse one = admin.Call<DeleteFileResponse>(HttpMethod.Delete, "/api/upload/b.txt");
					Assert.False(one.Results.IsFailurePresent(), one.Results.ToString());
					Assert.Equal(new[] { "c.txt" }, Directory.GetFiles(FailsafeFolder).Select(Path.GetFileName).ToArray());

					DeleteFilesResponse all = admin.Call<DeleteFilesResponse>(HttpMethod.Delete, "/api/upload/files");
					Assert.False(all.Results.IsFailurePresent(), all.Results.ToString());
					Assert.Empty(Directory.GetFiles(FailsafeFolder));
				}
			}
			finally
			{
				if (createdFolder)
				{
					Directory.Delete(FailsafeFolder, true);
				}
			}
		}

		[Fact]
		public void StreamsAndDecoderContextComeFromTheDeviceAndSettingsPutAppliesThem()
		{
			using (Client admin = EncoderHost.Admin())
			{
				DecoderContextData context = admin.Get<DecoderContextRequestResponse>("/api/decoder/context").ContextData;
				DecoderSettingsData settings = admin.Get<GetDecoderSettingsRequestResponse>("/api/decoder/context/settings").DeviceSettings;
				Assert.NotNull(context.Info);
				Assert.True(context.Settings == settings);

				var streams = admin.Get<GetAllDecodeStreamsResponse>("/api/context/settings/decoder/streams");
				DecodeStreamId id = streams.Streams.Keys.First();
				Assert.True(streams.Result.IsSuccess);
				Assert.True(admin.Get<GetDecodeStreamResponse>("/api/context/settings/decoder/streams/" + id).Result.IsSuccess);
				DecodeStreamId absent = Enum.GetValues(typeof(DecodeStreamId)).Cast<DecodeStreamId>().Last(s => !streams.Streams.ContainsKey(s));
				Assert.Equal(ResultValue.NotFound, admin.Get<GetDecodeStreamResponse>("/api/context/settings/decoder/streams/" + absent).Result.Value);

				settings.StreamDataByStreamId[id].Latency += 100;
				var put = admin.Call<SetDecoderSettingsRequestResponse>(HttpMethod.Put, "/api/decoder/context/settings", new SetDecoderSettingsRequest { DeviceSettings = settings });

				Assert.True(put.Results.IsSuccessPresent(), put.Results.ToString());
				Assert.True(put.ContextData.General.SettingsMark > context.General.SettingsMark);
				Assert.Equal(settings.StreamDataByStreamId[id].Latency, admin.Get<GetAllDecodeStreamsResponse>("/api/context/settings/decoder/streams").Streams[id].Latency);

				string query = string.Format("?BootMark={0}&SettingsMark={1}", put.ContextData.General.BootMark, put.ContextData.General.SettingsMark);
				Assert.Null(admin.Get<DecoderContextRequestResponse>("/api/decoder/context" + query).ContextData.Settings);
			}
		}
	}
}
