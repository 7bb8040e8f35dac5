/*
 * Serializes one opt-in flag marking a category group as complete.
 */
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization=MemberSerialization.OptIn)]
public class CategoryGroupProgress  {
	
  [JsonProperty]
  public bool Complete { get; set; }

}
