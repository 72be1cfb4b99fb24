// Stand-in for the Parse SDK: ParseUser with sign-up, log-in and the current user, kept in the in-memory ParseStore.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseUser : ParseObject
	{
		public ParseUser() : base("_User")
		{
		}

		public static ParseUser CurrentUser { get; internal set; }

		public static ParseQuery<ParseUser> Query
		{
			get { return new ParseQuery<ParseUser>("_User"); }
		}

		public string Username
		{
			get
			{
				string name;
				return TryGetValue("username", out name) ? name : null;
			}
			set { this["username"] = value; }
		}

		// Kept apart from the fields, so it is never stored or sent back with the user.
		public string Password { internal get; set; }

		static Row FindByName(string username)
		{
			return ParseStore.Rows("_User").FirstOrDefault(r => username != null && username.Equals(ParseStore.Field(r, "username")));
		}

		public Task SignUpAsync()
		{
			return ParseStore.Run(() =>
			{
				if (string.IsNullOrEmpty(Username))
				{
					throw new ParseException(ParseException.ErrorCode.UsernameMissing, "Cannot sign up user with an empty name.");
				}
				if (string.IsNullOrEmpty(Password))
				{
					throw new ParseException(ParseException.ErrorCode.PasswordMissing, "Cannot sign up user with an empty password.");
				}
				if (ObjectId != null)
				{
					throw new ParseException(ParseException.ErrorCode.OtherCause, "Cannot sign up a user that already exists.");
				}
				if (FindByName(Username) != null)
				{
					throw new ParseException(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username.");
				}
				base.Save();
				// The password is kept only in the in-memory ParseStore.Passwords table, keyed by
				// object id, and then cleared from the object; the Parse SDK sends it to the
				// server instead.
				ParseStore.Passwords[ObjectId] = Password;
				Password = null;
				CurrentUser = this;
				UnityEngine.Debug.Log("Parse: signed up user " + Username + " (" + ObjectId + ")");
			});
		}

		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			return ParseStore.Run(() =>
			{
				Row row = FindByName(username);
				if (row == null || ParseStore.Passwords.GetValueOrDefault(row.Id) != password)
				{
					throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "invalid login parameters");
				}
				CurrentUser = (ParseUser)ParseStore.Materialize("_User", row);
				UnityEngine.Debug.Log("Parse: logged in user " + username + " (" + row.Id + ")");
				return CurrentUser;
			});
		}

		public static Task LogOutAsync()
		{
			// Clears CurrentUser at once and returns a completed task, with no server call, unlike
			// the Parse SDK.
			CurrentUser = null;
			return Task.CompletedTask;
		}

		internal override void Save()
		{
			if (ObjectId == null)
			{
				throw new ParseException(ParseException.ErrorCode.SessionMissing, "A user must sign up before it can be saved.");
			}
			base.Save();
			if (Password != null)
			{
				ParseStore.Passwords[ObjectId] = Password;
				Password = null;
			}
		}
	}
}
