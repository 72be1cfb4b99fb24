// Plain stand-in for the game's server code (Parse cloud functions): each function the game calls is answered
// in its plainest form, computed from its parameters and the rows in the in-memory ParseStore.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseCloud
	{
		const int Page = 100;

		// The result is converted to T as the SDK did; an unknown function (e.g. ComputeGameScore) fails.
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			return ParseStore.Run(() =>
			{
				try
				{
					return Conv.To<T>(Call(name, parameters ?? new Dictionary<string, object>()));
				}
				catch (Exception e) when (!(e is ParseException))
				{
					throw new ParseException(ParseException.ErrorCode.ScriptFailed, name + ": " + e.Message, e);
				}
			});
		}

		static object Call(string name, IDictionary<string, object> p)
		{
			switch (name)
			{
				case "search": return Search(p["q"].ToString());
				case "BuyItems": return BuyItems((IEnumerable)p["ids"]);
				case "TestConnection": return new Dictionary<string, object> { { "connected", true } };
				case "RobotWinRate": return RobotWinRate();
				case "LocalGameRank": return LocalGameRank(p["game"].ToString());
				case "rank10":
				case "rankFriends":
				case "rankWorld": return Rank(name);
				case "CreateMatchRoom": return CreateMatchRoom(p);
				case "SaveNetworkId": return Put(Get("MatchRoom", p["id"]), "networkId", Convert.ToInt64(p["networkId"])).Id;
				case "CreateOfflineMatch": return CreateOfflineMatch(p);
				case "UpdateOfflineMatch": return UpdateOfflineMatch(p);
				case "UpdateRobot": return UpdateRobot(p);
				case "UpdateFriendBattle": return UpdateFriendBattle(p);
				case "Advertisement": return Advertisement(p["lang"].ToString());
			}
			throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Invalid function: \"" + name + "\"");
		}

		static Row Caller()
		{
			Row row = ParseUser.CurrentUser == null ? null : ParseStore.Find("_User", ParseUser.CurrentUser.ObjectId);
			if (row == null)
			{
				throw new ParseException(ParseException.ErrorCode.SessionMissing, "No user is logged in.");
			}
			return row;
		}

		static Row Get(string className, object id)
		{
			Row row = ParseStore.Find(className, id == null ? null : id.ToString());
			if (row == null)
			{
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, className + " " + id + " not found.");
			}
			return row;
		}

		static Row Put(Row row, string key, object value)
		{
			row.Fields[key] = ParseStore.Encode(value);
			row.UpdatedAt = ParseStore.Now();
			return row;
		}

		static Ptr UserPtr(Row user)
		{
			return new Ptr("_User", user.Id);
		}

		static double Num(Row row, string key)
		{
			object v = ParseStore.Field(row, key);
			return ParseStore.IsNumber(v) ? Convert.ToDouble(v) : 0;
		}

		static bool Flag(Row row, string key)
		{
			return true.Equals(ParseStore.Field(row, key));
		}

		static ParseUser User(Row row)
		{
			return row == null ? null : (ParseUser)ParseStore.Materialize("_User", row);
		}

		static Row PointedUser(Row row, string key)
		{
			Ptr p = ParseStore.Field(row, key) as Ptr;
			return p == null ? null : ParseStore.Find("_User", p.Id);
		}

		static List<Row> ByScore(IEnumerable<Row> rows)
		{
			return rows.OrderByDescending(r => Num(r, "score")).ToList();
		}

		// Users whose display name contains q (any case).
		static object Search(string q)
		{
			return ParseStore.Rows("_User")
				.Where(r => (ParseStore.Field(r, "displayName") as string ?? "").IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0)
				.Take(Page).Select(User).ToList<object>();
		}

		// One more of each type id in the caller's Item rows.
		static object BuyItems(IEnumerable ids)
		{
			Ptr owner = UserPtr(Caller());
			int n = 0;
			foreach (object id in ids)
			{
				long type = Convert.ToInt64(id);
				Row item = ParseStore.Rows("Item").FirstOrDefault(r => ParseStore.Same(ParseStore.Field(r, "owner"), owner) && ParseStore.Same(ParseStore.Field(r, "type"), type));
				if (item == null)
				{
					item = ParseStore.Insert("Item");
					item.Fields["owner"] = owner;
					item.Fields["type"] = type;
				}
				Put(item, "count", (long)Num(item, "count") + 1);
				n++;
			}
			return "Bought " + n + " items";
		}

		// Wins over battles of the stored robot users; even odds when they have no battles yet.
		static object RobotWinRate()
		{
			var robots = ParseStore.Rows("_User").Where(r => Flag(r, "isRobot")).ToList();
			double battles = robots.Sum(r => Num(r, "numBattles")), wins = robots.Sum(r => Num(r, "winBattles"));
			return new Dictionary<string, object> { { "winRate", battles > 0 ? wins / battles : 0.5 } };
		}

		// The game's rows by score: the first page, or a page around the caller's row when it lies further down.
		// rankIndex is one less than the zero-based position of the first row (the caller numbers rows from rankIndex + 2).
		static object LocalGameRank(string game)
		{
			string me = ParseUser.CurrentUser == null ? null : ParseUser.CurrentUser.ObjectId;
			var rows = ByScore(ParseStore.Rows("LocalGameRank").Where(r => game.Equals(ParseStore.Field(r, "game"))));
			int mine = me == null ? -1 : rows.FindIndex(r => ParseStore.Same(ParseStore.Field(r, "user"), new Ptr("_User", me)));
			int start = mine < Page ? 0 : mine - Page / 2;
			var page = rows.Skip(start).Take(Page).ToList();
			var result = new Dictionary<string, object>
			{
				{ "results", page.Select(r => User(PointedUser(r, "user"))).ToList<object>() },
				{ "scores", page.Select(r => (object)(long)Num(r, "score")).ToList() }
			};
			if (mine >= 0)
			{
				result["userRecord"] = ParseStore.Materialize("LocalGameRank", rows[mine]);
			}
			if (start > 0)
			{
				result["rankIndex"] = (long)(start - 1);
			}
			return result;
		}

		// Users by score: top ten, the caller with its friends, or the world page around the caller; rankIndex is the first row's rank.
		static object Rank(string name)
		{
			var users = ByScore(ParseStore.Rows("_User"));
			List<Row> page;
			long first = 1;
			if (name == "rank10")
			{
				page = users.Take(10).ToList();
			}
			else if (name == "rankFriends")
			{
				Row caller = Caller();
				var friends = new HashSet<string>();
				RelationIds rel = caller.Fields.GetValueOrDefault("friends") as RelationIds;
				if (rel != null)
				{
					foreach (Row f in ParseStore.Rows(rel.TargetClass).Where(r => rel.Ids.Contains(r.Id)))
					{
						Ptr p = ParseStore.Field(f, "user") as Ptr;
						if (p != null)
						{
							friends.Add(p.Id);
						}
					}
				}
				page = users.Where(r => r.Id == caller.Id || friends.Contains(r.Id)).ToList();
			}
			else
			{
				string me = ParseUser.CurrentUser == null ? null : ParseUser.CurrentUser.ObjectId;
				int start = Math.Max(0, users.FindIndex(r => r.Id == me) - Page / 2);
				page = users.Skip(start).Take(Page).ToList();
				first = start + 1;
			}
			return new Dictionary<string, object> { { "results", page.Select(User).ToList<object>() }, { "rankIndex", first } };
		}

		static object CreateMatchRoom(IDictionary<string, object> p)
		{
			Row host = Get("_User", p["hostUser"]), client = Get("_User", p["clientUser"]);
			Row room = ParseStore.Insert("MatchRoom");
			foreach (var e in p)
			{
				Put(room, e.Key, e.Value);
			}
			room.Fields["hostUser"] = UserPtr(host);
			room.Fields["clientUser"] = UserPtr(client);
			return ParseStore.Materialize("MatchRoom", room);
		}

		// The caller hosts; the match waits (state 0) for the client to play the same games.
		static object CreateOfflineMatch(IDictionary<string, object> p)
		{
			Row host = Caller(), client = Get("_User", p["clientId"]);
			Row match = ParseStore.Insert("OfflineMatch");
			match.Fields["hostUser"] = UserPtr(host);
			match.Fields["clientUser"] = UserPtr(client);
			match.Fields["clientRobot"] = Flag(client, "isRobot");
			match.Fields["state"] = 0L;
			foreach (string key in new[] { "hostScores", "games", "coins", "pokerGameParam" })
			{
				if (p.ContainsKey(key))
				{
					Put(match, key, p[key]);
				}
			}
			return match.Id;
		}

		// Writes the client's result (state, clientScores, hostGetScore) to the match.
		static object UpdateOfflineMatch(IDictionary<string, object> p)
		{
			Row match = Get("OfflineMatch", p["id"]);
			foreach (var e in p.Where(e => e.Key != "id"))
			{
				Put(match, e.Key, e.Value);
			}
			return match.Id;
		}

		// Adds the battle to a cloud robot's stats.
		static object UpdateRobot(IDictionary<string, object> p)
		{
			Row robot = Get("_User", p["objectId"]);
			if (!Flag(robot, "isRobot"))
			{
				throw new ParseException(ParseException.ErrorCode.ScriptFailed, "User " + robot.Id + " is not a robot.");
			}
			foreach (string key in new[] { "numBattles", "score", "coin", "winBattles" })
			{
				Put(robot, key, (long)Num(robot, key) + Convert.ToInt64(p[key]));
			}
			Put(robot, "winingStreak", Convert.ToInt64(p["winingStreak"]) > 0 ? (long)Num(robot, "winingStreak") + 1 : 0L);
			Put(robot, "lastScoreChanged", p["lastScoreChanged"]);
			return robot.Id;
		}

		// Counts the battle in the pair's FriendBattleRecord (users ordered by objectId; winBattles are the first user's).
		static object UpdateFriendBattle(IDictionary<string, object> p)
		{
			Row me = Caller(), opp = Get("_User", p["oppId"]);
			bool meFirst = string.Compare(me.Id, opp.Id) < 0;
			Ptr first = UserPtr(meFirst ? me : opp), second = UserPtr(meFirst ? opp : me);
			Row record = ParseStore.Rows("FriendBattleRecord").FirstOrDefault(r =>
				ParseStore.Same(ParseStore.Field(r, "firstUser"), first) && ParseStore.Same(ParseStore.Field(r, "secondUser"), second));
			if (record == null)
			{
				record = ParseStore.Insert("FriendBattleRecord");
				record.Fields["firstUser"] = first;
				record.Fields["secondUser"] = second;
			}
			bool tie = Convert.ToInt64(p["localScoreChanged"]) == Convert.ToInt64(p["remoteScoreChanged"]);
			bool firstWins = !tie && Convert.ToBoolean(p["isWin"]) == meFirst;
			Put(record, "numBattles", (long)Num(record, "numBattles") + 1);
			Put(record, "winBattles", (long)Num(record, "winBattles") + (firstWins ? 1 : 0));
			Put(record, "tieBattles", (long)Num(record, "tieBattles") + (tie ? 1 : 0));
			return record.Id;
		}

		// The markup of a stored Advertisement row for the language ("lang", "html"), else none.
		static object Advertisement(string lang)
		{
			Row ad = ParseStore.Rows("Advertisement").FirstOrDefault(r => lang.Equals(ParseStore.Field(r, "lang")));
			return ad == null ? null : ParseStore.Field(ad, "html");
		}
	}
}
