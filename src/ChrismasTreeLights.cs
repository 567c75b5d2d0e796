/*
 * Drives the emissive intensity of the renderer's first material: it is dark at start unless
 * lightOn is set, and each time Trying is set, a flicker coroutine runs while Update counts one
 * second, then settles the light bright or dark.
 */
using UnityEngine;
using System.Collections;

public class ChrismasTreeLights : MonoBehaviour {

    public bool lightOn;    // Bright
    public bool Trying;     // Flicker
    /// <summary>
    /// Keeps the flicker coroutine from being started again on every frame of the same attempt.
    /// </summary>
    bool Starcounting;
    Material[] mat;
    public Renderer rend;

    float counter;
    float minFlickerSpeed = 0.1f; // Minimum speed of the animation
    float maxFlickerSpeed = 0.5f; // Maximum speed of the animation

    // Use this for initialization
    void Start () {
        rend = GetComponent<Renderer>();
        mat = rend.materials;
        if (!lightOn)
        {
            mat[0].SetFloat("_EmissiveIntensity", 0);
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (Trying == true)
        {
            if (!Starcounting)
            {
                // Five cycles of 0.05 s plus 0.05 to 0.15 s each last 0.5 to 1.0 s in all.
                StartCoroutine(Enableflinker(5));
                Starcounting = true;
            }
            counter += Time.deltaTime;
            if(counter >= 1.0f)
            {
                // The final level depends on lightOn, so setting it before Trying decides the
                // outcome.
                if (lightOn)
                {
                    mat[0].SetFloat("_EmissiveIntensity", 1.5f );
                }
                else
                {
                    mat[0].SetFloat("_EmissiveIntensity", 0);
                }
                Trying = false;
                counter = 0;
                Starcounting = false;
            }
        }
	}



    IEnumerator Enableflinker(int nTimes)
    {
        while (nTimes > 0)
        {    
            float random = Random.Range(0.3f, 2.0f); // Pick a random value between 0.3 and 2
            float intensity = Mathf.PerlinNoise(random, Time.time);
            mat[0].SetFloat("_EmissiveIntensity", 1.0f);

            yield return new WaitForSeconds(0.05f);

            mat[0].SetFloat("_EmissiveIntensity", intensity);
            float waiting = Random.Range(0.05f, 0.15f);
            yield return new WaitForSeconds(waiting); // The light changes every 0.05 to 0.15 seconds.
            nTimes--;
        }
    }
}
