/*
 * Each click runs the next step of a fixed sequence of room changes. The step moves the floor or a
 * wall with iTween over four seconds. It also enlarges the Wwise audio room box to match,
 * recentres it and marks each opened surface transparent. interactionIndex picks the step and goes
 * up after every click that reaches the switch, even when the target object is unset. Indices
 * above 3 do nothing but keep counting.
 */
using UnityEngine;

public class RoomTransitionsSandbox : MonoBehaviour
{
    public int interactionIndex;
    public WwiseGvrAudioRoom WWaudioRoom;

    public GameObject floor;
    public GameObject celling;
    public GameObject leftWall;
    public GameObject rightWall;
    public GameObject backWall;
    public GameObject frontWall;
    public GameObject speaker1;
    public GameObject speaker2;

    public float floorTransition = -7;
    public float rightWallLittleTransition = 1.3f;
    public float rightWallTransition = 7;
    public float backWallTransition = 7;

    public void OnClick()
    {
        // This returns before the increment, so without an audio room the sequence does not
        // advance.
        if (!WWaudioRoom)
        {
            return;
        }

        Logger.Log("WW Room size: " + WWaudioRoom.size, Logger.LogMessageType.Normal);

        Vector3 newRoomPosition = WWaudioRoom.gameObject.transform.position;

        // Steps 1 and 2 both move rightWall, so together they make a two-stage opening of that
        // wall.
        switch (interactionIndex)
        {
            case 0:
                if (floor)
                {
                    iTween.MoveAdd(floor, new Vector3(0, floorTransition, 0), 4f);

                    // Growing the size by the absolute shift and moving the centre by half the
                    // signed shift keeps the opposite face fixed. For example, -7 adds 7 to y and
                    // lowers the centre by 3.5, so the top of the box stays where it was.
                    WWaudioRoom.size.y += Mathf.Abs(floorTransition);
                    newRoomPosition.y += floorTransition / 2;
                    WWaudioRoom.gameObject.transform.position = newRoomPosition;
                    WWaudioRoom.floor = WwiseGvrAudioRoom.SurfaceMaterial.Transparent;
                }

                break;

            case 1:
                if (rightWall)
                {
                    iTween.MoveAdd(rightWall, new Vector3(0, rightWallLittleTransition, 0), 4f);

                    WWaudioRoom.size.x += Mathf.Abs(rightWallLittleTransition);
                    newRoomPosition.x += rightWallLittleTransition / 2;
                    WWaudioRoom.gameObject.transform.position = newRoomPosition;
                }

                break;

            case 2:
                if (rightWall)
                {
                    // This step finishes the right wall's travel. With the defaults it moves 7 -
                    // 1.3 = 5.7, so steps 1 and 2 together grow x by rightWallTransition.
                    float rightWallLastTransition = rightWallTransition - Mathf.Abs(rightWallLittleTransition);

                    iTween.MoveAdd(rightWall, new Vector3(0, rightWallLastTransition, 0), 4f);
                    rightWall.SetActive(false);
                    WWaudioRoom.size.x += Mathf.Abs(rightWallLastTransition);
                    newRoomPosition.x += rightWallLastTransition / 2;
                    WWaudioRoom.gameObject.transform.position = newRoomPosition;
                    WWaudioRoom.rightWall = WwiseGvrAudioRoom.SurfaceMaterial.Transparent;
                }

                break;

            case 3:
                if (backWall)
                {
                    iTween.MoveAdd(backWall, new Vector3(0, 0, backWallTransition), 4f);

                    WWaudioRoom.size.z += Mathf.Abs(backWallTransition);
                    newRoomPosition.z += backWallTransition / 2;
                    WWaudioRoom.gameObject.transform.position = newRoomPosition;
                    WWaudioRoom.backWall = WwiseGvrAudioRoom.SurfaceMaterial.Transparent;
                }

                break;
        }

        // The increment runs for every case, including out-of-range indices, so each step runs at
        // most once unless interactionIndex is reset.
        interactionIndex++;
    }
}
