using UnityEngine;
using System.Collections;


///<summary>
/// Class to manage level params.
///</summary>
[System.Serializable]
public class LevelParams {
	public LevelSelection selectedLevel;
	public int creatorUserId;

	public DifficultyType difficultyPuzzle1;
	public DifficultyType difficultyPuzzle2;
	public DifficultyType difficultyPuzzle3;

	int randomSeed;

	public LevelParams	(LevelSelection level, int userId)
		:this(level, userId, DifficultyType.Easy, DifficultyType.Easy, DifficultyType.Easy)
	{


	}


		public LevelParams	(LevelSelection level, int userId, DifficultyType dPuzzle1, DifficultyType dPuzzle2,DifficultyType dPuzzle3)
		{			
				// Seeds Unity's global random generator as a side effect of the constructor.
				Random.InitState ((int)Preferences.RandomSeed);
				creatorUserId = userId;
				randomSeed = (int)Preferences.RandomSeed;
				selectedLevel = level;
				difficultyPuzzle1 = dPuzzle1;
				difficultyPuzzle2 = dPuzzle2;
				difficultyPuzzle3 = dPuzzle3;
		}
		

		/// <summary>
		/// Reads the params back from the room properties that getHashTable wrote.
		/// </summary>
		public LevelParams	(ExitGames.Client.Photon.Hashtable ht)
		{			
				object levelIndex;
				ht.TryGetValue ("Level", out levelIndex);
				// The level is read back as a byte, and TryGetValue misses leave null, so an
				// absent key throws on the cast.
				selectedLevel = (LevelSelection)((byte)levelIndex);				

				ht.TryGetValue ("RandomSeed", out levelIndex);
				randomSeed = (int)levelIndex;

				ht.TryGetValue ("CreatorId", out levelIndex);
				creatorUserId = (int)levelIndex;

				ht.TryGetValue ("Difficulty1", out levelIndex);
				difficultyPuzzle1 = (DifficultyType)(int)levelIndex;
				ht.TryGetValue ("Difficulty2", out levelIndex);
				difficultyPuzzle2 = (DifficultyType)(int)levelIndex;
				ht.TryGetValue ("Difficulty3", out levelIndex);
				difficultyPuzzle3 = (DifficultyType)(int)levelIndex;
		}

		public int GameSeed {
				get {
						return randomSeed;
				}
				set {
						randomSeed = value;
				}
		}

		public ExitGames.Client.Photon.Hashtable getHashTable ()
		{
				ExitGames.Client.Photon.Hashtable hash1 = new ExitGames.Client.Photon.Hashtable ();
				// Keys must match the hashtable constructor above.
				hash1.Add ("Level", selectedLevel);								
				hash1.Add ("RandomSeed", randomSeed);
				hash1.Add ("CreatorId", creatorUserId);
				hash1.Add ("Difficulty1", (int)difficultyPuzzle1);
				hash1.Add ("Difficulty2", (int)difficultyPuzzle2);
				hash1.Add ("Difficulty3", (int)difficultyPuzzle3);
				return hash1;
		}
}
