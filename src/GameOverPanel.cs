/*
 * Game-over screen with no behaviour beyond what SpherePanel provides.
 */
using UnityEngine;

public class GameOverPanel : SpherePanel
{
}
