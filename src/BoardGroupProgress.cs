/*
 * Serializes one opt-in flag recording whether a board group's reward was received.
 */
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization=MemberSerialization.OptIn)]
public class BoardGroupProgress  {
	
  [JsonProperty]
  public bool HasReceivedReward { get; set; }

}
