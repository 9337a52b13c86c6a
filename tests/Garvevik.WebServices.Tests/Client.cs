using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using ProtoBuf.Meta;
using ServiceStack.Text;

namespace Garvevik.WebServices.Tests
{
	/// <summary>
	/// A client of the web service host at http://127.0.0.1:8080/, keeping its session cookie,
	/// with JSON through ServiceStack.Text and protobuf through protobuf-net.
	/// </summary>
	internal sealed class Client : IDisposable
	{
		public const string BaseUrl = "http://127.0.0.1:8080";

		private readonly HttpClient http;

		static Client()
		{
			// The answers name the device's derived types ("__type").
			JsConfig.AllowRuntimeType = type => type.Namespace == "Garvevik.Types";
		}

		public Client()
		{
			http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromSeconds(30) };
		}

		/// <summary>Sends "Authorization: Basic" with every request.</summary>
		public Client WithBasic(string userName, string password)
		{
			http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password)));
			return this;
		}

		public static bool IsServing()
		{
			using (var client = new Client())
			{
				try
				{
					return client.Send(HttpMethod.Get, "/api/context/info").StatusCode == HttpStatusCode.OK;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		public HttpStatusCode Login(string userName, string password)
		{
			return Send(HttpMethod.Post, "/auth/credentials", new { UserName = userName, Password = password }).StatusCode;
		}

		public HttpResponseMessage Send(HttpMethod method, string path, object body = null, string accept = null)
		{
			var request = new HttpRequestMessage(method, BaseUrl + path);
			if (accept != null)
			{
				request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(accept));
			}
			if (body != null)
			{
				request.Content = new StringContent(JsonSerializer.SerializeToString(body, body.GetType()), Encoding.UTF8, "application/json");
			}
			return http.SendAsync(request).Result;
		}

		/// <summary>Sends the request as JSON and reads the JSON answer, which must be 200 OK.</summary>
		public T Call<T>(HttpMethod method, string path, object body = null)
		{
			HttpResponseMessage response = Send(method, path, body);
			string text = response.Content.ReadAsStringAsync().Result;
			if (response.StatusCode != HttpStatusCode.OK)
			{
				throw new InvalidOperationException(method + " " + path + ": " + (int)response.StatusCode + " " + text);
			}
			return JsonSerializer.DeserializeFromString<T>(text);
		}

		public T Get<T>(string path)
		{
			return Call<T>(HttpMethod.Get, path);
		}

		/// <summary>Sends the request as protobuf, asks for a protobuf answer and reads it.</summary>
		public T CallProtobuf<T>(HttpMethod method, string path, object body)
		{
			var request = new HttpRequestMessage(method, BaseUrl + path);
			using (var stream = new MemoryStream())
			{
				RuntimeTypeModel.Default.Serialize(stream, body);
				request.Content = new ByteArrayContent(stream.ToArray());
			}
			request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-protobuf");
			request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-protobuf"));

			HttpResponseMessage response = http.SendAsync(request).Result;
			if (response.StatusCode != HttpStatusCode.OK || response.Content.Headers.ContentType.MediaType != "application/x-protobuf")
			{
				throw new InvalidOperationException(method + " " + path + ": " + (int)response.StatusCode + " " + response.Content.ReadAsStringAsync().Result);
			}
			using (var stream = response.Content.ReadAsStreamAsync().Result)
			{
				return (T)RuntimeTypeModel.Default.Deserialize(stream, null, typeof(T));
			}
		}

		public void Dispose()
		{
			http.Dispose();
		}
	}
}
