/*
 * Holds the response types the game/genius requests expect and the JSON shapes nested inside them.
 * ServerState keeps progress and used hints per language as lists. Newtonsoft.Json reads each of
 * those lists through the SingleOrArrayConverter subclass named in its JsonConverter attribute.
 */
using System;
using System.Collections.Generic;
using TorroVel;

namespace Spitfire {
	public class ServerProgressSingleOrArrayConverter : SingleOrArrayConverter<ServerProgress>{}
	
	public class ServerUsedHintSingleOrArrayConverter : SingleOrArrayConverter<ServerUsedHint>{}
	
	public class IntegerSingleOrArrayConverter : SingleOrArrayConverter<int>{}

	public class GeniusResponse : Response {
		private String status { get; set; }
	 }
	
	public class UserStateResponse : Response {
		public ServerState state { get; set; }
	}
	
	public class ServerState {

		public int brainSize { get; set; }

		[Newtonsoft.Json.JsonConverter(typeof(ServerProgressSingleOrArrayConverter))]
		public List<ServerProgress> progress { get; set; }
		
		[Newtonsoft.Json.JsonConverter(typeof(ServerUsedHintSingleOrArrayConverter))]
  		public List<ServerUsedHint> usedHints { get; set; }
	}

	public class ServerProgress
	{
		public String language { get; set; }
		public int currentPack { get; set; }
		public int currentLevelInPack { get; set; }
	}
	
	public class ServerUsedHint
	{
		public String language;
		public int pack { get; set; }
		public int levelInPack { get; set; }
		/// <summary>
		/// A string here, while the usedHints member of ServerState is a list of these objects.
		/// </summary>
		public String usedHints { get; set; }
	}

	public class ExchangeRate : Response {
		public float rate { get; set; }
	}
}
