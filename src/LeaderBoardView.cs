/*
 * Holds a serialized list of leaderboard rows. Each `Entry` bundles a name text, a score text and
 * a Jaws indicator image, all exposed through read-only getters.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardView : SerializedMonoBehaviour {

	[SerializeField]	
	private List<Entry> entries;

	/// <summary>
	/// Returns the list itself rather than a copy, so callers can change its contents.
	/// </summary>
	public List<Entry> Entries {get {return entries;} }
}


[SerializeField]
public class Entry{	
	[SerializeField]
	private TextMeshProUGUI playerName;
	[SerializeField]
	private TextMeshProUGUI playerScore;
	[SerializeField]
	private Image jawsIndicator;

	public TextMeshProUGUI PlayerName {get { return playerName; } }
	public TextMeshProUGUI PlayerScore { get { return playerScore; } }
	public Image JawsIndicator {get {return jawsIndicator; } }
}
