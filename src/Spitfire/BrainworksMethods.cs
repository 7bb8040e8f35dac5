/*
 * Declares the request shapes for the game/genius endpoints and a helper that builds and queues
 * the two level events. Each request class names its path through an API attribute, and the
 * persisted flag is set on every endpoint except the state read. Request<T> ties each request to
 * the response it expects: UserStateResponse for the state read and GeniusResponse for the rest.
 * BrainworksMethods copies its arguments into a request, adds the tracked variables and hands it
 * to QueueExecutor.QueueRequest.
 */
using System;
using System.Collections.Generic;
using TorroVel;

namespace Spitfire
{

	/// <summary>
	/// Carries no fields; the endpoint and the UserStateResponse type are all it defines.
	/// </summary>
	[API("game/genius/state", description = "Read users state. I.e. which pack/level he is on. (for a language) as well as used hints on various levels.")]
	public class ReadStateRequest : Request<UserStateResponse>
	{
		
	}
	
	[API("game/genius/hints", description = "Update how many hints user has used on a level.", persisted = true)]
	public class UpdateUsedHintsRequest : Request<GeniusResponse>
	{
		public ServerUsedHint usedHints { get; set; }
	}
	
	[API("game/genius/progress", description = "Update which pack/level the user is on.", persisted = true)]
	public class UpdateUserProgessRequest : Request<GeniusResponse>
	{
		public int brainSize { get; set; }
		public ServerProgress progress { get; set; }
	}
	
	[API("game/genius/hintsWithdraw", description = "Called to indicate that a hint has been used.", persisted = true)]
	public class HintWithdrawRequest : Request<GeniusResponse>
	{
		public int hints { get; set; }
		public String details { get; set; }
		public int pack { get; set; }
		public int levelInPack { get; set; }
		public String language { get; set; }
	}
	
	[API("game/genius/events", description = "Register gui events. [GuiStartup, GuiShown, GuiInteraction, GuiLeft, GuiError]", persisted = true)]
	public class EventRequest : Request<GeniusResponse>
	{
		public String header { get; set; }
		/// <summary>
		/// One entry per GUI event; the attribute's description lists the event names it expects.
		/// </summary>
		public List<string> events { get; set; }
	}

	[API("game/genius/levelStarted", description = "pack, level, hintsBalance", persisted = true)]
	public class LevelStartEventRequest : Request<GeniusResponse>
	{
		public int pack { get; set; }
		public int levelInPack { get; set; }
		public int hintsBalance { get; set; }
		public String language { get; set; }
	}

	[API("game/genius/levelCompleted", description = "pack, level, hintsUsed, hintsBalance", persisted = true)]
	public class LevelCompletedEventRequest : Request<GeniusResponse>
	{
		public int pack { get; set; }
		public int levelInPack { get; set; }
		public int hintsUsed { get; set; }
		public int hintsBalance { get; set; }
		public String language { get; set; }

		/** Set duration of the session event (ms). */
		public int duration { get; set; }
	}

	public class BrainworksMethods : Methods
	{
		/// <summary>
		/// No receiver is passed to QueueRequest, so the caller gets no reply back through this
		/// method; varsToTrack is merged into the request before queueing.
		/// </summary>
		public static void LevelStarted(int pack,
			                        int levelInPack,
			                        int hintsBalance,
			                        String language,
		                        Dictionary<String, object> varsToTrack)
		{
			LevelStartEventRequest request = new LevelStartEventRequest();
			request.pack = pack;
			request.levelInPack = levelInPack;
			request.hintsBalance = hintsBalance;
			request.language = language;
			request.AddTrackVarsFromDictionary(varsToTrack);
			QueueExecutor.QueueRequest(request);
		}

		public static void LevelCompleted(int pack,
			                          int levelInPack, 
			                          int hintsBalance,
			                          String language,
			                          int hintsUsed,
			                          int duration,
		                          	  Dictionary<String, object> varsToTrack)
		{
			// Built like LevelStarted, plus hintsUsed and duration. The parameter order puts
			// hintsBalance before hintsUsed, which differs from the order in the attribute's
			// description.
			LevelCompletedEventRequest request = new LevelCompletedEventRequest ();
			request.pack = pack;
			request.levelInPack = levelInPack;
			request.hintsBalance = hintsBalance;
			request.language = language;
			request.hintsUsed = hintsUsed;
			request.duration = duration;
			request.AddTrackVarsFromDictionary(varsToTrack);
			QueueExecutor.QueueRequest(request);
		}
	}
}
