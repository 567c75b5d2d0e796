/*
 * Drives one slide: it shows a cell of a slide texture on a projector screen, tints the fraction
 * label and picks a symbol by rewriting the symbol mesh's UVs. SetFraction stores a fraction and
 * symbol and clears isFiller without redrawing anything. Show then activates the object, applies
 * color and texture, and hides the fraction text and symbol while the slide is still a filler.
 */
using UnityEngine;

using System.Collections.Generic;

[ExecuteInEditMode]
public class XmasSlide : MonoBehaviour 
{
	public GameObject screenGameObject;
	public Material projectorScreenMaterial;
	public Texture slideTextureForScreen;
	public int slideIndexForTexture;

    //slides will have a textmesh containing fraction under a picture of a sign symbol
    public Color fractionColor = new Color(0, 0, 0, 0);
    public TextMesh fractionTextMesh;
    public MeshFilter symbolMeshFilter;
    public bool isFiller = true;


    public bool isPartySlide;

    private Vector2 fraction;
    private int symbol;

	/// <summary>
	/// Per-symbol UV offsets indexed by the symbol number, so UpdateSymbolDisplay accepts indices 0
	/// to 4 only.
	/// </summary>
	private readonly float[] lightsXOffsetsForSlides = new float[]{0.25f, 0.25f, 0.5f, 0.0f, 0.0f};	
	private readonly float[] lightsYOffsetsForSlides = new float[]{0.0f, 0.25f, 0.25f, 0.25f, 0.0f};


	public void UpdateProjectorTexture ()
	{
		// Without a screen object the shared material is edited directly; otherwise the screen
		// renderer's own material is used.
		if(screenGameObject == null){
			projectorScreenMaterial.mainTexture = slideTextureForScreen;

			// The offset moves half a texture per column and a quarter per row, two columns wide:
			// index 5 gives x 1, y 2, offset (0.5, 0.5).
			int slideIndexY = slideIndexForTexture / 2;
			int slideIndexX = slideIndexForTexture % 2;

			projectorScreenMaterial.mainTextureOffset = new Vector2(slideIndexX * (1.0f / 2.0f), slideIndexY * (1.0f / 4.0f));
			
			projectorScreenMaterial.SetTexture("_EmissionMap", slideTextureForScreen);
			projectorScreenMaterial.SetTexture("_AlbedoMap", slideTextureForScreen);
		}else{
			Material mat = screenGameObject.GetComponent<MeshRenderer>().material;
			mat.mainTexture = slideTextureForScreen;
			
			int slideIndexY = slideIndexForTexture / 2;
			int slideIndexX = slideIndexForTexture % 2;
			
			mat.mainTextureOffset = new Vector2(slideIndexX * (1.0f / 2.0f), slideIndexY * (1.0f / 4.0f));			
			mat.SetTexture("_EmissionMap", slideTextureForScreen);
			mat.SetTexture("_AlbedoMap", slideTextureForScreen);
		}

	}

    public void UpdateFractionColor()
    {
        if (fractionTextMesh)
        {
            Material mat = fractionTextMesh.GetComponent<MeshRenderer>().material; //Editor only! will leak, but gets destroyed when exiting Editor mode
            mat.color = fractionColor;
        }
    }

    public void SetFraction(Vector2 fraction, int symbol)
    {
        // Marks the slide as real so Show keeps its fraction display visible.
        isFiller = false;

        this.fraction = fraction;
        this.symbol = symbol;
    }


    public void UpdateFractionDisplay(Vector2 fraction)
    {
        this.fraction = fraction;
        fractionTextMesh.text = string.Format("{0}/{1}", (int)fraction.x, (int)fraction.y);
    }

    public void UpdateSymbolDisplay(int index)
    {
        symbol = index;

        Mesh mesh = symbolMeshFilter.mesh;
        
        Vector2[] oldUVs = mesh.uv;
        
        List<Vector2> uvList = new List<Vector2>(oldUVs.Length);


		// Corners of a quarter-size cell; index 2 shifts them by (0.5, 0.25).
		Vector2[] uvSide = new Vector2[] { new Vector2(0, 0), new Vector2(0, 0.25f), new Vector2(0.25f, 0.25f), new Vector2(0.25f, 0.0f)};

		foreach(Vector2 uv in uvSide){
			uvList.Add(uv + new Vector2(lightsXOffsetsForSlides[index], lightsYOffsetsForSlides[index]));
		}
		// Sets exactly these four points as UV channel 0, whatever the old UV count.
		mesh.SetUVs(0, uvList);
    }

    public void DisableFractionDisplay()
    {
		fractionTextMesh.gameObject.SetActive(false);
		
		MeshRenderer symbolMeshRenderer = symbolMeshFilter.GetComponent<MeshRenderer>();
		symbolMeshRenderer.enabled = false;
    }

	public void Show ()
	{
		gameObject.SetActive(true);
		
		UpdateFractionColor();
		
		UpdateProjectorTexture();
		
		// Filler slides have their fraction text and symbol hidden each time they are shown.
		if(isFiller){
			DisableFractionDisplay();
		}
	}
	
	public void Hide ()
	{
		gameObject.SetActive(false);
	}

}
