// Stand-in for the game's server: accounts, profile, boot data, statistics, achievements, customizations, chests, promo codes and payments.
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		void RegisterUsers()
		{
			On("POST ApiUsers/register", Register, false);
			On("POST ApiUsers/loginEmail", c =>
			{
				var u = S.Users.FirstOrDefault(x => Eq(x.Email, c.S("Email")) && x.Password != null && x.Password == c.S("Password"));
				return u != null ? Token(u, false) : throw new Fail(401, "login failed", J.O("error", J.O("statusCode", 401, "name", "Error", "message", "login failed", "code", "LOGIN_FAILED")));
			}, false);
			On("POST ApiSteam/loginRegisterSteam", c => throw new Fail(401, "the Steam ticket cannot be verified here"), false);
			On("POST ApiSteam/loginRegisterMobile", c =>
			{
				var id = c.Req("MobileID");
				var u = S.Users.FirstOrDefault(x => x.MobileId == id);
				if (u != null) return Token(u, false);
				string name = Uri.UnescapeDataString(c.S("Username") ?? "").Trim(), baseName = name == "" ? "player" : name;
				for (int i = 2; name == "" || S.Users.Any(x => Eq(x.Username, name)); i++) name = baseName + i;
				u = S.NewUser(name, c.S("Language"));
				u.MobileId = id;
				return Token(u, true);
			}, false);
			On("GET ApiUsers/checkIfUsernameExist", c => J.O("Answer", S.Users.Any(u => Eq(u.Username, c.S("Username")))), false);
			On("GET ApiUsers/checkIfEmailExist", c => J.O("Answer", S.Users.Any(u => Eq(u.Email, c.S("Email")))), false);
			On("POST request-password-reset", c => S.Users.Any(u => Eq(u.Email, c.S("email"))) ? J.O() : throw new Fail(404, "email not found"), false);
			On("POST ApiUsers/logout", c => { S.Tokens.Remove(c.Token); return J.O(); });
			On("GET ApiUsers/getMyUserId", c => J.O("accessToken", J.O("id", c.Token, "userId", c.U.Id)));
			On("PATCH ApiUsers/", c => J.O("ApiLevelsData", J.A(S.Levels.Where(l => l.Owner == c.U.Id && l.Mission == null), l => S.L(l, c.U, false))));
			On("GET ApiUsers/getMyUserInfo", c => J.O("ApiUser", ApiUser(c.U, c.Token)));
			On("GET ApiRenvevo/loadRenvevoDataConnected", c => Boot(c.U, c.Token));
			On("GET ApiRenvevo/loadRenvevoDataUnconnected", c => Boot(c.User, c.Token), false);
			On("GET ApiInfoElements/getAllWithCode", c => J.O("ApiInfoElement", S.Elements), false);
			On("GET ApiInfoSubstances/", c => S.Substances, false);
			On("GET ApiInfoChests/getAllInfoChest", c => J.O("ApiInfoChest", S.Chests), false);

			On("PATCH ApiUsersData/tutorialStepAchieveByType", c => Tutorial(c, s => s == -1 ? -1 : s + 1));
			On("PATCH ApiUsersData/tutorialAbortByType", c => Tutorial(c, s => -1));
			On("PATCH ApiUsersData/tutorialResetByType", c => Tutorial(c, s => 0));
			On("PATCH ApiUsersData/setABTesting", c => { c.U.AB = c.I("ABTestValue"); return J.O("ApiUserData", S.P(c.U)); });
			On("PATCH ApiUsersData/buyLevelSlot", c =>
			{
				var u = c.U;
				int rate = S.Setting("hardCurrencyInSoft"), cost = (int)Math.Floor(S.Setting("slotPriceInitial") * Math.Pow(S.Setting("slotPriceCoef"), u.Bought));
				int missing = Math.Max(0, cost - u.Soft), hard = missing == 0 ? 0 : c.B("canUseHardCurrency") ? missing / rate : int.MaxValue;
				bool refused = hard > u.Hard;
				if (!refused) { u.Soft -= cost - missing; u.Hard -= hard; u.Unlocked++; u.Bought++; S.Stat(u, "levelsUnlocked"); }
				return J.O("ApiUserData", J.O("userData", S.P(u), "errorCurrency", refused));
			});
			On("PATCH ApiUsersData/acquireMyCurrencyStockedInLevel", c =>
			{
				var l = Own(c, "IdLevelData");
				c.U.Soft += l.SoftStock; c.U.Hard += l.HardStock;
				l.SoftStock = l.HardStock = 0;
				return J.O("ApiUserData", S.P(c.U));
			});
			On("GET ApiUsersData/getTopRankingForDivision", c =>
			{
				int division = c.I("Rank", S.Rank(c.U.Honor)) / 10, n = 0;
				var top = S.Users.Where(u => S.Rank(u.Honor) / 10 == division).OrderByDescending(u => u.Honor).Take(c.I("XFirst", 50));
				return J.O("ApiUserData", J.A(top, u => J.O("api_User_idUser", u.Id, "rank", S.Rank(u.Honor), "honor", u.Honor, "username", u.Username, "position", ++n)));
			});
			On("PATCH ApiUserStats/incrementStat", c =>
			{
				var name = c.Req("StatName");
				S.Stat(c.U, Store.StatNames.TryGetValue(name, out var k) ? k : Store.StatNames.ContainsValue(name) ? name : throw new Fail(422, "unknown stat " + name));
				return J.O("updatedStat", S.S(c.U));
			});
			On("GET ApiUserStats/getRewardsForSharingLevels", c =>
			{
				var u = c.U;
				u.Soft += u.Stats.GetValueOrDefault("sharingRewardToGet") * S.Setting("shareReward");
				u.Stats["sharingRewardToGet"] = 0;
				return J.O("ApiUserData", S.P(u), "ApiUserStat", S.S(u));
			});
			On("POST ApiUserAchievements/achievementAchieve", c =>
			{
				var u = c.U;
				int id = c.I("IdInfoAchievement"), level = c.I("level");
				var lv = S.Achievements.FirstOrDefault(a => (int)a["idInfoAchievement"] == id)?["ApiInfoAchievementLevel"].FirstOrDefault(x => (int)x["level"] == level)
					?? throw new Fail(404, "no such achievement level");
				if (!u.Claimed.Add(id + ":" + level)) throw new Fail(422, "achievement level already rewarded");
				u.Achievements[id] = Math.Max(level, u.Achievements.GetValueOrDefault(id));
				return J.O("ApiChest", S.OpenChest(u, S.Chest((int)lv["apiInfoChestIdInfoChest"])));
			});
			On("GET UserRewards/retrieveRewardAllDailyMissionCompleted", c =>
			{
				var u = c.U;
				var today = DateTime.UtcNow.Date;
				if (u.DailyClaimed >= today) throw new Fail(422, "daily reward already taken");
				if (OfTheDay(u).Any(l => (S.Score(u, l)?.LastReward ?? default) < today)) throw new Fail(422, "daily missions not all completed");
				u.DailyClaimed = DateTime.UtcNow;
				u.Honor += S.Setting("dailyHonor");
				S.Stat(u, "dailyMissionSucceeded");
				var chest = S.OpenChest(u, S.Chest(S.Setting("dailyChest")));
				return J.O("UserReward", J.O("Chests", new JArray(chest), "userData", S.P(u)));
			});

			On("GET ApiCustomizations/getAllCustomizations", c => J.O("ApiCustomization", J.A(S.Customizations, x => S.CU(x, c.User))), false);
			On("GET ApiCustomizationInventories/getEquipedCustomizations", c => CustomInventory(c.U, true));
			On("GET ApiCustomizationInventories/getCustomizationInventory", c => CustomInventory(c.U, false));
			On("POST ApiCustomizationInventories/addToCustomizationInventory", c =>
			{
				var u = c.U;
				var cu = Customization(c.I("IdCustomization"));
				int id = (int)cu["idCustomization"], cost = (int)cu["cost"];
				if (u.Customs.ContainsKey(id)) throw new Fail(422, "already owned");
				if (u.Soft < cost) throw new Fail(422, "not enough soft currency");
				u.Soft -= cost;
				u.Customs[id] = 0;
				if (c.B("equipOnAdd")) Equip(u, (string)cu["type"], id);
				return CustomInventory(u, false);
			});
			On("PATCH ApiCustomizationInventories/setCustomization", c =>
			{
				var u = c.U;
				int id = c.I("IdCustomization");
				if (id < 0) Equip(u, new[] { "fur", "hat", "clothes", "stick" }[Math.Clamp(-id, 1, 4) - 1], 0); // a default item: -1 fur ... -4 stick
				else if (!u.Customs.ContainsKey(id)) throw new Fail(422, "customization not owned");
				else Equip(u, (string)Customization(id)["type"], id);
				return J.O("ApiCustomizationInventory", id);
			});

			On("PATCH ApiChests/openABuyableChestWithHardTransfer", c =>
			{
				var u = c.U;
				var chest = S.Chest(c.I("IdInfoChest")) ?? throw new Fail(404, "no such chest");
				int transfer = Math.Max(0, c.I("HardCurrency", 0)), costSoft = (int)chest["costSoftCurrency"], costHard = (int)chest["costHardCurrency"];
				int soft = u.Soft + transfer * S.Setting("hardCurrencyInSoft");
				if (u.Hard < transfer + costHard || soft < costSoft) throw new Fail(422, "not enough currency");
				u.Hard -= transfer + costHard;
				u.Soft = soft - costSoft;
				return J.O("ApiChest", S.OpenChest(u, chest));
			});
			On("PUT ApiUserPromoCodes/validateCode", c =>
			{
				var u = c.U;
				var p = S.PromoCodes.FirstOrDefault(x => Eq((string)x["code"], c.S("codeName")));
				int error = p == null ? 1 : u.Promos.Contains((string)p["code"]) ? 2 : (bool?)p["expired"] == true ? 3 : 0;
				if (error != 0) return J.O("ApiUserPromoCode", J.O("success", 0, "errorCode", error, "chest", null));
				u.Promos.Add((string)p["code"]);
				return J.O("ApiUserPromoCode", J.O("success", 1, "errorCode", 0, "chest", S.OpenChest(u, S.Chest((int)p["chest"]))));
			});

			// Payments: a payment can be asked for, never confirmed (no billing here).
			On("GET ApiInfoPayBundles/findAllApiInfoPayBundle", c => J.O("ApiInfoPayBundle", S.PayBundles), false);
			On("POST ApiPayments/createNewPayment", c =>
			{
				var bundle = S.PayBundles.FirstOrDefault(b => (int)b["idInfoPayBundle"] == c.I("IdInfoPayBundle")) ?? throw new Fail(404, "no such bundle");
				int id = S.Payments.Count + 1;
				var instance = J.O("idPayment", id, "apiUserIdUser", c.U.Id, "apiInfoPayBundleIdInfoPayBundle", bundle["idInfoPayBundle"],
					"externalServiceName", c.S("ServiceName") ?? "", "language", c.S("Language"), "status", "created");
				S.Payments.Add(instance);
				string link = c.Base + "/payments/" + id;
				return J.O("Result", J.O("ApiPayment", J.O("ApiPaymentInstance", instance,
					"RequestResponse", J.O("id", "PAY-" + id, "state", "created", "links", new JArray(J.O("href", link, "rel", "self"), J.O("href", link + "/approve", "rel", "approval_url"))))));
			});
			On("POST ApiPayments/askAndroidReceiptConfirmation", c => throw new Fail(402, "no billing here: the receipt is not confirmed"));
			On("POST ApiPaymentSteams/confirmTransaction", c => throw new Fail(402, "no billing here: the transaction is not confirmed"));
			On("GET ApiInfoCurrencyTransferBundle/", c => S.CurrencyBundles, false);
			On("PATCH ApiInfoCurrencyTransferBundle/executeTransaction", c =>
			{
				var b = S.CurrencyBundles.FirstOrDefault(x => (int)x["idInfoCurrencyTransferBundle"] == c.I("IdInfoCurrencyTransferBundle")) ?? throw new Fail(404, "no such bundle");
				if (c.U.Hard < (int)b["hardCurrency"]) throw new Fail(422, "not enough hard currency");
				c.U.Hard -= (int)b["hardCurrency"];
				c.U.Soft += (int)b["softCurrency"];
				return S.CurrencyBundles;
			});
		}

		object Register(Ctx c)
		{
			string name = c.Req("UserName").Trim(), mail = c.Req("Email").Trim(), password = c.Req("Password");
			if (name == "" || !mail.Contains('@') || password == "") throw new Fail(422, "invalid user name, email or password");
			if (S.Users.Any(u => Eq(u.Username, name) || Eq(u.Email, mail))) throw new Fail(422, "user name or email already used");
			var user = S.NewUser(name, c.S("Language"));
			user.Email = mail;
			user.Password = password;
			return Token(user, true);
		}

		JObject Token(User u, bool registered) => J.O("AccessToken", J.O("id", S.NewToken(u), "ttl", 1209600, "created", DateTime.UtcNow, "userId", u.Id, "register", registered));

		JObject ApiUser(User u, string token) => J.O("connectionToken", token, "idUser", u.Id, "username", u.Username, "language", u.Language, "email", u.Email,
			"ApiUserData", S.P(u), "ApiUserStat", S.S(u), "ApiUserRole", J.O("isSuperUser", u.SuperUser, "workshop", u.Workshop),
			"ApiUserElementInventory", J.A(u.Inventory, kv => J.O("apiUserIdUser", u.Id, "apiInfoElementIdInfoElement", kv.Key, "totalElements", kv.Value, "remainingElements", kv.Value, "isInfinite", 0)),
			"ApiPrefabObject", J.A(S.PrefabObjects.Where(p => p.User == u.Id), S.PO),
			"ApiPrefabCode", J.A(S.PrefabCodes.Where(p => p.User == u.Id), S.PC),
			"ApiUserAchievement", J.A(u.Achievements, kv => J.O("apiInfoAchievementIdInfoAchievement", kv.Key, "unlockedLevel", kv.Value)));

		JObject Boot(User u, string token)
		{
			var r = J.O("ApiElements", S.Elements, "ApiInfoSubstance", S.Substances, "Ranks", S.Ranks, "ApiCustomization", J.A(S.Customizations, x => S.CU(x, u)),
				"ApiInfoChest", S.Chests, "ApiInfoAchievement", S.Achievements,
				"HardCurrencyInSoft", S.Setting("hardCurrencyInSoft"), "SlotPriceInitial", S.Setting("slotPriceInitial"), "SlotPriceCoef", S.Setting("slotPriceCoef"));
			if (u != null) r["ApiUser"] = ApiUser(u, token);
			return J.O("ApiRenvevo", r);
		}

		object Tutorial(Ctx c, Func<int, int> step)
		{
			int type = c.I("TutorialType");
			if (type < 1 || type > 4) throw new Fail(422, "bad tutorial type");
			c.U.Tuto[type] = step(c.U.Tuto[type]);
			return J.O("ApiUserData", S.P(c.U));
		}

		JToken Customization(int id) => S.Customizations.FirstOrDefault(x => (int)x["idCustomization"] == id) ?? throw new Fail(404, "no such customization");

		void Equip(User u, string type, int id)
		{
			foreach (var cu in S.Customizations.Where(x => (string)x["type"] == type && u.Customs.ContainsKey((int)x["idCustomization"])))
				u.Customs[(int)cu["idCustomization"]] = 0;
			if (id > 0) u.Customs[id] = 1;
		}

		JObject CustomInventory(User u, bool equippedOnly) => J.O("ApiCustomizationInventory", J.A(u.Customs.Where(kv => !equippedOnly || kv.Value == 1), kv =>
		{
			var cu = Customization(kv.Key);
			return J.O("apiUserIduser", u.Id, "apiCustomizationsIdcustomization", kv.Key, "isEquipped", kv.Value,
				"Customization", J.O("idCustomization", kv.Key, "name", cu["name"], "type", cu["type"], "quality", cu["quality"], "cost", cu["cost"]));
		}));
	}
}
