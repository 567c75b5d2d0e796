/*
 * Loads each flow panel's main and mask textures by name into the cylinder's material slots, and
 * mirrors them when the panel has been flipped. It also writes every panel's two-number red, blue
 * and green solutions into debug text. Both passes run in OnEnter, skip all work when no cylinder
 * is assigned, and the action then finishes.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Lifeline")]
	public class UpdateFlowPanelTextures : FsmStateAction
	{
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
		
		public override void OnEnter()
		{ 
			UpdatePanelTextures();
			UpdateDebugData();
			Finish();
		}
		
		private void UpdatePanelTextures(){
			GameObject self = Fsm.GetOwnerDefaultTarget(gameObject);
			PuzzleFlowPanels pfp = self.GetComponent <PuzzleFlowPanels> ();
			//Start
			GameObject cyl = cylinder.Value;
			
			// Panels 0 to 3 map to cylinder material slots 4, 3, 2 and 0, the same slots that
			// UpdateFlowPanelLights scrolls.
			if (cyl) {
				MeshRenderer objectRenderer = cyl.GetComponent <MeshRenderer> ();
				FlowPanel fpGreen = pfp.GetPanel (0);
				FlowPanel fpBlue = pfp.GetPanel (1);
				FlowPanel fpPink = pfp.GetPanel (2);
				FlowPanel fpRed = pfp.GetPanel (3);
				
				
				
				UpdateMaterials (fpGreen, objectRenderer, 4);
				UpdateMaterials (fpBlue, objectRenderer, 3);
				UpdateMaterials (fpPink, objectRenderer, 2);
				UpdateMaterials (fpRed, objectRenderer, 0);
			}

		}
		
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
				
				// Each panel owns six text meshes in a row, so debugTextMeshes needs 24 entries;
				// panel 1, for instance, fills entries 6 to 11.
				UpdatePanelDebug (fpGreen, 0);
				UpdatePanelDebug (fpBlue, 6);
				UpdatePanelDebug (fpPink, 12);
				UpdatePanelDebug (fpRed, 18);
			}
		}
		
		/// <summary>
		/// The solution pairs are written in red, blue, green order. For index 6, entries 6 and 7
		/// get redSolution[0] and [1], entries 8 and 9 get the blue pair, and entries 10 and 11 get
		/// the green pair.
		/// </summary>
		void UpdatePanelDebug(FlowPanel fp, int index)
		{
			TextMesh tm;
			//First
			tm = ((GameObject)debugTextMeshes.Values [index]).GetComponent<TextMesh>();
			tm.text = fp.redSolution[0].ToString();
			tm = ((GameObject)debugTextMeshes.Values [index + 1]).GetComponent<TextMesh>();
			tm.text = fp.redSolution[1].ToString();
			
			//Middle
			tm = ((GameObject)debugTextMeshes.Values [index + 2]).GetComponent<TextMesh>();
			tm.text = fp.blueSolution[0].ToString();
			tm = ((GameObject)debugTextMeshes.Values [index + 3]).GetComponent<TextMesh>();
			tm.text = fp.blueSolution[1].ToString();
			
			//Third
			tm = ((GameObject)debugTextMeshes.Values [index + 4]).GetComponent<TextMesh>();
			tm.text = fp.greenSolution[0].ToString();
			tm = ((GameObject)debugTextMeshes.Values [index + 5]).GetComponent<TextMesh>();
			tm.text = fp.greenSolution[1].ToString();
		}
		
		void UpdateMaterials(FlowPanel fp, MeshRenderer mr, int index)
		{
			// The name is looked up under Textures/Panel_Puzzle in a Resources folder. A missing
			// asset, or one that is not a Texture, leaves the reference null.
			Texture mainTexture = (Resources.Load("Textures/Panel_Puzzle/" + fp.mainTextureName)) as Texture;
			Texture maskTexture = (Resources.Load("Textures/Panel_Puzzle/" + fp.maskTextureName)) as Texture;
			
			mr.materials[index].SetTexture("_Main_texture", mainTexture);
			mr.materials[index].SetTexture("_Mask", maskTexture);
			
			// A scale of -1 on an axis mirrors the texture along that axis. The main texture and
			// the mask get the same scale so that they stay aligned.
			Vector2 scale = new Vector2 (1f, 1f);
			if (fp.hasBeenFlippedHorizontal)
				scale.x = -1;
			if (fp.hasBeenFlippedVertical)
				scale.y = -1;
			
			
			
			mr.materials[index].SetTextureScale ("_Main_texture", scale);
			mr.materials[index].SetTextureScale ("_Mask", scale);
		}
		
	}
}
