/*
 * Plain data holder for a clip name, a list of clip names and a current index.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatorContainer : MonoBehaviour
{
	public AnimatorContainer()
	{
	}

	public string animationClipName;

	public List<string> animationClipList = new List<string>();

	public int currentAnimation;
}
