// Stand-in for the Facebook account behind the SDK: the player who signs in, their friends, scores and granted permissions.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public class StandInUser
	{
		public StandInUser(string id, string name, string gender, int? score)
		{
			Id = id;
			Name = name;
			Gender = gender;
			Score = score;
		}

		public string Id;
		public string Name;
		public string Gender;
		public int? Score;
	}

	public static class StandInPlayer
	{
		public static readonly StandInUser Me = new StandInUser("100000000000101", "Alex Player", "female", null);
		public static readonly List<StandInUser> Friends = new List<StandInUser>
		{
			new StandInUser("100000000000102", "Robin Friend", "male", 1200),
			new StandInUser("100000000000103", "Sam Friend", "female", 450),
		};
		public static string Currency = "USD";
		// Kept by the account across logins, as Facebook keeps them.
		public static readonly List<string> GrantedPermissions = new List<string>();

		internal static StandInUser Find(string id)
		{
			if (id == "me" || id == Me.Id)
				return Me;
			return Friends.Find(f => f.Id == id);
		}
	}
}
