using UnityEngine;

/// <summary>
/// Class used to synchronize the ChestCrests puzzle over the network
/// </summary>
public class PuzzleChestCrestsPhotonViewProxy : MonoBehaviour
{
    private PuzzleChestCrests chestCrests;

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // Looks the puzzle up by its name string, so the scene object must carry exactly that name
        // or puzzleGO is null.
        GameObject puzzleGO = GameObject.Find(LifelineLibrary.PuzzleEnumToString(Puzzles.ChestCrests));

        chestCrests = puzzleGO.GetComponent<PuzzleChestCrests>();

        // For now parent it to the puzzle
        chestCrests.photonView = GetComponent<PhotonView>();
        // Parenting ties this proxy's lifetime and position to the puzzle object.
        transform.SetParent(puzzleGO.transform);
    }
    /// <summary>
    /// Invoked through the PhotonView so every client marks the same ring solved.
    /// </summary>
    [PunRPC]
    public void RingSolvedRPC(int ringIndex)
    {
        chestCrests.RingSolved(ringIndex);
    }
}
