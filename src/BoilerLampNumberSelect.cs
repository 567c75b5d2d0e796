/*
 * Shows one digit on a lamp by scaling element 0 of the renderer's materials to a third of its
 * texture and offsetting it to one cell of a 3x3 grid. The stored symbol set picks which of three
 * grid textures is used, and two sets switch to a whole separate texture for 5.
 * UpdateSymbolTexture records the set, and each later ChangeNumber reads it. Start applies the
 * numeric texture and starts a coroutine that keeps varying the "_Light_intensity" float.
 */
using UnityEngine;
using System.Collections;

public class BoilerLampNumberSelect : MonoBehaviour {
	
	/// <summary>
	/// Filled by Start, UpdateSymbolTexture or ChangeNumber, whichever runs first; only element 0
	/// is ever changed.
	/// </summary>
	private Material[] mat;
    /// <summary>
    /// Indexed by symbol set: 0 numeric, 1 Cambodge, 2 Needle.
    /// </summary>
    public Texture[] symbolTextures;
    public Texture needleKey5Texture;
	public Texture cambodgeKey5Texture;
    public PuzzleKeypadDifficultySettings.SymbolSetType symbolType;

    /// <summary>
    /// A third on each axis, so the material shows a single cell of the 3x3 grid.
    /// </summary>
    private float scaleX = 0.333f;
    private float scaleY = 0.333f;

	// Use this for initialization
	void Start () {
        Renderer materialScr = GetComponent<Renderer>();
        mat = materialScr.materials;
        mat[0].mainTexture = symbolTextures[0];//default is start in numeric symbol
        mat[0].SetTextureScale("_MainTex", new Vector2(scaleX, scaleY));
        StartCoroutine(UpdateLightIntensity());
	}
	
	public void UpdateSymbolTexture(PuzzleKeypadDifficultySettings.SymbolSetType newSymbolType)
    {
        symbolType = newSymbolType;

        // The set type is stored before this check, so ChangeNumber still uses it when fewer than
        // three textures are assigned.
        if (symbolTextures.Length < 3)
        {//textures not yet found
            return;
        }

        Renderer materialScr = GetComponent<Renderer>();
        mat = materialScr.materials;
        switch (newSymbolType)
        {
            case PuzzleKeypadDifficultySettings.SymbolSetType.Numeric:
                mat[0].mainTexture = symbolTextures[0];
                break;
            case PuzzleKeypadDifficultySettings.SymbolSetType.Cambodge:
                mat[0].mainTexture = symbolTextures[1];
                break;
            case PuzzleKeypadDifficultySettings.SymbolSetType.Needle:
                mat[0].mainTexture = symbolTextures[2];
                break;
        }
        // Only the scale is reset here; the offset left by the last ChangeNumber call stays.
        mat[0].SetTextureScale("_MainTex", new Vector2(scaleX, scaleY));
    }

    IEnumerator UpdateLightIntensity()
    {
        while (gameObject.activeSelf)
        {
            // Example: a Perlin sample of about 0.4 gives an intensity of 1.3. The int overload of
            // Range excludes 10, so the next change comes after 1 to 9 whole seconds.
            float randomIntensity = UnityEngine.Random.Range(1f, 2f);
            float intensity = Mathf.PerlinNoise(randomIntensity, Time.time);
            mat[0].SetFloat("_Light_intensity", 0.9f + intensity);
            yield return new WaitForSeconds(UnityEngine.Random.Range(1, 10));
        }   
    }
	
	//invert the x axis and center the number in the sprite
	public void ChangeNumber(int newNumber){
		// This local scaleY hides the field, and only case 5 sets it to -1. Input is clamped, so
		// -3 shows 0 and 12 shows 9.
		float offsetX = 2; float offsetY = 0;
        float scaleY = 1;

        if (newNumber < 0) newNumber = 0;
		else if (newNumber > 9) newNumber = 9;

        if (mat == null)//for some reason mat are not initialized
        {
            Renderer rScr = GetComponent<Renderer>();
            mat = rScr.materials;
        }

        switch (symbolType)
        {
            case PuzzleKeypadDifficultySettings.SymbolSetType.Numeric :
                mat[0].mainTexture = symbolTextures[0];
            break;
            case PuzzleKeypadDifficultySettings.SymbolSetType.Cambodge:
                // For 5 in this set a separate whole texture is used at scale 1.25 and offset
                // -0.125, and the method returns before the grid mapping below.
                if (newNumber == 5)
                {//cambodge 5 special support
                    mat[0].mainTexture = cambodgeKey5Texture;
                    mat[0].SetTextureScale("_MainTex", new Vector2(1.25f, 1.25f));
                    mat[0].SetTextureOffset("_MainTex", new Vector2(-0.125f, 0));
                    return;
                }
                else
                {
                    mat[0].mainTexture = symbolTextures[1];
                }
                break;
            case PuzzleKeypadDifficultySettings.SymbolSetType.Needle:
                if (newNumber == 5)
                {//needle 5 special support
                    mat[0].mainTexture = needleKey5Texture;
                    mat[0].SetTextureScale("_MainTex", new Vector2(1.25f, 1.25f));
                    mat[0].SetTextureOffset("_MainTex", new Vector2(-0.125f, 0));
                    return;
                }
                else
                {
                    mat[0].mainTexture = symbolTextures[2];
                }
                break;
        }

        // Row 0 holds 7, 8, 9, row 1 holds 3, 4, 6 and row 2 holds 0, 1, 2. For 4, the offset is
        // (0.333, 0.333) and the scale is (0.333, 0.333). 5 reads the same cell as 9 with a
        // negative y scale, which flips it vertically.
        switch (newNumber){
			case 0 :
				offsetX = 0;offsetY = 2;
			break;
			case 1:
				offsetX = 1;offsetY = 2;
			break;
			case 2:
				offsetX = 2;offsetY = 2;
			break;
			case 3:
				offsetX = 0;offsetY = 1;
			break;
			case 4:
				offsetX = 1;offsetY = 1;
			break;
			case 5:
				offsetX = 2;offsetY = 0; scaleY = -1; //invert scale only
			break;
			case 6:
				offsetX = 2;offsetY = 1;
			break;	
			case 7:
				offsetX = 0;offsetY = 0;
			break;
			case 8:
				offsetX = 1;offsetY = 0;
			break;
			case 9:
				offsetX = 2;offsetY = 0;
			break;
		}
        mat[0].SetTextureScale("_MainTex", new Vector2(scaleX, scaleY * 0.333f));
        mat[0].SetTextureOffset("_MainTex", new Vector2(scaleX * offsetX, 0.333f * offsetY));
	}
}
