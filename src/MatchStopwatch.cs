using UnityEngine;

/// <summary>
/// Times a match of the other table game: adds up the time that passes while active. It runs from
/// the start; the game mechanics stop it when the match ends.
/// </summary>
public class MatchStopwatch : MonoBehaviour
{
	public bool active = true;

	float elapsed = 0;

	/// <summary>
	/// Seconds counted while active.
	/// </summary>
	public float Elapsed {
		get { return elapsed; }
	}

	void Update()
	{
		if (active) {
			elapsed += Time.deltaTime;
		}
	}
}
