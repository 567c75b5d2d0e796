/*
 * Animates a sand shader on this renderer's first material. While playAnimation is set,
 * _SandInterpolation climbs one unit per DurationTime seconds and _SandDrop climbs in two phases,
 * ending the run at 0.8. Changing Reverse while idle sets _Reverse_On, resets both values and
 * replays.
 */
using UnityEngine;

public class boiler_puzzle_Sand : MonoBehaviour {

    public float DurationTime;
    public bool Reverse;
    private bool ReverseCash;
    private float boolValue;
    public bool playAnimation;
    private Material[] mat;
    private float sandInterpolation;
    private float sandDrop;
    public Renderer rend;

	// Use this for initialization
	void Start () {
        rend = GetComponent<Renderer>();
        mat = rend.materials;
        mat[0].SetFloat("_SandInterpolation", sandInterpolation);
        mat[0].SetFloat("_SandDrop", sandDrop);
        if (Reverse == true)
        {
            boolValue = 1;
        }
        else
        {
            boolValue = 0;
        }
        mat[0].SetFloat("_Reverse_On", boolValue);
        ReverseCash = Reverse;
	}
	
	// Update is called once per frame
    void Update () {

        if (playAnimation == true)
        {
            sandInterpolation += (Time.deltaTime / DurationTime);
            mat[0].SetFloat("_SandInterpolation", sandInterpolation);
          
            // In the first phase, drop climbs at 2 per second until it passes 0.45, which takes
            // about 0.225 seconds.
            if (sandDrop < 0.45)
            {
                sandDrop += (Time.deltaTime / 0.5f);

                mat[0].SetFloat("_SandDrop", sandDrop);
            }
        }

        if (playAnimation == true && sandInterpolation >= 0.93f)
        {
            // The second phase waits for interpolation to reach 0.93. Drop then climbs at 1.25 per
            // second until reaching 0.8 stops playback.
            if (sandDrop >= 0.45 && sandDrop <= 0.8)
            {
                sandDrop += (Time.deltaTime / 0.8f);

                mat[0].SetFloat("_SandDrop", sandDrop);
            }

            if(sandDrop >= 0.8)
            {
                playAnimation = false;
               
            }
            
        }

        // ReverseCash holds the last applied Reverse value, so a change takes effect only after
        // the current run ends.
        if (playAnimation == false && Reverse != ReverseCash)
        {
            if (Reverse == true)
            {
                boolValue = 1;
            }
            else
            {
                boolValue = 0;
            }
            mat[0].SetFloat("_Reverse_On", boolValue);
            sandInterpolation = 0;
            sandDrop = 0;
            ReverseCash = Reverse;
            playAnimation = true;
        }

      
	}
  

}
