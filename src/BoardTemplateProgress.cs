/*
 * Records a player's saved progress on one board: its locked squares, time spent, per-word tap
 * counts and a checksum of the board layout it was saved against. UpdateProgress rebuilds the
 * square list from the live grid. IsComplete later compares that list with the template's grid to
 * decide completion, but only while the stored checksum matches the template. Every saved member
 * is opted in for JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class BoardTemplateProgress {

  public BoardTemplateProgress() {
    CompletedSquares = new List<CompletedSquare>();
  }

  [JsonProperty]
  public bool Complete { get; set; }
  [JsonProperty]
  public int TimeSpent { get; set; }
  [JsonProperty]
  public string BoardChecksum { get; set; }
  [JsonProperty]
  public int LetterRemoveSeed { get; set; }
  [JsonProperty]
  public int NumLettersToRemove { get; set; }

  [JsonObject(MemberSerialization.OptIn)]
  public class CompletedSquare {
    [JsonProperty]
    public int m_x;
    [JsonProperty]
    public int m_y;
    [JsonProperty]
    public BoardTile.LockType m_lockType;
  }

  [JsonProperty]
  public List<CompletedSquare> CompletedSquares { get; set; }
  [JsonProperty]
  private Dictionary<int, int> m_tappedWords;
  
  public bool IsCompleteFast() {
    return Complete;
  }

  public bool IsComplete(BoardTemplate bt) {
    // A checksum mismatch means the saved squares belong to a different board layout, so the
    // stored flag is returned without being recomputed.
    if (bt.GetChecksum() == BoardChecksum) {
      var localComplete = true;
      // Once Complete is true it is not re-evaluated here, so completion is sticky.
      if (!Complete) {
        // check if all grid references are in completed squares
        var grid = bt.GetGridRepresentation();
        
        for (var i = 0; i < grid.GetLength(0); i++) {
          for (var j = 0; j < grid.GetLength(1); j++) {
            var square = grid[i, j];
            if (!string.IsNullOrEmpty(square.m_letter.ToString())) {
              bool found = false;
              foreach (var cmpSquare in CompletedSquares) {
                if (cmpSquare.m_x == i && cmpSquare.m_y == j) {
                  found = true;
                }
              }
              // Any lettered square with no matching completed entry makes the whole board
              // incomplete; for example, 9 lettered squares with only 8 recorded leave Complete
              // false.
              localComplete &= found;
            }
          }
        }
        Complete = localComplete;
      }
    }
    return Complete;
  }

  public bool MatchesTemplate(BoardTemplate bt) {
    return BoardChecksum == bt.GetChecksum();
  }

  public void TapWord(int wordIndex) {
    if (m_tappedWords == null) {
      m_tappedWords = new Dictionary<int, int>();
    }
    var value = 0;
    // TryGetValue leaves value at 0 for an index not yet seen, so tapping word 3 twice yields {3:
    // 2}.
    m_tappedWords.TryGetValue(wordIndex, out value);
    m_tappedWords[wordIndex] = value + 1;
  }

  public Dictionary<int, int> GetWordTaps() {
    if (m_tappedWords == null) {
      m_tappedWords = new Dictionary<int, int>();
    }
    return m_tappedWords;
  }

  /// <summary>
  /// Counts squares locked by either of the two hint lock types; squares locked any other way are
  /// not counted.
  /// </summary>
  public int GetNumHintsUsed() {
    var result = 0;
    if (CompletedSquares != null) {
      foreach (var sq in CompletedSquares) {
        if (sq.m_lockType == BoardTile.LockType.Hint
          || sq.m_lockType == BoardTile.LockType.WordCompleteHint) {
          result++;
        }
      }
    }
    return result;
  }
  
  public void UpdateProgress(int timeIncrease, BoardTile[,] grid) {
    // Time only accrues while the board is unfinished, so the total freezes once it is complete.
    if (!Complete) {
      TimeSpent += timeIncrease;
    }
    if(CompletedSquares == null){
      CompletedSquares = new List<CompletedSquare>();
    }
    
    // The list is rebuilt from scratch on each call, so it mirrors the tiles currently locked in
    // the grid rather than accumulating.
    CompletedSquares.Clear();
    foreach (var tile in grid) {
      if (tile != null && tile.GetState() == BoardTile.BoardTileState.FilledLocked) {
        var square = new CompletedSquare();
        square.m_x = tile.GetGridReference().m_x;
        square.m_y = tile.GetGridReference().m_y;
        square.m_lockType = tile.GetLockType();
        CompletedSquares.Add(square);
      }
    }
  }
}
