// Stand-in for the game's server: the in-memory store seeded from seed.json, and the reply shapes the client's parsers read.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class User
	{
		public string Id, Username, Email, Password, Language = "en", MobileId;
		public int SuperUser, Workshop, Soft, Hard, Xp, Honor, Unlocked, Bought, AB, HardChance, Chests;
		public int[] Tuto = new int[5]; // 1 edit, 2 play, 3 adventure, 4 shop
		public Dictionary<string, int> Stats = new();
		public Dictionary<int, int> Inventory = new(); // element id -> remaining
		public Dictionary<int, int> Customs = new(); // customization id -> equipped 0/1
		public Dictionary<int, int> Achievements = new(); // achievement id -> highest level claimed
		public HashSet<string> Claimed = new(), Promos = new();
		public DateTime DailyClaimed;
	}

	public class Elem
	{
		public int Id, Type, Layer = 2, Health, Gravity, Prefab;
		public double X, Y, RotY, RotZ, MoveSpeed, FireSpeed;
		public string Code, Complex;
		public Dictionary<string, int> Flags = new();
	}

	public class Ground { public int Id, Ghost, Health; public string Data; }

	public class Mission
	{
		public int Type = 1, NbStar, Island, Center, Jetpack, Dash, Melee, Shoot, Move = 1, Jump = 1;
		public int[] Limits = new int[3];
		public string Data;
		public Dictionary<int, int> Inventory = new(), Blocks = new();
	}

	public class Level
	{
		public int Id, MapIndex, Universe = 1, Theme, Width, Height, LastElementId, LastGround, Plays, Successes, Deaths, SoftStock, HardStock, From;
		public string Owner, Name = "unNamed", Variables;
		public bool Published, Featured;
		public DateTime Created, PublishedAt;
		public double BestTime;
		public string BestTimeUser;
		public List<Elem> Elements = new();
		public List<Ground> Grounds = new();
		public Mission Mission; // a mission's id is its level's id
		public Dictionary<string, int> Grades = new();
	}

	public class Score { public int Stars, BestScore; public double BestTime; public DateTime LastReward = new(2016, 1, 1, 0, 0, 0, DateTimeKind.Utc), ModClaimed; }
	public class PrefabObj { public int Id, Element; public string User, Name, Config; }
	public class PrefabCode { public int Id; public string User, Name, Code; }

	public static class J
	{
		public static JObject O(params object[] kv)
		{
			var o = new JObject();
			for (int i = 0; i < kv.Length; i += 2) o[(string)kv[i]] = V(kv[i + 1]);
			return o;
		}
		public static JToken V(object v) => v switch { null => JValue.CreateNull(), JToken t => t, DateTime d => Date(d), _ => JToken.FromObject(v) };
		public static JArray A<T>(IEnumerable<T> xs, Func<T, JToken> f) => new(xs.Select(f));
		public static string Date(DateTime d) => d.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
		public static T Clone<T>(T x) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(x));
	}

	public class Store
	{
		public JObject Settings;
		public JArray Ranks, Elements, Substances, Chests, Customizations, Achievements, PayBundles, CurrencyBundles, PromoCodes;
		public List<User> Users;
		public List<Level> Levels = new();
		public Dictionary<string, string> Tokens = new(); // token -> user id
		public Dictionary<string, Score> Scores = new(); // "user:level"
		public List<PrefabObj> PrefabObjects = new();
		public List<PrefabCode> PrefabCodes = new();
		public Dictionary<string, byte[]> Blobs = new();
		public List<JObject> Payments = new(), Reports = new();

		public static readonly Dictionary<string, string> StatNames = new()
		{
			["NB_LEVEL_SUCCEED"] = "nbLevelSucceed", ["LEVELS_PUBLISHED"] = "levelsPublished", ["OBJECTS_COLLECTED"] = "objectsCollected",
			["FOUR_TO_FIVE_STARS_LEVELS"] = "fourToFiveStarsLevels", ["NB_TIME_LEVEL_PLAYED_BY_OTHER_PLAYER"] = "nbTimeLevelPlayedByOtherPlayer",
			["OBJECTS_REPROGRAMMED"] = "objectsReprogrammed", ["COMMUNITY_LEVEL_PLAYED"] = "communityLevelsPlayed", ["ENEMY_KILLED"] = "enemiesKilled",
			["DAILY_MISSION_SUCCEEDED"] = "dailyMissionSucceeded", ["COLLECTIBLES_COLLECTED"] = "collectiblesCollected", ["LEVELS_MARKED"] = "levelsMarked",
			["BUILD_MISSION_SUCCEEDED"] = "buildMissionsSucceeded", ["CODE_MISSION_SUCCEEDED"] = "codeMissionsSucceeded",
		};
		static readonly string[] StatKeys = { "nbJumps", "nbDeath", "nbLevelSucceed", "nbMissionLevelSucceed", "nbTotalStars", "levelsUnlocked", "levelsPublished",
			"objectsCollected", "fourToFiveStarsLevels", "nbTimeLevelPlayedByOtherPlayer", "objectsReprogrammed", "communityLevelsPlayed", "enemiesKilled",
			"dailyMissionSucceeded", "collectiblesCollected", "levelsMarked", "buildMissionsSucceeded", "codeMissionsSucceeded", "nbOtherLevelShared", "sharingRewardToGet" };

		public static Store Load(string path)
		{
			var seed = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
			var s = new Store
			{
				Settings = (JObject)seed["settings"], Ranks = (JArray)seed["ranks"], Elements = (JArray)seed["elements"], Substances = (JArray)seed["substances"],
				Chests = (JArray)seed["chests"], Customizations = (JArray)seed["customizations"], Achievements = (JArray)seed["achievements"],
				PayBundles = (JArray)seed["payBundles"], CurrencyBundles = (JArray)seed["currencyBundles"], PromoCodes = (JArray)seed["promoCodes"],
				Users = seed["users"].ToObject<List<User>>(),
			};
			var now = DateTime.UtcNow;
			foreach (var jl in seed["levels"])
			{
				var l = jl.ToObject<Level>();
				l.Created = l.PublishedAt = now.AddDays(-(int)(jl["DaysAgo"] ?? 0));
				s.Size(l);
				foreach (var o in jl["Objects"] ?? new JArray())
					l.Elements.Add(new Elem { Id = ++l.LastElementId, Type = (int)o[0], X = (double)o[1], Y = (double)o[2], Health = s.ElemInt((int)o[0], "health"), Gravity = s.ElemInt((int)o[0], "gravity"), MoveSpeed = s.ElemInt((int)o[0], "speed") });
				foreach (var g in jl["GroundRows"] ?? new JArray())
					for (int x = (int)g[0]; x <= (int)g[1]; x++) l.Elements.Add(new Elem { Id = ++l.LastElementId, Type = 2001, X = x, Y = (int)g[2] });
				// The ground's polygons as the client stores them beside its tiles (each shape's outline, centred): Pos, then the points.
				foreach (var g in jl["Polygons"] ?? new JArray())
				{
					var n = g.Select(v => (double)v).ToArray();
					var points = Enumerable.Range(1, n.Length / 2 - 1).Select(i => J.O("x", n[2 * i], "y", n[2 * i + 1]));
					var data = J.O("Pos", J.O("x", n[0], "y", n[1]), "Points", new JArray(points), "Ghost", 0, "ID", ++l.LastGround, "Health", 5);
					l.Grounds.Add(new Ground { Id = l.LastGround, Health = 5, Data = data.ToString(Formatting.None) });
				}
				s.Levels.Add(l);
			}
			return s;
		}

		public int Setting(string k) => (int)Settings[k];
		public void Size(Level l) { if (l.Width == 0) l.Width = Setting("levelWidth"); if (l.Height == 0) l.Height = Setting("levelHeight"); }
		public JObject Element(int id) => (JObject)Elements.FirstOrDefault(e => (int)e["idInfoElement"] == id);
		public int ElemInt(int id, string k) => (int?)Element(id)?[k] ?? 0;
		public JObject Chest(int id) => (JObject)Chests.FirstOrDefault(c => (int)c["idInfoChest"] == id);
		public User UserById(string id) => Users.FirstOrDefault(u => u.Id == id);
		public int NextLevelId() => Levels.Count == 0 ? 1 : Levels.Max(l => l.Id) + 1;

		public User NewUser(string name, string language)
		{
			var u = new User
			{
				Id = (Users.Select(x => int.TryParse(x.Id, out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1).ToString(), Username = name, Language = language ?? "en",
				Soft = Setting("startSoftCurrency"), Hard = Setting("startHardCurrency"), Unlocked = Setting("startSlots"),
				Inventory = Settings["starterInventory"].ToObject<Dictionary<int, int>>(),
			};
			Users.Add(u);
			return u;
		}

		public string NewToken(User u)
		{
			var t = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));
			Tokens[t] = u.Id;
			return t;
		}

		public Score Score(User u, Level l, bool make = false)
		{
			if (u == null) return null;
			string k = u.Id + ":" + l.Id;
			if (!Scores.TryGetValue(k, out var s) && make) Scores[k] = s = new Score();
			return s;
		}

		public int Rank(int honor)
		{
			int r = 0;
			for (int d = 0; d < Ranks.Count; d++)
				for (int i = 0; i < Ranks[d].Count(); i++)
					if (honor > (int)Ranks[d][i]) r = d * 10 + i;
			return r;
		}

		public void Stat(User u, string key, int n = 1) => u.Stats[key] = u.Stats.GetValueOrDefault(key) + n;

		// Opens a chest for a user (its price is taken by the caller): currencies, xp, elements into the inventory, new customizations.
		public JObject OpenChest(User u, JObject chest)
		{
			int soft = (int)chest["softCurrency"], hard = 0, xp = (int)chest["xp"], n = 0;
			u.HardChance += (int)(double)chest["percentageHardCurrency"];
			if (u.HardChance >= 100) { u.HardChance -= 100; hard = (int)chest["hardCurrency"]; }
			u.Soft += soft; u.Hard += hard; u.Xp += xp; u.Chests++;
			var els = new JArray();
			foreach (var ce in chest["ApiInfoChestElement"])
			{
				var pool = Elements.Where(e => (int)e["quality"] == int.Parse((string)ce["quality"]) && (int)e["type"] != 0 && (int)e["type"] != 8
					&& (int)e["idInfoElement"] != 1001 && (int)e["idInfoElement"] != 1002).ToList();
				if (pool.Count == 0) continue;
				int id = (int)pool[(u.Chests + n) % pool.Count]["idInfoElement"], q = (int)ce["quantity"];
				u.Inventory[id] = u.Inventory.GetValueOrDefault(id) + q;
				els.Add(J.O("idChestElement", ++n, "apiChestIdChest", u.Chests, "apiInfoElementIdInfoElement", id, "quantity", q));
			}
			var cus = new JArray();
			foreach (var c in Customizations.Where(c => !u.Customs.ContainsKey((int)c["idCustomization"])).Take((int?)chest["customizationCount"] ?? 0).ToList())
			{
				u.Customs[(int)c["idCustomization"]] = 0;
				cus.Add(CU(c, u));
			}
			return J.O("idChest", u.Chests, "api_User_idUser", u.Id, "keyName", chest["keyName"], "softCurrency", soft, "hardCurrency", hard, "xp", xp,
				"newCustomizations", cus, "ApiChestElement", els);
		}

		// Shapes: P profile, S statistics, CU customization, L level, EL element, M mission, Sc score.
		public JObject P(User u, int? reward = null)
		{
			var p = J.O("api_User_idUser", u.Id, "softCurrency", u.Soft, "hardCurrency", u.Hard, "xp", u.Xp, "level", 1 + u.Xp / Setting("xpPerLevel"),
				"nbLevelUnlocked", u.Unlocked, "nbLevelBought", u.Bought, "editTutorialStep", u.Tuto[1], "playTutorialStep", u.Tuto[2],
				"adventureTutorialStep", u.Tuto[3], "shopTutorialStep", u.Tuto[4], "ABTestingNumber", u.AB, "rank", Rank(u.Honor), "honor", u.Honor);
			if (reward != null) p["Reward"] = J.O("softCurrency", reward.Value);
			return p;
		}

		public JObject S(User u)
		{
			var s = J.O("apiUserIdUser", u.Id);
			foreach (var k in StatKeys) s[k] = u.Stats.GetValueOrDefault(k);
			return s;
		}

		public JObject CU(JToken c, User u)
		{
			int eq = 0;
			bool own = u != null && u.Customs.TryGetValue((int)c["idCustomization"], out eq);
			return J.O("idCustomization", c["idCustomization"], "name", c["name"], "type", c["type"], "quality", c["quality"], "cost", c["cost"], "inInventory", own, "isEquiped", eq);
		}

		public JObject Sc(Score s, Level l) => J.O("stars", s.Stars, "bestScore", s.BestScore, "bestTime", s.BestTime, "lastRewardDate", s.LastReward,
			"possibleReward", s.LastReward.Date < DateTime.UtcNow.Date ? Setting("levelReward") : 0, "numberNote", l.Grades.Count);

		public JObject L(Level l, User u, bool full)
		{
			var score = Score(u, l) ?? new Score();
			var o = J.O("idLevelData", l.Id, "apiUserIdUser", l.Owner, "name", l.Name, "type", 0, "isActive", 1, "isPublished", l.Published ? 1 : 0, "isShared", 0,
				"isMission", l.Mission != null ? 1 : 0, "lastElementId", l.LastElementId, "lastGroundPolygonId", l.LastGround, "createDate", l.Published ? l.PublishedAt : l.Created,
				"ApiLevelDataLevelContent", J.O("levelDataIdLevelData", l.Id, "mapIndex", l.MapIndex, "universe", l.Universe, "theme", l.Theme,
					"levelHeight", l.Height, "levelWidth", l.Width, "levelVariables", l.Variables),
				"isCreatedBy", J.O("username", UserById(l.Owner)?.Username ?? ""),
				"ApiLevelDataPublish", !l.Published ? null : J.O("apiLeveldataIdleveldata", l.Id, "apiLevelDataPublishFromIdLevelData", l.From, "nbPlays", l.Plays,
					"nbUniquePlays", Scores.Keys.Count(k => k.EndsWith(":" + l.Id)), "totalSuccessfulGame", l.Successes,
					"funGradeAverage", l.Grades.Count == 0 ? 0.0 : l.Grades.Values.Average(), "difficulty", l.Plays == 0 ? 0.0 : 100.0 * l.Successes / l.Plays,
					"softCurrencyStock", l.SoftStock, "hardCurrencyStock", l.HardStock, "bestTime", l.BestTime,
					"bestTimeUser", l.BestTimeUser == null ? null : J.O("username", l.BestTimeUser)),
				"ApiLevelScore", l.Mission != null && Score(u, l) == null ? null : Sc(score, l));
			if (full)
			{
				o["ApiElements"] = J.A(l.Elements, e => EL(e, l.Id));
				o["ApiGroundPolygons"] = J.A(l.Grounds, g => J.O("idGroundPolygon", g.Id, "apiLevelDataIdLevelData", l.Id, "ghost", g.Ghost, "health", g.Health, "polygonsData", g.Data ?? "empty"));
			}
			return o;
		}

		public static readonly string[] FlagKeys = { "ghost", "wasPlacedByLD", "canMove", "canRotate", "canFlip", "canProgram", "canClone", "canDelete", "canSetLayer" };

		public JObject EL(Elem e, int level)
		{
			var m = J.O("apiElementIdElement", e.Id, "apiElementApiLevelDataIdLevelData", level);
			foreach (var k in FlagKeys) m[k] = e.Flags.GetValueOrDefault(k);
			return J.O("idElement", e.Id, "apiLevelDataIdLevelData", level, "type", e.Type, "layer", e.Layer, "health", e.Health, "positionX", e.X, "positionY", e.Y,
				"ApiElementObject", J.O("apiElementIdElement", e.Id, "apiElementApiLevelDataIdLevelData", level, "gravity", e.Gravity, "moveSpeed", e.MoveSpeed,
					"fireSpeed", e.FireSpeed, "apiPrefabObjectIdPrefabObject", e.Prefab, "rotationY", e.RotY, "rotationZ", e.RotZ),
				"ApiElementMission", m,
				"ApiElementComplex", e.Complex == null ? null : J.O("complexData", e.Complex),
				"ApiElementCode", e.Code == null ? null : J.O("codeBlock", e.Code));
		}

		// The preview list reads missionData as a parsed array, the single mission as a JSON string.
		public JObject M(Level l, bool parsed)
		{
			var m = l.Mission;
			return J.O("idMission", l.Id, "apiLevelDataIdLevelData", l.Id, "missionType", m.Type, "nbStarToUnblock", m.NbStar, "islandIndex", m.Island,
				"centerCameraActive", m.Center, "blockLimit1", m.Limits[0], "blockLimit2", m.Limits[1], "blockLimit3", m.Limits[2],
				"jetpack", m.Jetpack, "dash", m.Dash, "melee", m.Melee, "shoot", m.Shoot, "move", m.Move, "jump", m.Jump,
				"missionData", m.Data == null ? null : parsed ? JArray.Parse(m.Data) : m.Data,
				"ApiMissionInventory", J.A(m.Inventory, kv => J.O("apiInfoElementIdInfoElement", kv.Key, "quantity", kv.Value)),
				"ApiMissionCodeBlockAuthorized", J.A(m.Blocks, kv => J.O("idCodeBlock", kv.Key, "quantity", kv.Value)));
		}

		public JObject PO(PrefabObj p) => J.O("idPrefab", p.Id, "idPrefabObject", p.Id, "apiUserIdUser", p.User, "name", p.Name, "codeBlock", p.Config,
			"configuration", p.Config, "apiInfoElementIdInfoElement", p.Element);
		public JObject PC(PrefabCode p) => J.O("idPrefabCode", p.Id, "apiUserIdUser", p.User, "name", p.Name, "codeBlock", p.Code);
	}
}
