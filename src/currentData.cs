using UnityEngine;
using System;

/// <summary>
/// Holds the player's current rating.
/// </summary>
[System.Serializable]
public class currentData
	{
	public static rating rating = new rating();
	}

/// <summary>
/// The player's rating: the moves left in won challenge rooms and the challenge rooms lost.
/// </summary>
[System.Serializable]
public class rating
	{
	public int challenge_room_moves;
	public int challenge_room_deaths;

	public void addChallengRoomMoves(int moves)
		{
		challenge_room_moves += moves;
		}

	public void addChallengRoomDeath()
		{
		challenge_room_deaths++;
		}
	}
