/*
 * Carries the chosen level, the creator's id, three puzzle difficulties and a random seed, and
 * converts them to and from a Photon Hashtable. The value constructors seed Unity's Random with
 * Preferences.RandomSeed and store the same seed. The hashtable constructor reads the keys that
 * getHashTable writes and does not reseed.
 */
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

	/// <summary>
	/// Uses Easy for all three puzzles.
	/// </summary>
	public LevelParams	(LevelSelection level, int userId)
		:this(level, userId, DifficultyType.Easy, DifficultyType.Easy, DifficultyType.Easy)
	{


	}


		public LevelParams	(LevelSelection level, int userId, DifficultyType dPuzzle1, DifficultyType dPuzzle2,DifficultyType dPuzzle3)
		{			
				// Seeds Unity's global generator as a side effect, so random calls made after
				// construction follow the stored seed.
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
				// Each key has to match one written by getHashTable, and the casts have to match
				// the types stored there.
				object value;
				ht.TryGetValue ("Level", out value);
				selectedLevel = (LevelSelection)((byte)value);				

				ht.TryGetValue ("RandomSeed", out value);
				randomSeed = (int)value;

				ht.TryGetValue ("CreatorId", out value);
				creatorUserId = (int)value;

				ht.TryGetValue ("Difficulty1", out value);
				difficultyPuzzle1 = (DifficultyType)(int)value;
				ht.TryGetValue ("Difficulty2", out value);
				difficultyPuzzle2 = (DifficultyType)(int)value;
				ht.TryGetValue ("Difficulty3", out value);
				difficultyPuzzle3 = (DifficultyType)(int)value;
		}

		/// <summary>
		/// Changing the seed here does not reseed Unity's generator.
		/// </summary>
		public int GameSeed {
				get {
						return randomSeed;
				}
				set {
						randomSeed = value;
				}
		}

		/// <summary>
		/// Difficulties are stored as int, which matches the (int) unboxing in the hashtable
		/// constructor.
		/// </summary>
		public ExitGames.Client.Photon.Hashtable getHashTable ()
		{
				ExitGames.Client.Photon.Hashtable hashTable = new ExitGames.Client.Photon.Hashtable ();
				hashTable.Add ("Level", selectedLevel);								
				hashTable.Add ("RandomSeed", randomSeed);
				hashTable.Add ("CreatorId", creatorUserId);
				hashTable.Add ("Difficulty1", (int)difficultyPuzzle1);
				hashTable.Add ("Difficulty2", (int)difficultyPuzzle2);
				hashTable.Add ("Difficulty3", (int)difficultyPuzzle3);
				return hashTable;
		}
}
