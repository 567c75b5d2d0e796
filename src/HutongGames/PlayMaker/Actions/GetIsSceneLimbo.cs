/*
 * Stores true when the active scene is one of two exactly named scenes or has Sandbox in its name,
 * and false otherwise, then finishes.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine.SceneManagement;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Lifeline")]
	public class GetIsSceneLimbo : FsmStateAction
	{
		[UIHint(UIHint.Variable)]
		[RequiredField]
		[Tooltip("Store the result in a bool variable.")]
		public FsmBool store;

		public override void OnEnter()
		{
			Scene scene = SceneManager.GetActiveScene();
			store.Value = scene.name == "Limbo_Reboot" || scene.name == "LobbyDev" || scene.name.Contains("Sandbox");
			Finish();
		}
	}
}
