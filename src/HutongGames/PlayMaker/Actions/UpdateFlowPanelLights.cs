/*
 * Pushes the puzzle's light state onto the scene: it reads a bool grid from the owner's
 * PuzzleFlowPanels, swaps six edge lights between on and off materials, scrolls and flags each
 * panel's slot on the cylinder's materials, and shows each panel's current row as debug text. All
 * three passes run in OnEnter and the action finishes at once. In the grid, row 0 is the start
 * lights, row 5 the end lights and rows 1 to 4 panels 0 to 3; column 0 is pink, 1 blue and 2
 * green.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Lifeline")]
	public class UpdateFlowPanelLights : FsmStateAction
	{
		[Tooltip("The GameObject of the pink light")]
		[RequiredField]
		public FsmGameObject pinkLightStart;
		
		[Tooltip("The GameObject of the pink light")]
		[RequiredField]
		public FsmGameObject pinkLightEnd;
		
		[Tooltip("The Material of the pink light ON")]
		[RequiredField]
		public FsmObject pinkLightMaterialOn;
		
		[Tooltip("The Material of the pink light OFF")]
		[RequiredField]
		public FsmObject pinkLightMaterialOff;
		
		[Tooltip("The GameObject of the pink light")]
		[RequiredField]
		public FsmGameObject blueLightStart;
		
		[Tooltip("The GameObject of the pink light")]
		[RequiredField]
		public FsmGameObject blueLightEnd;
		
		[Tooltip("The Material of the blue light ON")]
		[RequiredField]
		public FsmObject blueLightMaterialOn;
		
		[Tooltip("The Material of the blue light OFF")]
		[RequiredField]
		public FsmObject blueLightMaterialOff;
		
		[Tooltip("The GameObject of the green light")]
		[RequiredField]
		public FsmGameObject greenLightStart;
		
		[Tooltip("The GameObject of the green light")]
		[RequiredField]
		public FsmGameObject greenLightEnd;
		
		[Tooltip("The Material of the green light ON")]
		[RequiredField]
		public FsmObject greenLightMaterialOn;
		
		[Tooltip("The Material of the green light OFF")]
		[RequiredField]
		public FsmObject greenLightMaterialOff;
		
		[Tooltip("The GameObject of the cylinders (to update their shaders)")]
		[RequiredField]
		[ArrayEditor(VariableType.GameObject)]
		public FsmArray debugTextMeshes;
		
		[Tooltip("The GameObject of the cylinders (to update their shaders)")]
		[RequiredField]
		public FsmGameObject cylinder;

		[Tooltip("The GameObject of the Puzzle itself.")]
		[RequiredField]
		public FsmOwnerDefault gameObject;
		
		/// <summary>
		/// Each pass looks up the owner's PuzzleFlowPanels again, so the owner must carry that
		/// component for any pass to work.
		/// </summary>
		public override void OnEnter()
		{ 
			UpdateEdgeLights();
			UpdatePanelLights ();
			UpdateDebugData();
			Finish();
		}

		/// <summary>
		/// Every start and end light gets a two-slot material list: slot 0 keeps its current first
		/// material and slot 1 becomes the on or off material for its colour. The same array is
		/// refilled for each light before it is assigned.
		/// </summary>
		private void UpdateEdgeLights(){
			GameObject self = Fsm.GetOwnerDefaultTarget(gameObject);
			PuzzleFlowPanels pfp = self.GetComponent <PuzzleFlowPanels> ();
			bool[,] lightState = pfp.getLightState ();
			MeshRenderer meshRenderer = null;
			Material[] materialList = new Material[2];
			
			meshRenderer = pinkLightStart.Value.GetComponent<MeshRenderer>();
			materialList [0] = meshRenderer.material;
			// For example, lightState[0,0] true gives the pink start light pinkLightMaterialOn in
			// slot 1.
			materialList [1] = lightState[0,0]? (Material)pinkLightMaterialOn.Value: (Material)pinkLightMaterialOff.Value;
			meshRenderer.materials = materialList;
			
			meshRenderer = blueLightStart.Value.GetComponent<MeshRenderer>();
			materialList [0] = meshRenderer.material;
			materialList [1] = lightState[0,1]? (Material)blueLightMaterialOn.Value: (Material)blueLightMaterialOff.Value;
			meshRenderer.materials = materialList;
			
			meshRenderer = greenLightStart.Value.GetComponent<MeshRenderer>();
			materialList [0] = meshRenderer.material;
			materialList [1] = lightState[0,2] ? (Material)greenLightMaterialOn.Value : (Material)greenLightMaterialOff.Value;
			meshRenderer.materials = materialList;






			// Row 5 is the end side and uses the same colour columns as row 0.
			meshRenderer = pinkLightEnd.Value.GetComponent<MeshRenderer>();
			materialList [0] = meshRenderer.material;
			materialList [1] = lightState[5,0] ? (Material)pinkLightMaterialOn.Value : (Material)pinkLightMaterialOff.Value;
			meshRenderer.materials = materialList;
			
			
			meshRenderer = blueLightEnd.Value.GetComponent<MeshRenderer>();
			materialList [0] = meshRenderer.material;
			materialList [1] = lightState[5,1] ? (Material)blueLightMaterialOn.Value : (Material)blueLightMaterialOff.Value;
			meshRenderer.materials = materialList;

			meshRenderer = greenLightEnd.Value.GetComponent<MeshRenderer>();
			materialList [0] = meshRenderer.material;
			materialList [1] = lightState[5,2] ? (Material)greenLightMaterialOn.Value : (Material)greenLightMaterialOff.Value;
			meshRenderer.materials = materialList;
			
		}
		
		/// <summary>
		/// Panel i reads grid row i+1, and panels 0 to 3 drive cylinder material slots 4, 3, 2 and
		/// 0. Nothing happens when no cylinder is assigned.
		/// </summary>
		private void UpdatePanelLights(){
			GameObject self = Fsm.GetOwnerDefaultTarget(gameObject);
			PuzzleFlowPanels pfp = self.GetComponent <PuzzleFlowPanels> ();
			bool[,] lightState = pfp.getLightState ();
			//Start
			GameObject cyl = cylinder.Value;
			
			if (cyl) {
				MeshRenderer objectRenderer = cyl.GetComponent <MeshRenderer> ();
				FlowPanel fpGreen = pfp.GetPanel (0);
				FlowPanel fpBlue = pfp.GetPanel (1);
				FlowPanel fpPink = pfp.GetPanel (2);
				FlowPanel fpRed = pfp.GetPanel (3);
				
				
				UpdatePanelRows (fpGreen, objectRenderer, 4, lightState [1, 0], lightState [1, 1], lightState [1, 2]);
				UpdatePanelRows (fpBlue, objectRenderer, 3, lightState [2, 0], lightState [2, 1], lightState [2, 2]);
				UpdatePanelRows (fpPink, objectRenderer, 2, lightState [3, 0], lightState [3, 1], lightState [3, 2]);
				UpdatePanelRows (fpRed, objectRenderer, 0, lightState [4, 0], lightState [4, 1], lightState [4, 2]);
			}

		}
		
		/// <summary>
		/// Moves the texture and the mask by the same offset so that the current row shows. It then
		/// sets the three flags in order on _Pink_On, _Blue_On and _Green_On, with 1 for on and 0
		/// for off.
		/// </summary>
		void UpdatePanelRows(FlowPanel fp, MeshRenderer mr, int materialIndex, bool redOn, bool blueOn, bool greenOn)
		{
			// This is one row's share of the texture height. With four rows in rowStart it is
			// 0.25, so currentRow 2 gives an offset of -2 * 0.25 + 0.25 = -0.25.
			float fpLength = 1.0f / (float)(fp.rowStart.GetLength(0));
			mr.materials[materialIndex].SetTextureOffset ("_Main_texture", new Vector2 (0, -(float)(fp.currentRow) * fpLength + 0.25f));
			mr.materials[materialIndex].SetTextureOffset ("_Mask", new Vector2 (0, -(float)(fp.currentRow) * fpLength + 0.25f));
			mr.materials[materialIndex].SetFloat("_Pink_On",  redOn ? 1f : 0f);
			mr.materials[materialIndex].SetFloat("_Blue_On",  blueOn ? 1f : 0f);
			mr.materials[materialIndex].SetFloat("_Green_On", greenOn ? 1f : 0f);
		}
		
		/// <summary>
		/// Panels 0 to 3 write to debugTextMeshes entries 0 to 3, so that array needs at least four
		/// GameObjects that each have a TextMesh. This only runs when a cylinder is assigned, and
		/// the cylinder is used only as that check.
		/// </summary>
		private void UpdateDebugData()
		{
			GameObject self = Fsm.GetOwnerDefaultTarget(gameObject);
			PuzzleFlowPanels pfp = self.GetComponent <PuzzleFlowPanels> ();
			//Start
			GameObject cyl = cylinder.Value;
			if (cyl) {
				FlowPanel fpGreen = pfp.GetPanel (0);
				FlowPanel fpBlue = pfp.GetPanel (1);
				FlowPanel fpPink = pfp.GetPanel (2);
				FlowPanel fpRed = pfp.GetPanel (3);
				
				
				TextMesh tm;
				//First
				tm = ((GameObject)debugTextMeshes.Values [0]).GetComponent<TextMesh>();
				tm.text = fpGreen.currentRow.ToString ();
				//Middle
				tm = ((GameObject)debugTextMeshes.Values [1]).GetComponent<TextMesh>();
				tm.text = fpBlue.currentRow.ToString ();
				//Third
				tm = ((GameObject)debugTextMeshes.Values [2]).GetComponent<TextMesh> ();
				tm.text = fpPink.currentRow.ToString ();
				//Fourth
				tm = ((GameObject)debugTextMeshes.Values [3]).GetComponent<TextMesh> ();
				tm.text = fpRed.currentRow.ToString ();
			}
		}
		
	}
}
