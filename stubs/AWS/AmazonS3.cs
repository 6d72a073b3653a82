// Stand-in for the AWS SDK for Unity's S3 upload (Amazon, Amazon.Runtime, Amazon.CognitoIdentity, Amazon.S3): PostObjectAsync stores the object on the game-server stand-in at GAME_SERVER_URL/leveldata/<key>.
using System;
using System.IO;
using System.Net.Http;
using Amazon.Runtime;
using Amazon.S3.Model;
using StandInSupport;
using UnityEngine;

namespace Amazon
{
	public class RegionEndpoint
	{
		public static readonly RegionEndpoint EUWest1 = new RegionEndpoint("eu-west-1");
		public string SystemName { get; private set; }
		RegionEndpoint(string systemName) { SystemName = systemName; }
	}

	public static class AWSConfigs
	{
		public enum HttpClientOption { UnityWWW, UnityWebRequest }
		/// <summary>
		/// The chosen option is only stored here; in the AWS SDK it picks the Unity web client that
		/// carries requests, while here every upload goes through System.Net.Http.
		/// </summary>
		public static HttpClientOption HttpClient { get; set; }
	}

	// The SDK's dispatcher object; callbacks here run on the frame loop either way.
	public class UnityInitializer : MonoBehaviour
	{
		public static void AttachToGameObject(GameObject gameObject)
		{
			if (gameObject == null) throw new ArgumentNullException("gameObject");
			if (gameObject.GetComponent<UnityInitializer>() == null) gameObject.AddComponent<UnityInitializer>();
		}
	}
}

namespace Amazon.Runtime
{
	public abstract class AWSCredentials { }

	public class AsyncOptions
	{
		public object State { get; set; }
	}

	public class AmazonServiceResult<TRequest, TResponse>
	{
		public TRequest Request { get; private set; }
		public TResponse Response { get; private set; }
		public Exception Exception { get; private set; }
		public object state { get; private set; }

		public AmazonServiceResult(TRequest request, TResponse response, Exception exception, object state)
		{
			Request = request;
			Response = response;
			Exception = exception;
			this.state = state;
		}
	}

	public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);
}

namespace Amazon.CognitoIdentity
{
	// No identity pool is asked: the storage stand-in needs no credentials.
	public class CognitoAWSCredentials : AWSCredentials
	{
		public string IdentityPoolId { get; private set; }
		public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region) { IdentityPoolId = identityPoolId; }
	}
}

namespace Amazon.S3
{
	public class S3CannedACL
	{
		public static readonly S3CannedACL Private = new S3CannedACL("private");
		public string Value { get; private set; }
		S3CannedACL(string value) { Value = value; }
	}

	public interface IAmazonS3
	{
		void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback<PostObjectRequest, PostObjectResponse> callback, AsyncOptions options = null);
	}

	public class AmazonS3Client : IAmazonS3
	{
		static readonly HttpClient http = new HttpClient();

		/// <summary>
		/// Credentials and region are dropped, so uploads are neither signed nor sent to a regional
		/// S3 endpoint, unlike the SDK client, which uses both.
		/// </summary>
		public AmazonS3Client(AWSCredentials credentials, RegionEndpoint region) { }

		// The object goes by HTTP PUT to GAME_SERVER_URL + "/leveldata/" + key, the path the game
		// later downloads it from (https://storage.example/leveldata/<key>, rewritten by the BestHTTP
		// stand-in); the bucket is not part of the path. The callback runs on the frame loop.
		public void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback<PostObjectRequest, PostObjectResponse> callback, AsyncOptions options = null)
		{
			Action<Action> post = FrameQueue.Poster();
			byte[] body;
			using (MemoryStream ms = new MemoryStream())
			{
				request.InputStream.CopyTo(ms);
				request.InputStream.Dispose();
				body = ms.ToArray();
			}
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			Put(server, request, body).ContinueWith(t =>
			{
				PostObjectResponse response = t.IsCompletedSuccessfully ? t.Result : null;
				Exception error = t.Exception != null ? t.Exception.GetBaseException() : null;
				post(() => { if (callback != null) callback(new AmazonServiceResult<PostObjectRequest, PostObjectResponse>(request, response, error, options != null ? options.State : null)); });
			});
		}

		static async System.Threading.Tasks.Task<PostObjectResponse> Put(string server, PostObjectRequest request, byte[] body)
		{
			if (string.IsNullOrEmpty(server)) throw new InvalidOperationException("No storage: GAME_SERVER_URL is not set");
			// The request's CannedACL and Region are not sent with the body; the SDK sends the ACL
			// along with the upload.
			using (ByteArrayContent content = new ByteArrayContent(body))
			using (HttpResponseMessage r = await http.PutAsync(server.TrimEnd('/') + "/leveldata/" + request.Key, content).ConfigureAwait(false))
			{
				if (!r.IsSuccessStatusCode) throw new HttpRequestException("Storage answered " + (int)r.StatusCode + " " + r.ReasonPhrase);
				return new PostObjectResponse { HttpStatusCode = r.StatusCode };
			}
		}
	}
}

namespace Amazon.S3.Model
{
	public class PostObjectRequest
	{
		public string Bucket { get; set; }
		public string Key { get; set; }
		public Stream InputStream { get; set; }
		public Amazon.S3.S3CannedACL CannedACL { get; set; }
		public RegionEndpoint Region { get; set; }
	}

	public class PostObjectResponse
	{
		public System.Net.HttpStatusCode HttpStatusCode { get; set; }
	}
}
