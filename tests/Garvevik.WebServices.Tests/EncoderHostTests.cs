using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Garvevik.Device.Types;
using Garvevik.Types;
using Garvevik.WebServiceModel;
using Xunit;

namespace Garvevik.WebServices.Tests
{
	/// <summary>
	/// Garvevik.Encoder.exe and Garvevik.Encoder.WebServiceHost.exe, started once for the tests of
	/// the collection, with no saved users, so the host creates the default admin.
	/// </summary>
	public sealed class EncoderHost : IDisposable
	{
		public const string AdminPassword = "admin-password";
		public const string UsersFile = "/rw/config/Users.bin";

		private readonly MonoProgram encoder;
		private readonly MonoProgram host;

		public EncoderHost()
		{
			File.Delete(UsersFile);
			File.Delete("/rw/config/Encoder.Settings.bin");
			File.Delete("/tmp/Encoder_pid");
			File.Delete("/tmp/boot_partition.state");

			encoder = MonoProgram.StartDevice("Garvevik.Encoder.exe");
			host = MonoProgram.Start("Garvevik.Encoder.WebServiceHost.exe", "GARVEVIK_DEFAULT_ADMIN_PASSWORD=" + AdminPassword);
			Assert.True(MonoProgram.WaitFor(() => Client.IsServing() || host.HasExited, 30), "the host does not serve");
			Assert.False(host.HasExited, "the host ended at start");
		}

		internal static Client Admin()
		{
			return new Client().WithBasic("admin", AdminPassword);
		}

		public void Dispose()
		{
			host.Dispose();
			encoder.Dispose();
			File.Delete(UsersFile);
		}
	}

	[CollectionDefinition("Encoder host")]
	public class EncoderHostCollection : ICollectionFixture<EncoderHost>
	{
	}

	/// <summary>
	/// The routes of the encoder host (012's shared routes and 016's encoder routes), driven over
	/// HTTP as a client does.
	/// </summary>
	[Collection("Encoder host")]
	public class EncoderHostTests
	{
		[Fact]
		public void LoginByCredentialsOrBasicAndRefusalWithoutIt()
		{
			using (var client = new Client())
			{
				Assert.Equal(HttpStatusCode.Unauthorized, client.Send(HttpMethod.Get, "/api/context/settings/boot_partition_select").StatusCode);
				Assert.Equal(HttpStatusCode.Unauthorized, client.Login("admin", "wrong"));

				Assert.Equal(HttpStatusCode.OK, client.Login("admin", EncoderHost.AdminPassword));

				Assert.Equal(HttpStatusCode.OK, client.Send(HttpMethod.Get, "/api/context/settings/boot_partition_select").StatusCode);
			}

			using (Client admin = EncoderHost.Admin())
			{
				Assert.Equal(HttpStatusCode.OK, admin.Send(HttpMethod.Get, "/api/context/settings/boot_partition_select").StatusCode);
			}
		}

		[Fact]
		public void ContextGivesEverythingThenNothingNewForItsMarksAndItsSubRoutesTheSameData()
		{
			using (var client = new Client())
			{
				ContextData full = client.Get<ContextRequestResponse>("/api/context").ContextData;
				GeneralData marks = full.General;

				Assert.IsType<EncoderInfoData>(full.Info);
				Assert.IsType<EncoderSettingsData>(full.Settings);

				string query = string.Format("?BootMark={0}&InfoMark={1}&SettingsMark={2}&StatisticsMark={3}&GeneralMark={4}",
					marks.BootMark, marks.InfoMark, marks.SettingsMark, marks.StatisticsMark, marks.GeneralMark);
				ContextData nothingNew = client.Get<ContextRequestResponse>("/api/context" + query).ContextData;

				Assert.Null(nothingNew.Info);
				Assert.Null(nothingNew.Settings);
				Assert.Equal(marks.InfoMark, nothingNew.General.InfoMark);
				Assert.Equal(marks.SettingsMark, nothingNew.General.SettingsMark);

				// Marks of another boot are not the host's: everything again.
				ContextData otherBoot = client.Get<ContextRequestResponse>("/api/context" + query.Replace("BootMark=" + marks.BootMark, "BootMark=1")).ContextData;
				Assert.NotNull(otherBoot.Info);
				Assert.NotNull(otherBoot.Settings);

				// The device's statistics events reach the host, each under the mark it bumps.
				ContextData withStatistics = null;
				Assert.True(MonoProgram.WaitFor(() => (withStatistics = client.Get<ContextRequestResponse>("/api/context").ContextData).Statistics.Length > 0, 10), "no statistics");
				Assert.Equal(withStatistics.General.StatisticsMark, withStatistics.Statistics.Single().Mark);

				Assert.Equal(full.Info.SerialNumber, client.Get<InfoRequestResponse>("/api/context/info").Info.SerialNumber);
				Assert.Equal(full.Info.HdmiOutEdid, client.Get<MonitorEdidRequestResponse>("/api/context/info/monitor_edid").EDID);
				Assert.Equal(full.Settings.FriendlyName, client.Get<FriendlyNameRequestResponse>("/api/context/settings/friendly_name").FriendlyName);
				Assert.True(full.Settings.HdmiAudioOut == client.Get<HdmiAudioOutRequestResponse>("/api/context/settings/audio_out/hdmi").AudioOut);
				Assert.True(client.Get<GetDeviceSettingsRequestResponse>("/api/context/info/default_settings").Settings is EncoderSettingsData);
			}
		}

		[Fact]
		public void SettingsTimeAndBootPartitionChangesReachTheDeviceAndComeBack()
		{
			File.Delete("/tmp/set_time.sh.calls");

			using (Client admin = EncoderHost.Admin())
			{
				var before = admin.Get<ContextRequestResponse>("/api/context").ContextData.General;
				var settings = (EncoderSettingsData)admin.Get<GetSettingsRequestResponse>("/api/context/settings").DeviceSettings;
				settings.FriendlyName = "Lobby " + DateTime.Now.Ticks;
				settings.Multicast.MulticastTimeToLive = settings.Multicast.MulticastTimeToLive == 7 ? 8 : 7;

				var put = admin.Call<SetSettingsRequestResponse>(HttpMethod.Put, "/api/context/settings", new SetSettingsRequest { DeviceSettings = settings });

				Assert.True(put.Results.IsSuccessPresent(), put.Results.ToString());
				Assert.Equal(settings.FriendlyName, put.ContextData.Settings.FriendlyName);
				Assert.True(put.ContextData.General.SettingsMark > before.SettingsMark);
				// Read back from the device itself.
				Assert.Equal(settings.Multicast.MulticastTimeToLive, admin.Get<GetMultiCastResponse>("/api/context/settings/encoder/multicast").Data.MulticastTimeToLive);
				Assert.Equal(settings.FriendlyName, admin.Get<FriendlyNameRequestResponse>("/api/context/settings/friendly_name").FriendlyName);

				Result time = admin.Call<Result>(HttpMethod.Put, "/api/time", new TimeRequest(new SystemTime(new DateTime(2024, 2, 29, 13, 45, 7))));
				Assert.True(time.IsSuccess);
				Assert.Equal("2024-02-29 13:45:07", File.ReadAllText("/tmp/set_time.sh.calls").Trim());

				var partition = admin.Call<BootPartitionRequestResponse>(HttpMethod.Put, "/api/context/settings/boot_partition_select", new SetBootPartitionRequest { Partition = PartitionSelect.FirmwareUpdate });
				Assert.True(partition.Result.IsSuccess);
				Assert.Equal(PartitionSelect.FirmwareUpdate, admin.Get<BootPartitionRequestResponse>("/api/context/settings/boot_partition_select").Partition);
				var after = admin.Get<ContextRequestResponse>("/api/context").ContextData.General;
				Assert.Equal(PartitionSelect.FirmwareUpdate, after.BootPartition);
				Assert.True(after.GeneralMark > before.GeneralMark);
				admin.Call<BootPartitionRequestResponse>(HttpMethod.Put, "/api/context/settings/boot_partition_select", new SetBootPartitionRequest { Partition = PartitionSelect.Normal });
			}
		}

		[Fact]
		public void RebootRunsTheRebootToolUnlessAFirmwareUpdateIsInProgress()
		{
			File.Delete("/tmp/SolvitraReboot.calls");

			using (Client admin = EncoderHost.Admin())
			{
				File.WriteAllText(FirmwareUpdateInfo.InProgressFilePath, string.Empty);
				try
				{
					Assert.False(admin.Call<Result>(HttpMethod.Post, "/api/command/reboot", new CommandReboot()).IsSuccess);
				}
				finally
				{
					File.Delete(FirmwareUpdateInfo.InProgressFilePath);
				}

				Assert.True(admin.Call<Result>(HttpMethod.Post, "/api/command/reboot", new CommandReboot()).IsSuccess);

				Assert.True(MonoProgram.WaitFor(() => File.Exists("/tmp/SolvitraReboot.calls"), 10), "the reboot tool did not run");
				Assert.Contains("reboot requested by a remote web service client", File.ReadAllText("/rw/logs/reboot.log"));
			}
		}

		[Fact]
		public void UsersAreListedAddedEditedAndDeletedAndTheNewUserLogsInWithItsRole()
		{
			using (Client admin = EncoderHost.Admin())
			{
				long mark = admin.Get<ContextRequestResponse>("/api/context").ContextData.General.UserAccountMark;

				Assert.True(admin.Call<Result>(HttpMethod.Post, "/api/users", new AddUserRequest { Username = "operator1", AccessCode = "first-password", Role = UserRole.Operator }).IsSuccess);
				Assert.Equal(HttpStatusCode.BadRequest, admin.Send(HttpMethod.Post, "/api/users", new AddUserRequest { Username = "operator1", AccessCode = "other", Role = UserRole.Admin }).StatusCode);

				Assert.Equal(UserRole.Operator, admin.Get<Dictionary<string, UserRole>>("/api/users")["operator1"]);
				Assert.Equal(UserRole.Operator, admin.Get<GetUserRoleRequestResponse>("/api/users/operator1").Role);
				Assert.True(admin.Get<ContextRequestResponse>("/api/context").ContextData.General.UserAccountMark > mark);
				Assert.Contains("operator1", SavedUserNames());

				// The new user logs in, but is no admin.
				Assert.Equal(HttpStatusCode.OK, StatusAs("operator1", "first-password", HttpMethod.Get, "/api/users"));
				Assert.Equal(HttpStatusCode.Forbidden, StatusAs("operator1", "first-password", HttpMethod.Get, "/api/context/settings/boot_partition_select"));
				Assert.Equal(HttpStatusCode.Forbidden, StatusAs("operator1", "first-password", HttpMethod.Delete, "/api/users/admin"));

				Assert.True(admin.Call<Result>(new HttpMethod("PATCH"), "/api/users/operator1", new SetUserAccessCodeRequest { AccessCode = "second-password" }).IsSuccess);
				Assert.Equal(HttpStatusCode.Unauthorized, StatusAs("operator1", "first-password", HttpMethod.Get, "/api/users"));
				Assert.Equal(HttpStatusCode.OK, StatusAs("operator1", "second-password", HttpMethod.Get, "/api/users"));

				Assert.True(admin.Call<Result>(HttpMethod.Delete, "/api/users/operator1").IsSuccess);
				Assert.Equal(ResultValue.NotFound, admin.Call<Result>(HttpMethod.Delete, "/api/users/operator1").Value);
				Assert.False(admin.Get<Dictionary<string, UserRole>>("/api/users").ContainsKey("operator1"));
				Assert.Equal(HttpStatusCode.Unauthorized, StatusAs("operator1", "second-password", HttpMethod.Get, "/api/users"));
				Assert.DoesNotContain("operator1", SavedUserNames());
			}
		}

		[Fact]
		public void EncoderRoutesReadTheDeviceAndEncoderSettingsPutAppliesThem()
		{
			using (Client admin = EncoderHost.Admin())
			{
				EncoderContextData context = admin.Get<EncoderContextRequestResponse>("/api/encoder/context").ContextData;
				EncoderSettingsData settings = admin.Get<GetEncoderSettingsRequestResponse>("/api/encoder/context/settings").DeviceSettings;

				Assert.NotNull(context.Info);
				Assert.True(context.Settings == settings);
				Assert.True(settings.CaptureData == admin.Get<GetCaptureResponse>("/api/context/settings/encoder/capture").Data);
				Assert.True(settings.CaptureData.AudioIn == admin.Get<GetAudioCaptureResponse>("/api/context/settings/encoder/capture/audio").Data);
				Assert.Equal(settings.CaptureData.HdmiVideoInFpsDivider, admin.Get<GetVideoCaptureResponse>("/api/context/settings/encoder/capture/video").FpsDivider);
				Assert.Equal(settings.HdmiInEdid, admin.Get<GetHdmiEdidResponse>("/api/context/settings/encoder/hdmi_in_edid").HdmiEdid);
				Assert.Equal(settings.DefaultBitmapPath ?? string.Empty, admin.Get<GetDefaultImageResponse>("/api/context/settings/encoder/default_image").DefaultImagePath ?? string.Empty);
				Assert.True(settings.EncoderVideoOut == admin.Get<GetEncoderVideoOutputResponse>("/api/context/settings/encoder/video_output").Data);
				Assert.True(settings.Multicast == admin.Get<GetMultiCastResponse>("/api/context/settings/encoder/multicast").Data);

				settings.EncodingData.TargetBitrate = settings.EncodingData.TargetBitrate == 4000 ? 6000 : 4000;
				var put = admin.Call<SetEncoderSettingsRequestResponse>(HttpMethod.Put, "/api/encoder/context/settings", new SetEncoderSettingsRequest { DeviceSettings = settings });

				Assert.True(put.Results.IsSuccessPresent(), put.Results.ToString());
				Assert.True(put.ContextData.General.SettingsMark > context.General.SettingsMark);
				Assert.True(settings.EncodingData == admin.Get<GetEncodingResponse>("/api/context/settings/encoder/encoding").Data);

				string query = string.Format("?BootMark={0}&SettingsMark={1}", put.ContextData.General.BootMark, put.ContextData.General.SettingsMark);
				Assert.Null(admin.Get<EncoderContextRequestResponse>("/api/encoder/context" + query).ContextData.Settings);
			}
		}

		[Fact]
		public void ProtobufRequestAndAnswerAndCorsPreflight()
		{
			using (Client admin = EncoderHost.Admin())
			{
				var answer = admin.CallProtobuf<BootPartitionRequestResponse>(HttpMethod.Put, "/api/context/settings/boot_partition_select", new SetBootPartitionRequest { Partition = PartitionSelect.FirmwareUpdate });

				Assert.Equal(PartitionSelect.FirmwareUpdate, answer.Partition);
				Assert.True(answer.Result.IsSuccess);
				Assert.Equal(PartitionSelect.FirmwareUpdate, admin.Get<BootPartitionRequestResponse>("/api/context/settings/boot_partition_select").Partition);
				admin.CallProtobuf<BootPartitionRequestResponse>(HttpMethod.Put, "/api/context/settings/boot_partition_select", new SetBootPartitionRequest { Partition = PartitionSelect.Normal });

				// The settings answer has a protobuf form as well.
				HttpResponseMessage answered = admin.Send(HttpMethod.Get, "/api/encoder/context/settings", accept: "application/x-protobuf");
				Assert.Equal(HttpStatusCode.OK, answered.StatusCode);
				Assert.Equal("application/x-protobuf", answered.Content.Headers.ContentType.MediaType);
			}

			using (var http = new HttpClient())
			{
				var preflight = new HttpRequestMessage(HttpMethod.Options, Client.BaseUrl + "/api/context/settings");
				preflight.Headers.Add("Origin", "http://panel.example");
				preflight.Headers.Add("Access-Control-Request-Method", "PUT");

				HttpResponseMessage response = http.SendAsync(preflight).Result;

				Assert.Equal(HttpStatusCode.OK, response.StatusCode);
				Assert.Equal("http://panel.example", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
				Assert.Contains("PUT", response.Headers.GetValues("Access-Control-Allow-Methods").Single());
				Assert.Contains("Authorization", response.Headers.GetValues("Access-Control-Allow-Headers").Single());
				// The origin is answered, but not with the caller's credentials.
				Assert.False(response.Headers.Contains("Access-Control-Allow-Credentials"));
			}
		}

		/// <summary>The answer to a request of a new client that logs in by basic authentication.</summary>
		private static HttpStatusCode StatusAs(string userName, string password, HttpMethod method, string path)
		{
			using (Client client = new Client().WithBasic(userName, password))
			{
				return client.Send(method, path).StatusCode;
			}
		}

		private static IEnumerable<string> SavedUserNames()
		{
			using (var file = File.OpenRead(EncoderHost.UsersFile))
			{
				var saved = (UserRepository)new GarvevikDeviceTypesSerializer().Deserialize(file, null, typeof(UserRepository));
				return saved.Users.Select(u => u.UserName).ToList();
			}
		}
	}
}
