using System.Collections.Generic;

namespace TorroVel
{
	public class User : Response
	{
		public long userId { get; set; }
	}

	// A user as login answers it: with the session the following requests carry.
	public class SessionUser : User
	{
		public string session { get; set; }
		public string deviceId { get; set; }
		public List<ABTest> abTests { get; set; }
	}

	// The group the server put the user in for one A/B test.
	public class ABTest
	{
		public string name { get; set; }
		public string group { get; set; }
	}

	public class UserList : Response
	{
		public List<User> users { get; set; }
	}
}
