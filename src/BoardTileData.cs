/*
 * Holds a tile's position, letter and hint origin as private JSON-serialized fields.
 */
using UnityEngine;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class BoardTileData {
  [JsonProperty]
  private int m_x;
  [JsonProperty]
  private int m_y;
  [JsonProperty]
  private bool m_fromHint;
  [JsonProperty]
  private char m_letter;
}
