/*
 * In-game panel that keeps BasePanel's empty hooks; its Start and Update do nothing.
 */
using UnityEngine;

public class GamePanel : BasePanel
{
    void Start ()
	{
	}
	
	void Update ()
	{
	}
}
