// Stand-in for the game's server: levels, community lists, scores, missions, elements, ground polygons and prefabs.
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		void RegisterLevels()
		{
			On("POST ApiLevelData/createVoidLevelOnTheMap", c =>
			{
				int map = c.I("MapIndex"), universe = c.I("Universe");
				if (universe < 1 || universe > 3) throw new Fail(422, "bad universe");
				FreeSlot(c.U, map);
				var l = new Level { Id = S.NextLevelId(), Owner = c.U.Id, MapIndex = map, Universe = universe, Created = DateTime.UtcNow };
				S.Size(l);
				S.Levels.Add(l);
				// A level just made has no polygon record yet: the client makes its store and uploads the first outlines.
				var made = S.L(l, c.U, true);
				made.Remove("ApiGroundPolygons");
				return J.O("ApiLevelData", made);
			});
			On("GET ApiLevelData/getOneLevelDataInfo", c => J.O("ApiLevelData", S.L(Readable(c, c.U), c.U, true)));
			On("GET ApiLevelData/getUserLevelPreview", c => J.O("ApiLevelsData", J.A(S.Levels.Where(l => l.Owner == c.U.Id && l.Mission == null).OrderBy(l => l.MapIndex), l => S.L(l, c.U, false))));
			On("PATCH ApiLevelData/publishLevel", c =>
			{
				var l = Own(c, "IdLevelData");
				if (l.Mission != null) throw new Fail(422, "a mission is not published");
				if (!l.Published) S.Stat(c.U, "levelsPublished");
				l.Published = true;
				l.PublishedAt = DateTime.UtcNow;
				l.Name = string.IsNullOrWhiteSpace(c.S("Name")) ? l.Name : c.S("Name");
				return J.O("ApiLevelData", S.L(l, c.U, true));
			});
			var sorts = new Dictionary<string, Func<IEnumerable<Level>, User, IEnumerable<Level>>>
			{
				["ByCreateDate"] = (ls, u) => ls.OrderByDescending(l => l.PublishedAt),
				["ByPopularity"] = (ls, u) => ls.OrderByDescending(l => l.Grades.Count == 0 ? 0 : l.Grades.Values.Average()).ThenByDescending(l => l.Plays),
				["ByDifficulty"] = (ls, u) => ls.OrderBy(l => l.Plays == 0 ? 100.0 : 100.0 * l.Successes / l.Plays),
				["Featured"] = (ls, u) => ls.Where(l => l.Featured).OrderByDescending(l => l.PublishedAt),
				["BookMark"] = (ls, u) => ls.Where(l => l.Grades.ContainsKey(u.Id)).OrderByDescending(l => l.PublishedAt),
			};
			foreach (var (name, sort) in sorts)
				On("GET ApiLevelData/getPublishLevelPreview" + name, c =>
				{
					int day = c.I("Day", 0);
					var ls = S.Levels.Where(l => l.Published && l.Mission == null && (day <= 0 || l.PublishedAt >= DateTime.UtcNow.AddDays(-day)));
					return Page(c, sort(ls, c.U));
				});
			On("GET ApiLevelData/getPublishLevelPreviewBySearchBar", c =>
				Page(c, S.Levels.Where(l => l.Published && l.Mission == null && l.Name.Contains(c.S("Keyword") ?? "", StringComparison.OrdinalIgnoreCase)).OrderByDescending(l => l.PublishedAt)));
			On("GET ApiLevelData/getPublishLevelPreviewOfTheDay", c => J.O("ApiLevelsData", J.A(OfTheDay(c.U), l => S.L(l, c.U, false))));
			On("POST ApiLevelData/makePersonalCopy", c =>
			{
				var src = Readable(c, c.U);
				int map = c.I("MapIndex");
				FreeSlot(c.U, map);
				var l = J.Clone(src);
				l.Id = S.NextLevelId(); l.Owner = c.U.Id; l.MapIndex = map; l.From = src.Id; l.Mission = null; l.Published = l.Featured = false;
				l.Plays = l.Successes = l.Deaths = l.SoftStock = l.HardStock = 0; l.BestTime = 0; l.BestTimeUser = null; l.Grades.Clear();
				l.Created = DateTime.UtcNow;
				S.Levels.Add(l);
				return J.O("ApiLevelData", S.L(l, c.U, true));
			});
			On("POST ApiLevelData/createVoidMissionLevel", c =>
			{
				God(c);
				int id = c.I("ChosenLevelId", 0);
				if (id > 0 && S.Levels.Any(l => l.Id == id)) throw new Fail(422, "level id already used");
				var l = new Level { Id = id > 0 ? id : S.NextLevelId(), Owner = c.U.Id, Mission = new Mission { Move = 0, Jump = 0 }, Created = DateTime.UtcNow };
				S.Size(l);
				S.Levels.Add(l);
				return J.O("ApiLevelData", S.L(l, c.U, true));
			});
			On("DELETE ApiLevelData/deleteLevel", c =>
			{
				var l = Own(c, "IdLevelData");
				S.Levels.Remove(l);
				foreach (var k in S.Scores.Keys.Where(k => k.EndsWith(":" + l.Id)).ToList()) S.Scores.Remove(k);
				return J.O();
			});
			On("PATCH ApiLevelDataLevelContents/patchLevelVariables", c =>
			{
				var l = Own(c, "IdLevelData");
				l.Variables = c.S("LevelVariables");
				return J.O("ApiLevelData", S.L(l, c.U, true));
			});
			On("PATCH ApiLevelDataLevelContents/patchTheme", c =>
			{
				var l = Own(c, "IdLevelData");
				l.Theme = c.I("Theme");
				return J.O("ApiLevelData", S.L(l, c.U, true));
			});

			// Scores and community statistics.
			On("GET APILevelScores/play", c => Play(c, c.U));
			On("GET APILevelScores/playAsGuest", c => Play(c, null), false);
			On("PATCH APILevelScores/levelSucceed", c =>
			{
				var u = c.U;
				var l = Readable(c, u);
				var sc = S.Score(u, l, true);
				double time = c.D("Time", 0);
				sc.BestScore = Math.Max(sc.BestScore, c.I("Score", 0));
				if (time > 0 && (sc.BestTime == 0 || time < sc.BestTime)) sc.BestTime = time;
				if (time > 0 && (l.BestTime == 0 || time < l.BestTime)) { l.BestTime = time; l.BestTimeUser = u.Username; }
				l.Successes++;
				S.Stat(u, "nbLevelSucceed");
				int reward = 0;
				if (u.Id != l.Owner && sc.LastReward < DateTime.UtcNow.Date)
				{
					reward = S.Setting("levelReward");
					u.Soft += reward;
					u.Honor += S.Setting("levelHonor");
					sc.LastReward = DateTime.UtcNow;
					l.SoftStock += S.Setting("stockPerSuccess");
				}
				return J.O("Result", J.O("ApiUserData", S.P(u, reward), "ApiUserStat", S.S(u)));
			});
			On("PATCH APILevelScores/giveAFunGradeToALevel", c =>
			{
				var l = Readable(c, c.U);
				int grade = c.I("FunGrade");
				if (grade < 0 || grade > 5) throw new Fail(422, "bad grade");
				if (!l.Grades.ContainsKey(c.U.Id)) S.Stat(c.U, "levelsMarked");
				l.Grades[c.U.Id] = grade;
				return J.O();
			});
			On("PATCH ApiLevelScores/death", c =>
			{
				Readable(c, c.U).Deaths++;
				S.Stat(c.U, "nbDeath");
				return J.O();
			});
			On("GET ApiLevelScores/hasAlreadyPlayThisLevel", c => J.O("hasPlay", S.Score(c.U, Readable(c, c.U)) != null ? "true" : "false"));
			On("POST ApiLevelReports/reportLevelData", c =>
			{
				var l = Readable(c, c.U);
				S.Reports.Add(J.O("idLevelData", l.Id, "apiUserIdUser", c.U.Id, "reason", c.I("Reason", 0), "commentary", c.S("Commentary"), "createDate", DateTime.UtcNow));
				return J.O();
			});
			On("PATCH ApiInfoMissionOfDays/acquireCurrencyRewardForMOD", c =>
			{
				var l = Find(c.I("IdLevelData"));
				var sc = S.Score(c.U, l);
				var today = DateTime.UtcNow.Date;
				if (!OfTheDay(c.U).Contains(l) || sc == null || sc.LastReward < today || sc.ModClaimed >= today) throw new Fail(422, "no reward for this level today");
				sc.ModClaimed = DateTime.UtcNow;
				c.U.Soft += S.Setting("modReward");
				return J.O("ApiLevelData", S.L(l, c.U, false));
			});

			// Missions (a mission's id is its level's id).
			On("GET ApiMissions/findAllMissionPreview", c => J.O("Result", J.A(S.Levels.Where(l => l.Mission != null).OrderBy(l => l.Mission.Island).ThenBy(l => l.MapIndex), l =>
			{
				var o = J.O("ApiLevelData", S.L(l, c.U, false), "ApiMission", S.M(l, true));
				if (S.Score(c.U, l) is Score sc) o["ApiLevelScore"] = S.Sc(sc, l);
				return o;
			})));
			// A guest plays a shared mission too.
			On("GET ApiMissions/playMissionLevel", c =>
			{
				var l = MissionLevel(c);
				var o = J.O("ApiLevelData", S.L(l, c.User, true), "ApiMission", S.M(l, false));
				if (S.Score(c.User, l) is Score sc) o["ApilevelScore"] = S.Sc(sc, l);
				return J.O("Result", o);
			}, false);
			On("PATCH ApiMissions/patchMission", c =>
			{
				God(c);
				var l = MissionLevel(c);
				var m = l.Mission;
				m.Jetpack = c.I("Jetpack", m.Jetpack); m.Dash = c.I("Dash", m.Dash); m.Melee = c.I("Melee", m.Melee); m.Shoot = c.I("Shoot", m.Shoot);
				m.Move = c.I("Move", m.Move); m.Jump = c.I("Jump", m.Jump); m.Center = c.I("CenterCameraActive", m.Center);
				m.Limits[1] = c.I("BlockLimit2", m.Limits[1]); m.Limits[2] = c.I("BlockLimit3", m.Limits[2]); m.NbStar = c.I("NbStarToUnblock", m.NbStar);
				l.MapIndex = c.I("MapIndex", l.MapIndex); m.Island = c.I("IslandIndex", m.Island);
				if (c.S("MissionData") is string data) m.Data = MissionData(data);
				return J.O("ApiLevelData", S.L(l, c.U, true));
			});
			On("PATCH ApiMissions/missionSucceed", c =>
			{
				var u = c.U;
				var l = MissionLevel(c);
				var sc = S.Score(u, l, true);
				int stars = Math.Clamp(c.I("Stars", 0), 0, 3), won = Math.Max(0, stars - sc.Stars), reward = won * S.Setting("starReward");
				double time = c.D("Time", 0);
				sc.Stars += won;
				sc.BestScore = Math.Max(sc.BestScore, c.I("Score", 0));
				if (time > 0 && (sc.BestTime == 0 || time < sc.BestTime)) sc.BestTime = time;
				sc.LastReward = DateTime.UtcNow;
				u.Soft += reward;
				S.Stat(u, "nbMissionLevelSucceed");
				S.Stat(u, "nbTotalStars", won);
				if (l.Mission.Island == 1) S.Stat(u, "buildMissionsSucceeded");
				if (l.Mission.Island == 2 || l.Mission.Type == 2) S.Stat(u, "codeMissionsSucceeded");
				return J.O("Result", J.O("ApiUserStat", S.S(u), "ApiLevelScore", S.Sc(sc, l), "rewards", new JArray(J.O("softCurrency", reward))));
			});
			On("POST ApiMissionCodeBlockAuthorizeds/patchMissionCodeBlockAuthorized", c =>
			{
				God(c);
				var l = MissionLevel(c);
				int block = c.I("IdCodeBlock");
				if (block < 0 || block > 84) throw new Fail(422, "bad code block");
				l.Mission.Blocks[block] = c.I("Quantity");
				return J.O("ApiLevelData", S.L(l, c.U, true));
			});
			On("POST ApiMissionInventories/patchMissionElementInventory", c =>
			{
				God(c);
				var l = MissionLevel(c);
				int id = c.I("IdInfoElement");
				if (S.Element(id) == null) throw new Fail(422, "unknown element");
				l.Mission.Inventory[id] = c.I("Quantity");
				return J.O();
			});

			// Elements: a refused change answers 200 with {Result:{Error:{message}}}, as the element parsers read it.
			On("POST ApiElements/createElementUsingInventory", c => ElementReply(c, () => J.O("ApiElement", PutElement(c.U, c.Form))));
			On("POST ApiElements/createArrayElementsUsingInventory", c => ElementReply(c, () =>
			{
				JObject last = null;
				foreach (var f in List(c.Req("ListElement"))) last = PutElement(c.U, f);
				return J.O("ApiElement", last ?? new JObject());
			}));
			On("POST ApiElements/createDeleteArrayElementsUsingInventory", c => ElementReply(c, () =>
			{
				var l = Own(c, "IdLevelData");
				foreach (var f in List(c.S("ListElementDelete") ?? "[]")) DeleteElement(c.U, l, int.Parse(f["IdElement"]), false);
				foreach (var f in List(c.S("ListElementCreate") ?? "[]")) PutElement(c.U, f);
				return J.O();
			}));
			On("PATCH ApiElements/patchElement", c => ElementReply(c, () =>
			{
				var l = Own(c, "ApiLevelDataIdLevelData");
				var e = l.Elements.Find(x => x.Id == c.I("IdElement")) ?? throw new Fail(404, "no such element");
				ApplyElement(c, e);
				return J.O("ApiElement", S.EL(e, l.Id));
			}));
			On("DELETE ApiElements/deleteElementUsingInventory", c => ElementReply(c, () =>
				J.O("ApiElement", DeleteElement(c.U, Own(c, "ApiLevelDataIdLevelData"), c.I("IdElement"), true))));
			On("DELETE ApiElements/deleteListElementUsingInventory", c => ElementReply(c, () =>
			{
				var l = Own(c, "ApiLevelDataIdLevelData");
				JObject last = null;
				foreach (var id in JArray.Parse(c.Req("IdElement"))) last = DeleteElement(c.U, l, (int)id, false) ?? last;
				return J.O("ApiElement", last ?? new JObject());
			}));
			On("PATCH ApiElementCodes/patchElementCode", c => ElementReply(c, () =>
			{
				var l = Own(c, "IdLevelData");
				var e = l.Elements.Find(x => x.Id == c.I("IdElement")) ?? throw new Fail(404, "no such element");
				e.Code = c.Req("CodeBlock");
				return J.O("ApiElement", S.EL(e, l.Id));
			}));
			On("POST ApiGroundPolygons/createOrPatchGroundPolygon", c => GroundReply(() =>
			{
				var l = Own(c, "IdLevelData");
				int id = c.I("IdGroundPolygon");
				var g = l.Grounds.Find(x => x.Id == id);
				if (g == null) l.Grounds.Add(g = new Ground { Id = id });
				g.Ghost = c.I("Ghost", g.Ghost); g.Health = c.I("Health", g.Health); g.Data = c.S("PolygonsData") ?? g.Data;
				l.LastGround++;
				return J.O("ApiGroundPolygon", J.O("idGroundPolygon", g.Id, "apiLevelDataIdLevelData", l.Id, "ghost", g.Ghost, "health", g.Health, "polygonsData", g.Data));
			}));
			On("DELETE ApiGroundPolygons/deleteGroundPolygon", c => GroundReply(() =>
			{
				var l = Own(c, "IdLevelData");
				l.Grounds.Remove(l.Grounds.Find(x => x.Id == c.I("IdGroundPolygon")) ?? throw new Fail(404, "no such ground polygon"));
				return J.O();
			}));

			// Prefab objects (customised elements) and prefab codes (saved code blocks).
			On("POST ApiPrefabObjects/createNewElementPrefab", c => J.O("ApiPrefabObject", S.PO(NewPrefab(c, c.Req("CodeBlock")))));
			On("POST ApiPrefabObjects/createNewPrefabObject", c => J.O("ApiPrefabObject", S.PO(NewPrefab(c, c.Req("Configuration")))));
			On("DELETE ApiPrefabObjects/deletePrefabObjectById", c =>
			{
				var p = S.PrefabObjects.Find(x => x.Id == c.I("IdPrefabObject") && x.User == c.U.Id) ?? throw new Fail(404, "no such prefab");
				S.PrefabObjects.Remove(p);
				return J.O("ApiPrefabObject", S.PO(p));
			});
			On("POST ApiPrefabCodes/createNewPrefabCode", c =>
			{
				var p = new PrefabCode { Id = S.PrefabCodes.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1, User = c.U.Id, Name = c.S("Name") ?? "", Code = c.S("CodeBlock") ?? "[]" };
				S.PrefabCodes.Add(p);
				return J.O("ApiPrefab", S.PC(p));
			});
			On("PATCH ApiPrefabCodes/patchName", c => { var p = Code(c, "IdPrefab"); p.Name = c.Req("Name"); return J.O("ApiPrefab", S.PC(p)); });
			On("PATCH ApiPrefabCodes/patchCodeBlock", c => { var p = Code(c, "IdPrefab"); p.Code = c.Req("CodeBlock"); return J.O("ApiPrefab", S.PC(p)); });
			On("DELETE ApiPrefabCodes/deletePrefabCodeById", c => { var p = Code(c, "IdPrefabCode"); S.PrefabCodes.Remove(p); return J.O("ApiPrefab", S.PC(p)); });
		}

		Level Find(int id) => S.Levels.Find(l => l.Id == id) ?? throw new Fail(404, "no such level");

		Level Own(Ctx c, string key)
		{
			var l = Find(c.I(key));
			return l.Owner == c.U.Id || c.U.SuperUser != 0 ? l : throw new Fail(403, "not your level");
		}

		// Published levels and missions are readable by all; other levels by their owner only.
		Level Readable(Ctx c, User u)
		{
			var l = Find(c.I("IdLevelData"));
			return l.Published || l.Mission != null || (u != null && (l.Owner == u.Id || u.SuperUser != 0)) ? l : throw new Fail(403, "level not published");
		}

		Level MissionLevel(Ctx c) => S.Levels.Find(l => l.Id == c.I("IdMission") && l.Mission != null) ?? throw new Fail(404, "no such mission");
		void God(Ctx c) { if (c.U.SuperUser == 0) throw new Fail(403, "level designers only"); }

		void FreeSlot(User u, int map)
		{
			if (map < 0) throw new Fail(422, "bad map index");
			if (map > u.Unlocked) throw new Fail(422, "this slot is locked");
			if (S.Levels.Any(l => l.Owner == u.Id && l.Mission == null && l.MapIndex == map)) throw new Fail(422, "this slot already holds a level");
		}

		JObject Page(Ctx c, IEnumerable<Level> ls)
		{
			int page = Math.Max(1, c.I("Page", 1)), limit = Math.Max(1, c.I("Limit", 24));
			return J.O("ApiLevelsData", J.A(ls.Skip((page - 1) * limit).Take(limit), l => S.L(l, c.U, false)));
		}

		// The levels of the day: a few of the most recent published levels of other players, changing each day.
		List<Level> OfTheDay(User u)
		{
			var recent = S.Levels.Where(l => l.Published && l.Mission == null && l.Owner != u.Id).OrderByDescending(l => l.PublishedAt).Take(100).ToList();
			int n = Math.Min(S.Setting("missionsOfTheDay"), recent.Count), day = (int)(DateTime.UtcNow.Date - DateTime.UnixEpoch).TotalDays;
			return Enumerable.Range(0, n).Select(i => recent[(day + i) % recent.Count]).ToList();
		}

		JObject Play(Ctx c, User u)
		{
			var l = Readable(c, u);
			if (u == null && !l.Published) throw new Fail(403, "level not published");
			l.Plays++;
			if (u != null && u.Id != l.Owner)
			{
				S.Score(u, l, true);
				S.Stat(u, "communityLevelsPlayed");
				if (S.UserById(l.Owner) is User owner) S.Stat(owner, "nbTimeLevelPlayedByOtherPlayer");
			}
			// A play from a shared link counts for the sharing user, a guest's play too.
			if (u?.Id != l.Owner && S.UserById(c.S("IdUserShare") ?? "") is User sharer && sharer != u) { S.Stat(sharer, "nbOtherLevelShared"); S.Stat(sharer, "sharingRewardToGet"); }
			return J.O("ApiLevelData", S.L(l, u, true));
		}

		// Mission data arrives as one JSON object (or "null"); the parsers read it as an array whose first entry has previousMissionIds.
		static string MissionData(string data)
		{
			if (string.IsNullOrWhiteSpace(data) || data.Trim() == "null" || data.Trim() == "\"null\"") return null;
			JToken t;
			try { t = JToken.Parse(data); } catch (Exception) { throw new Fail(422, "bad MissionData"); }
			var a = t as JArray ?? new JArray(t);
			foreach (var o in a.OfType<JObject>()) if (o["previousMissionIds"] == null) o["previousMissionIds"] = null;
			return a.ToString(Newtonsoft.Json.Formatting.None);
		}

		static readonly string[][] FormFlags = { new[] { "Ghost", "ghost" }, new[] { "WasPlacedByLD", "wasPlacedByLD" },
			new[] { "CanMove", "canMove" }, new[] { "CanRotate", "canRotate" }, new[] { "CanFlip", "canFlip" }, new[] { "CanProgram", "canProgram" },
			new[] { "CanClone", "canClone" }, new[] { "CanDelete", "canDelete" }, new[] { "CanSetLayer", "canSetLayer" } };

		void ApplyElement(Ctx c, Elem e)
		{
			e.Layer = c.I("Layer", e.Layer);
			if (e.Layer < 0 || e.Layer > 3) throw new Fail(422, "bad layer");
			e.Health = c.I("Health", e.Health);
			e.X = c.D("PositionX", e.X); e.Y = c.D("PositionY", e.Y); e.RotY = c.D("RotationY", e.RotY); e.RotZ = c.D("RotationZ", e.RotZ);
			e.Gravity = (int)c.D("Gravity", e.Gravity); e.MoveSpeed = c.D("MoveSpeed", e.MoveSpeed); e.FireSpeed = c.D("FireSpeed", e.FireSpeed);
			e.Prefab = c.I("ApiPrefabObjectIdPrefabObject", e.Prefab);
			e.Code = c.S("CodeBlock") ?? e.Code;
			e.Complex = c.S("ComplexData") ?? e.Complex;
			foreach (var f in FormFlags) if (c.S(f[0]) != null) e.Flags[f[1]] = c.I(f[0]);
		}

		// Places (or replaces) one element; a new one takes one from the owner's inventory when the inventory holds that element.
		JObject PutElement(User u, Dictionary<string, string> form)
		{
			var c = new Ctx { Form = form, User = u };
			var l = Own(c, "IdLevelData");
			int id = c.I("IdElement"), type = c.I("Type");
			var e = l.Elements.Find(x => x.Id == id);
			if (e == null)
			{
				var info = S.Element(type) ?? throw new Fail(422, "unknown element " + type);
				if (u.SuperUser == 0 && u.Workshop != 1)
				{
					if (u.Inventory.TryGetValue(type, out int left)) u.Inventory[type] = left > 0 ? left - 1 : throw new Fail(422, "no element " + type + " left in the inventory");
					else if ((int)info["type"] != 0 && (int)info["type"] != 8 && type != 1001 && type != 1002) throw new Fail(422, "element " + type + " is not in the inventory");
				}
				l.Elements.Add(e = new Elem { Id = id, Type = type, Health = (int)info["health"] });
				l.LastElementId = Math.Max(l.LastElementId, id);
			}
			ApplyElement(c, e);
			return S.EL(e, l.Id);
		}

		JObject DeleteElement(User u, Level l, int id, bool must)
		{
			var e = l.Elements.Find(x => x.Id == id);
			if (e == null) return must ? throw new Fail(404, "no such element") : null;
			l.Elements.Remove(e);
			if (u.SuperUser == 0 && u.Inventory.ContainsKey(e.Type)) u.Inventory[e.Type]++;
			return S.EL(e, l.Id);
		}

		// A JSON list of element objects (the client's DataServer) read as forms.
		static List<Dictionary<string, string>> List(string json) =>
			JArray.Parse(json).OfType<JObject>().Select(o => o.Properties().Where(p => p.Value.Type != JTokenType.Null).ToDictionary(p => p.Name, p => (string)p.Value)).ToList();

		static object ElementReply(Ctx c, Func<JObject> f)
		{
			try { return f(); }
			catch (Fail e) when (e.Status != 401) { return J.O("Result", J.O("Error", J.O("statusCode", e.Status, "message", e.Message))); }
		}

		static object GroundReply(Func<JObject> f)
		{
			try { return f(); }
			catch (Fail e) when (e.Status != 401) { return J.O("Error", J.O("statusCode", e.Status, "message", e.Message)); }
		}

		PrefabObj NewPrefab(Ctx c, string config)
		{
			int element = c.I("IdInfoElement");
			if (S.Element(element) == null) throw new Fail(422, "unknown element");
			var p = new PrefabObj { Id = S.PrefabObjects.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1, User = c.U.Id, Name = c.S("Name") ?? "", Config = config, Element = element };
			S.PrefabObjects.Add(p);
			return p;
		}

		PrefabCode Code(Ctx c, string key) => S.PrefabCodes.Find(x => x.Id == c.I(key) && x.User == c.U.Id) ?? throw new Fail(404, "no such prefab code");
	}
}
