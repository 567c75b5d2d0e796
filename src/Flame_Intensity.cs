/*
 * Scales a particle flame by an integer intensity. ChangeFlame clamps the value to 0 through
 * maximumIntensity, and zero stops emission. Higher values raise lifetime, speed, size and
 * emission rate linearly while shrinking the stretch length.
 */
using UnityEngine;

public class Flame_Intensity : MonoBehaviour {

    private ParticleSystem ps;
    private ParticleSystemRenderer psr;

    public int maximumIntensity=10;

	// Use this for initialization
	void Start () {
        ps = this.GetComponent<ParticleSystem>();
        psr = this.GetComponent<ParticleSystemRenderer>();
	}
	

    public void ChangeFlame(int flameIntensity)
    {
        if (flameIntensity < 0)
        {
            flameIntensity = 0;
        }

        if (flameIntensity > maximumIntensity)
        {
            flameIntensity = maximumIntensity;
        }

        // The components are fetched here as well, in case ChangeFlame runs before Start.
        if (ps == null)
        {
            ps = this.GetComponent<ParticleSystem>();
            psr = this.GetComponent<ParticleSystemRenderer>();
        }

        if (flameIntensity == 0)
        {
            turnOffFlame();
        }
        else
        {

            // Intensity 1 gives the base values. For example, intensity 6 gives fi 5, which yields
            // a lifetime of 2.3, a rate of 23 and a lengthScale of 0.9.
            float fi = flameIntensity-1;

            ps.startLifetime = 1.5f+ fi * 0.16f;
            ps.startSpeed = 0.025f + fi * 0.009f;
            ps.startSize = 0.05f + fi * 0.017f;
            var emission = ps.emission;
            emission.rate = new ParticleSystem.MinMaxCurve(13+fi*2);
            psr.lengthScale = 1 -  fi * 0.02f;

        }
    }

    void turnOffFlame()
    {
        var emission = ps.emission;
        emission.rate = new ParticleSystem.MinMaxCurve(0);
    }
}
