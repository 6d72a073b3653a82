// The network layer the account, level and shop jobs rest on: status handling, resend, popup, parsing without a caller's callback, thumbnails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Host;
using Renvevo;
using Renvevo.Api;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Exercises the game's request layer either against the usual test server or against an Answer
	/// listener that points the game at itself through the server address variable until it is
	/// disposed. Each test signs in, sends an ApiConnection request with Reply as the callback,
	/// advances game time so the reply arrives, then checks what was collected. Alongside the
	/// replies, tests check the ServerUnreachable popup count, the stored token and the screen.
	/// </summary>
	public class NetworkTests : GameTest
	{
		// A server that answers each request by path with a status and body; status 0 closes the connection unanswered.
		sealed class Answer : IDisposable
		{
			/// <summary>
			/// Port 0 lets the system choose a free port, which is read back when the server
			/// address is set.
			/// </summary>
			readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			/// <summary>
			/// Saved so that Dispose puts the address back and later requests reach the usual
			/// server again.
			/// </summary>
			readonly string previous = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			/// <summary>
			/// Counts accepted connections, answered or not, so a test can see how often a request
			/// was sent.
			/// </summary>
			public int Hits;

			public Answer(Func<string, (int status, string body)> reply)
			{
				listener.Start();
				Task.Run(async () =>
				{
					while (true)
					{
						TcpClient c;
						// Stopping the listener in Dispose makes the pending accept throw, which
						// ends the loop.
						try { c = await listener.AcceptTcpClientAsync(); } catch { return; }
						using (c)
						{
							System.Threading.Interlocked.Increment(ref Hits);
							var r = new StreamReader(c.GetStream());
							// The request line reads like "POST /a/b?x=1 HTTP/1.1": the second
							// token without its query gives "/a/b", so replies depend on the path
							// alone.
							string path = r.ReadLine().Split(' ')[1].Split('?')[0], line;
							int length = 0;
							// Headers run until the blank line; only Content-Length is kept, and
							// int.Parse accepts the space after its colon.
							while (!string.IsNullOrEmpty(line = r.ReadLine()))
								if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15));
							// The body is read in full, though unused, so the whole request is
							// consumed before answering.
							r.ReadBlock(new char[length], 0, length);
							var (status, body) = reply(path);
							// Leaving the block disposes the client, so status 0 closes the
							// connection with no response at all.
							if (status == 0) continue;
							// The length is counted in UTF-8 bytes, not characters, so a non-ASCII
							// body is not cut short.
							byte[] bytes = Encoding.UTF8.GetBytes("HTTP/1.1 " + status + " X\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n" + body);
							c.GetStream().Write(bytes, 0, bytes.Length);
						}
					}
				});
				// Set only after Start, when the chosen port is known.
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
			}

			/// <summary>
			/// Every path gets the same status with an empty JSON object.
			/// </summary>
			public Answer(int status) : this(path => (status, "{}")) { }

			public void Dispose() { listener.Stop(); Environment.SetEnvironmentVariable("GAME_SERVER_URL", previous); }
		}

		readonly List<(object data, int code)> replies = new List<(object, int)>();

		void Reply(object data, int code) { replies.Add((data, code)); }

		/// <summary>
		/// Popups are matched by name prefix because instances carry a "(Clone)" suffix.
		/// </summary>
		static int Popups() { return UnityEngine.Object.FindObjectsOfType<GenericPopup>().Count(p => p.name.StartsWith("ServerUnreachable")); }

		static void ClosePopup() { Do("click StaticAcrossScenes/PopupManager/ServerUnreachable(Clone)/BtnClose", "wait 1"); }

		[Fact]
		public void RefusedRequestShowsAToastAndKeepsTheToken()
		{
			SignIn("alice@example.com", "alice");
			string token = PlayerPrefs.GetString("token");
			Assert.False(string.IsNullOrEmpty(token));

			// The stand-in refuses a bad tutorial type (422); a 400 from any server is refused the same way.
			ApiConnection.UserTutorialReset(9, Reply);
			Commands.Advance(1f);
			// A refused request reaches the callback with no data and the server's status.
			Assert.Equal(((object)null, 422), replies.Single());
			Assert.Contains("\"ServerError\"", Do("screen"));
			using (new Answer(400))
			{
				ApiConnection.UserTutorialReset(1, Reply);
				Commands.Advance(1f);
			}
			Assert.Equal(((object)null, 400), replies.Last());
			// A 4xx answer leaves the stored token in place.
			Assert.Equal(token, PlayerPrefs.GetString("token"));
			Assert.Equal(0, Popups());
			// A refused profile load hides the loader again.
			using (new Answer(400))
				Do("click GUI/Hud/BtnProfil", "wait 2");
			Assert.False(Shown("StaticAcrossScenes/Loader/Loader"));
		}

		[Fact]
		public void ServerErrorsAndABadTokenShowOnePopupAndRequestsStillGetAnswers()
		{
			SignIn("alice@example.com", "alice");
			foreach (int status in new[] { 500, 502 })
				using (new Answer(status))
				{
					ApiConnection.UserTutorialReset(1, Reply);
					Commands.Advance(1f);
					Assert.Equal(((object)null, status), replies.Last());
					// Two server errors in a row still leave one popup.
					Assert.Equal(1, Popups());
				}
			ClosePopup();
			Assert.Equal(0, Popups());
			Assert.True(PlayerPrefs.HasKey("token"));

			Main.UserData.token = "not-a-token";
			ApiConnection.UserTutorialReset(1, Reply);
			Commands.Advance(1f);
			Assert.Equal(((object)null, 401), replies.Last());
			// A 401 clears the stored token.
			Assert.False(PlayerPrefs.HasKey("token"));
			Assert.Equal(1, Popups());
			// Closing it signs in again, by the game service even after an earlier log-out (the flag the settings' log-out sets).
			PlayerPrefs.SetInt("hasLoggedOutManuallyFromMobileConnection", 1);
			Environment.SetEnvironmentVariable("MOBILE_PLAYER_ID", "g-1234");
			ClosePopup();
			Do("wait 3");
			Assert.Equal(server.Store.Users.Single(u => u.MobileId == "g-1234").Id, Main.UserData.iD);
			Assert.True(Shown("GUI/MainMenu/Panel/BtnPlay"));
		}

		[Fact]
		public void NoAnswerIsSentTwiceThenShowsThePopupAndAnswersNull()
		{
			SignIn("alice@example.com", "alice");
			using (var down = new Answer(0))
			{
				ApiConnection.UserTutorialReset(1, Reply);
				Commands.Advance(2f);
				// An unanswered request is sent twice, then the callback gets no data and code -1.
				Assert.Equal(2, down.Hits);
				Assert.Equal(((object)null, -1), replies.Single());
				Assert.Equal(1, Popups());

				// While the popup is up a request is still sent and answered.
				ApiConnection.UserTutorialReset(1, Reply);
				Commands.Advance(2f);
				// Two more hits: the second request is also sent twice while the popup is shown.
				Assert.Equal(4, down.Hits);
				Assert.Equal(2, replies.Count);
				Assert.Equal(1, Popups());
			}
		}

		[Fact]
		public void RepliesAreParsedAsSentWithOrWithoutACallerCallback()
		{
			SignIn("alice@example.com", "alice");
			var alice = server.Store.Users.Single(u => u.Username == "alice");
			alice.Tuto[3] = 1;
			// No callback is given, yet the reply still updates the profile from step 1 to 2.
			ApiConnection.UserTutorialNextStep(3, null);
			Commands.Advance(1f);
			Assert.Equal(2, Main.UserData.profile.adventureTutorialStep);

			// A level element's speeds keep their fractions.
			var enemy = server.Store.Levels.Single(l => l.Id == 1001).Elements.First(e => e.Type == 6001);
			enemy.MoveSpeed = 2.5;
			ApiConnection.LevelLoad(1001, Reply);
			Commands.Advance(1f);
			Assert.Equal(2.5f, ((Renvevo.Level.LevelData)replies.Single().data).objectInstance.SelectMany(l => l).Single(o => o.idBrickInstance == enemy.Id).moveSpeed);

			// Loading the boot data again keeps one copy of each substance.
			int substances = Assets.Materials.physics.Substance.substanceList.Count;
			ApiConnection.RenvevoLoadData(Reply);
			Commands.Advance(1f);
			Assert.Equal(substances, Assets.Materials.physics.Substance.substanceList.Count);
		}

		[Fact]
		public void BootDataNotLoadedLeadsBackToTheConnectionMenu()
		{
			Boot();
			PlayerPrefs.SetString("token", "kept");
			// Only the user id lookup succeeds; every other request gets a 500.
			using (new Answer(path => path.EndsWith("getMyUserId") ? (200, "{\"accessToken\":{\"userId\":\"2\"}}") : (500, "{}")))
			{
				Do("click GUI/PanelStart/BtnStart", "wait 2");
				Assert.Contains("GUI/MenuConnection/BtnLogin", Do("screen"));
			}
		}

		[Fact]
		public void PublishedThumbnailIsUploadedAndShownOnTheLevelCard()
		{
			SignIn("alice@example.com", "alice");
			var texture = new Texture2D(64, 32);
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "thumbnail_7.png"), texture.EncodeToPNG());
			ApiConnection.LevelUploadImage("thumbnail_7.png", "thumbnail_1001.png", "thumbnails_dev", Reply);
			Commands.Advance(1f);
			// An upload answers with the folder and file name joined, and code -1.
			Assert.Equal(((object)"thumbnails_dev/thumbnail_1001.png", -1), replies.Single());
			Assert.True(server.Store.Blobs.ContainsKey("leveldata/thumbnails_dev/thumbnail_1001.png"));

			Do("click GUI/MainMenu/Panel/BtnPlay", "wait 2");
			var card = UnityEngine.Object.FindObjectsOfType<PlayMenuThumbnail>().Single(c => c.LevelData != null && c.LevelData.iD == 1001);
			Assert.Equal(64, card.levelPicture.sprite.texture.width);
			Assert.Equal(32, card.levelPicture.sprite.texture.height);
		}
	}
}
