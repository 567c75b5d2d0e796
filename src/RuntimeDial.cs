/*
 * Runs a fraction-matching dial puzzle. AssignData builds a list of fractions whose shuffled
 * numerators and denominators label two dials, records which slots hold the scaled solution, and
 * starts both dials away from it. Swipes hooked up in StartPuzzleHook step a dial one slot per
 * rotation event and turn it to face the chosen label. Releasing a dial blinks the controller and
 * tree lights; they stay lit and OnBlinkingEndedCallback fires only if both dials match the
 * solution. UpdateDialTexts, UpdateDialAlignment, EnableScreen and Solve read fractionValues, so
 * AssignData must run first, and materials and timing come from controllerHelper.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GVR.Entity;
using UnityEngine;

public class RuntimeDial : MonoBehaviour
{
    /// <summary>
    /// Numerators are in x and denominators in y. After shuffling, the two parts of an entry are
    /// unrelated, so each axis is read as its own list of dial labels.
    /// </summary>
    public List<Vector2> fractionValues;
    /// <summary>
    /// This is the slot whose x equals the solution numerator, and the denominator index below is
    /// the slot whose y equals the solution denominator. GenerateFractions sets both through ref
    /// parameters.
    /// </summary>
    public int solutionNumeratorIndex;
    public int solutionDenumeratorIndex;

    public int currentNumeratorIndex;
    public int currentDenumeratorIndex;

    /// <summary>
    /// This scales originalFraction into the solution shown on the dials, so 1/3 with multiplier 2
    /// appears as 2 and 6.
    /// </summary>
    public int multiplier;

    public Vector2 originalFraction;

    public MeshRenderer controllerLight;
    /// <summary>
    /// This handle lets a new blink or StopAnimations cancel the blink that is running.
    /// </summary>
    public Coroutine blinkingLightCoroutine;

    public GameObject numeratorDial;
    public GameObject denominatorDial;

    public List<MeshRenderer> treeLights;

    public XmasControllerHelper controllerHelper;

    public GameObject numerator4Dials;
    public GameObject numerator6Dials;
    public GameObject denominator4Dials;
    public GameObject denominator6Dials;

    public GameObject numeratorScreen;
    public GameObject denominatorScreen;

    public delegate void OnBlinkingEnded();

    public OnBlinkingEnded OnBlinkingEndedCallback;

    /// <summary>
    /// These are UV offsets picked by index in UpdateLights, so the index must be 0 to 4.
    /// </summary>
    private readonly float[] lightsXOffsetsForLights = { 0.25f, 0.25f, 0.5f, 0.0f, 0.0f };
    private readonly float[] lightsYOffsetsForLights = { -0.25f, 0.0f, 0.0f, 0.0f, -0.25f };

    public void StartPuzzleHook()
    {
        // Unsubscribing first keeps repeated calls from attaching the handlers twice, because
        // removing a delegate that is not attached has no effect.
        EndPuzzleHook();
        TouchSwipeInCircleProperty numeratorSwipe = numeratorDial.GetComponent<TouchSwipeInCircleProperty>();
        TouchSwipeInCircleProperty denominatorSwipe = denominatorDial.GetComponent<TouchSwipeInCircleProperty>();

        numeratorSwipe.OnRotationChangedOwner += RotationChanged;
        numeratorSwipe.OnTouchExitOwner += OnDialButtonReleased;

        denominatorSwipe.OnRotationChangedOwner += RotationChanged;
        denominatorSwipe.OnTouchExitOwner += OnDialButtonReleased;
    }

    public void EndPuzzleHook()
    {
        TouchSwipeInCircleProperty numeratorSwipe = numeratorDial.GetComponent<TouchSwipeInCircleProperty>();
        TouchSwipeInCircleProperty denominatorSwipe = denominatorDial.GetComponent<TouchSwipeInCircleProperty>();

        numeratorSwipe.OnRotationChangedOwner -= RotationChanged;
        numeratorSwipe.OnTouchExitOwner -= OnDialButtonReleased;

        denominatorSwipe.OnRotationChangedOwner -= RotationChanged;
        denominatorSwipe.OnTouchExitOwner -= OnDialButtonReleased;
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        // This prints the unscaled fraction, then every dial pair as stored, including the
        // shuffled decoys.
        builder.AppendFormat("Chosen solution: {0}/{1} Multiplier {2} DialNumbers: ", (int)originalFraction.x, (int)originalFraction.y, multiplier);
        for (int i = 0; i < fractionValues.Count; i++)
        {
            builder.AppendFormat("{0}/{1}, ", fractionValues[i].x, fractionValues[i].y);
        }
        builder.AppendLine();
        return builder.ToString();
    }

    internal void Blink()
    {
        if (blinkingLightCoroutine != null)
        {
            StopCoroutine(blinkingLightCoroutine);
        }
        // IsSolved is evaluated once here, so the blink's ending reflects the dial state at
        // release time.
        blinkingLightCoroutine = StartCoroutine(BlinkLightCoroutine(controllerLight, treeLights, controllerHelper.blinkDelay, controllerHelper.nbBlinks,
            controllerHelper.controllerLightOffMaterial, controllerHelper.controllerLightOnMaterial,
            controllerHelper.treeLightOffMaterial, controllerHelper.treeLightOnMaterial,
            IsSolved()));

        AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ6_XMAS_LIGHTS_FLICKER, controllerLight.gameObject);
    }

    private IEnumerator BlinkLightCoroutine(MeshRenderer controllerLightRenderer, List<MeshRenderer> treeLightRenderers, float delay, int nbBlinks,
                                            Material controllerOffMaterial, Material controllerOnMaterial, Material treeOffMaterial, Material treeOnMaterial,
                                            bool shouldStayOn)
    {
        // A single WaitForSeconds is reused. Each blink is on for delay and then off for delay, so
        // the defaults of 3 blinks at 0.25 s take 1.5 s.
        WaitForSeconds wait = new WaitForSeconds(delay);
        int blinkCount = 0;
        while (blinkCount < nbBlinks)
        {
            SetDialLightMaterials(controllerOnMaterial, treeOnMaterial);
            yield return wait;
            SetDialLightMaterials(controllerOffMaterial, treeOffMaterial);
            yield return wait;
            blinkCount++;
        }

        // When the puzzle is not solved, the loop has already left every light off.
        if (shouldStayOn)
        {
            SetDialLightMaterials(controllerOnMaterial, treeOnMaterial);

            if (OnBlinkingEndedCallback != null)
            {
                OnBlinkingEndedCallback();
            }
        }
    }

    private void SetDialLightMaterials(Material controllerMaterial, Material treeMaterial)
    {
        controllerLight.material = controllerMaterial;
        foreach (MeshRenderer treeLight in treeLights)
        {
            treeLight.material = treeMaterial;
        }
    }

    /// <summary>
    /// This cancels any blink and forces every light to its off material.
    /// </summary>
    internal void StopAnimations()
    {
        if (blinkingLightCoroutine != null)
        {
            StopCoroutine(blinkingLightCoroutine);
        }

        foreach (MeshRenderer treeLight in treeLights)
        {
            treeLight.material = controllerHelper.treeLightOffMaterial;
        }
        controllerLight.material = controllerHelper.controllerLightOffMaterial;
    }

    public void AssignData(Vector2 currentFraction, int multiplier, int numbersPerDial)
    {
        this.multiplier = multiplier;
        originalFraction = currentFraction;
        fractionValues = GenerateFractions(currentFraction, multiplier, numbersPerDial, ref solutionNumeratorIndex, ref solutionDenumeratorIndex);

        // The current indices keep their previous values and are re-rolled only while they equal
        // the solution slot. fractionValues needs at least two entries for these loops to end.
        while (currentNumeratorIndex == solutionNumeratorIndex)
        {
            currentNumeratorIndex = Random.Range(0, fractionValues.Count);
        }

        while (currentDenumeratorIndex == solutionDenumeratorIndex)
        {
            currentDenumeratorIndex = Random.Range(0, fractionValues.Count);
        }

    }

    /// <summary>
    /// The first entry is the solution, chosenFraction * multiplier. The rest are dialCount - 1
    /// random decoys with numerator 1 to 99 and a larger denominator.
    /// </summary>
    private List<Vector2> GenerateFractions(Vector2 chosenFraction, int multiplier, int dialCount, ref int solutionNumeratorIndex, ref int solutionDenominatorIndex)
    {
        List<Vector2> results = new List<Vector2>();
        Vector2 solutionFraction = chosenFraction * multiplier;
        results.Add(solutionFraction);
        for (int i = 0; i < dialCount - 1; i++)
        {
            bool hasToSearch = true;
            while (hasToSearch)
            {
                int numerator = Random.Range(1, 100);
                int denominator = Random.Range(numerator + 1, 100);
                float value = numerator / (float)denominator;
                // A decoy is rejected if it reuses the chosen fraction's raw numerator or
                // denominator, or if it clashes with any entry already kept. For chosen 1/3 scaled
                // to 2/6, 4/12 is rejected for equal value and 1/5 for reusing numerator 1.
                hasToSearch = value > 1.0f || numerator == (int)chosenFraction.x || denominator == (int)chosenFraction.y || Vector2ListContainsFraction(numerator, denominator, results);
                if (!hasToSearch)
                {
                    Vector2 fraction = new Vector2(numerator, denominator);
                    results.Add(fraction);
                }
            }
        }

        // The columns are shuffled apart, so the solution's numerator and denominator land in
        // unrelated slots.
        results = shuffleNumeratorAndDenominators(results);
        // Decoys never share a numerator or denominator with the solution, so each comparison
        // below matches exactly one slot.
        for (int i = 0; i < results.Count; i++)
        {
            Vector2 result = results[i];
            if (result.x == solutionFraction.x)
            {
                solutionNumeratorIndex = i;
            }
            if (result.y == solutionFraction.y)
            {
                solutionDenominatorIndex = i;
            }
        }
        return results;
    }

    private List<Vector2> shuffleNumeratorAndDenominators(List<Vector2> list)
    {
        List<Vector2> shuffledList = new List<Vector2>(list.Count);
        List<float> upperNumbersList = new List<float>(list.Count);
        List<float> lowerNumbersList = new List<float>(list.Count);

        // Each column is split out and shuffled on its own by LifelineLibrary.ShuffleArray, then
        // the columns are paired again by position.
        foreach (Vector2 item in list)
        {
            upperNumbersList.Add(item.x);
            lowerNumbersList.Add(item.y);
        }

        LifelineLibrary.ShuffleArray(upperNumbersList);
        LifelineLibrary.ShuffleArray(lowerNumbersList);

        for (int i = 0; i < upperNumbersList.Count; i++)
        {
            float first = upperNumbersList[i];
            float second = lowerNumbersList[i];
            shuffledList.Add(new Vector2(first, second));
        }


        return shuffledList;
    }

    /// <summary>
    /// This returns true if any entry has the same value within Mathf.Approximately, or shares the
    /// numerator or the denominator.
    /// </summary>
    private bool Vector2ListContainsFraction(int numerator, int denominator, List<Vector2> list)
    {
        bool result = false;
        float fractionValue = numerator / (float)denominator;
        for (int i = 0; i < list.Count; i++)
        {
            float vectorValue = list[i].x / list[i].y;
            if (Mathf.Approximately(fractionValue, vectorValue) || list[i].x == numerator || list[i].y == denominator)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    internal void RotateDial(Transform dialToRotate, bool numerator, bool forward)
    {
        int previousIndex = currentNumeratorIndex;
        if (!numerator)
        {
            previousIndex = currentDenumeratorIndex;
        }

        int posNeg = 1;
        if (!forward)
        {
            posNeg = -1;
        }

        // With 4 entries, going forward from 3 gives 0. Going back from 0 gives -1, because the C#
        // remainder keeps the sign, so the next check wraps it to 3.
        int newIndex = (previousIndex + posNeg) % fractionValues.Count;

        if (newIndex < 0)
        {
            newIndex = (fractionValues.Count - 1);
        }

        if (!numerator)
        {
            currentDenumeratorIndex = newIndex;
        }
        else
        {
            currentNumeratorIndex = newIndex;
        }

        // The old and new index are passed so the dial turns by the angle between those two
        // labels.
        AlignDialButtonToSelection(dialToRotate, numerator, previousIndex, newIndex);
    }


    private void InitializeDialButtonToSelection(Transform dial, Transform dialNumberTransform)
    {
        Vector3 dialDirectionToCurrentSelectedNumber = dialNumberTransform.position - dial.position;
        dialDirectionToCurrentSelectedNumber.Normalize();

        // This is a signed angle around dial.forward from the helper's left direction to the
        // label. Transform.Rotate applies it on top of the dial's current rotation.
        float angle = LifelineLibrary.AngleSigned(-controllerHelper.transform.right, dialDirectionToCurrentSelectedNumber, dial.forward);

        dial.Rotate(Vector3.forward, angle);
    }

    private GameObject[] GetDials(bool numerator)
    {
        // Any count other than 4 or 6 falls back to numerator4Dials. The labels come back in child
        // order, which is the order UpdateDialTexts fills them in.
        GameObject dialGo = numerator4Dials;
        if (numerator)
        {
            if (fractionValues.Count == 4)
            {
                dialGo = numerator4Dials;
            }
            if (fractionValues.Count == 6)
            {
                dialGo = numerator6Dials;
            }
        }
        else
        {
            if (fractionValues.Count == 4)
            {
                dialGo = denominator4Dials;
            }
            if (fractionValues.Count == 6)
            {
                dialGo = denominator6Dials;
            }
        }
        TextMesh[] dials = dialGo.GetComponentsInChildren<TextMesh>();
        List<GameObject> gos = new List<GameObject>(dials.Length);
        foreach (TextMesh dial in dials)
        {
            gos.Add(dial.gameObject);
        }
        return gos.ToArray();
    }

    private void AlignDialButtonToSelection(Transform rotatedDial, bool numerator, int previousIndex, int newIndex)
    {
        GameObject[] dials = GetDials(numerator);
        Vector3 dialToPrevious = dials[previousIndex].transform.position - rotatedDial.position;
        dialToPrevious.Normalize();
        Vector3 dialToCurrent = dials[newIndex].transform.position - rotatedDial.position;
        dialToCurrent.Normalize();

        // The dial turns by the signed angle between the directions from its centre to the
        // previous label and to the new label.
        float angleBetweenDials = LifelineLibrary.AngleSigned(dialToPrevious, dialToCurrent, rotatedDial.forward);
        rotatedDial.Rotate(Vector3.forward, angleBetweenDials);

        AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ6_DIAL_TURN_CLICK, rotatedDial.gameObject);
    }

    private void RotationChanged(int touchRotationDiff, TouchSwipeInCircleProperty circleSwipe)
    {
        // A difference of zero or less counts as a forward step.
        RotateDial(circleSwipe.gameObject.transform,
                   numeratorDial == circleSwipe.gameObject,
                   touchRotationDiff <= 0);
    }

    private void OnDialButtonReleased(TouchRotatableProperty circleSwipe)
    {
        Blink();
    }

    public void UpdateLights(int index)
    {
        MeshFilter mf = controllerLight.GetComponent<MeshFilter>();
        // The UVs are copied and shifted into a new mesh, so the shared mesh and anything else
        // using it stay unchanged. For example, index 2 shifts u by 0.5.
        Mesh originalMesh = mf.sharedMesh;
        Vector2[] originalUVs = originalMesh.uv;
        List<Vector2> newUVs = new List<Vector2>(originalUVs.Length);
        foreach (Vector2 uv in originalUVs)
        {
            newUVs.Add(uv + new Vector2(lightsXOffsetsForLights[index], lightsYOffsetsForLights[index]));
        }

        Mesh newMesh = new Mesh();
        newMesh.name = originalMesh.name;
        newMesh.vertices = originalMesh.vertices;
        newMesh.triangles = originalMesh.triangles;
        newMesh.SetUVs(0, newUVs);
        newMesh.colors = originalMesh.colors;
        newMesh.normals = originalMesh.normals;
        newMesh.tangents = originalMesh.tangents;

        mf.mesh = newMesh;

        SetDialLightMaterials(controllerHelper.controllerLightOffMaterial, controllerHelper.treeLightOffMaterial);
    }

    public void UpdateDialTexts()
    {
        GameObject numeratorGo = numerator4Dials;
        GameObject denominatorGo = denominator4Dials;
        // Any count other than 4 uses the six-label groups. The number of TextMesh children must
        // not exceed fractionValues.Count.
        if (fractionValues.Count == 4)
        {
            numerator4Dials.SetActive(true);
            denominator4Dials.SetActive(true);
        }
        else
        {
            numerator6Dials.SetActive(true);
            denominator6Dials.SetActive(true);
            numeratorGo = numerator6Dials;
            denominatorGo = denominator6Dials;
        }

        TextMesh[] numeratorTexts = numeratorGo.GetComponentsInChildren<TextMesh>();
        int count = 0;
        foreach (TextMesh textMesh in numeratorTexts)
        {
            int num = (int)fractionValues[count].x;
            // The format pads to two digits, so 7 shows as "07".
            textMesh.text = string.Format("{0:00}", num);
            count++;
        }
        TextMesh[] denominatorTexts = denominatorGo.GetComponentsInChildren<TextMesh>();
        count = 0;
        foreach (TextMesh textMesh in denominatorTexts)
        {
            int denom = (int)fractionValues[count].y;
            textMesh.text = string.Format("{0:00}", denom);
            count++;
        }

        numeratorDial.SetActive(true);
        denominatorDial.SetActive(true);
    }

    public void EnableScreen(bool useNumerator)
    {
        // The screen shows the solution for one half of the fraction. That half's dial and labels
        // are hidden, and only the other dial stays usable.
        GameObject screen = useNumerator ? numeratorScreen : denominatorScreen;
        screen.SetActive(true);
        TextMesh text = screen.GetComponentInChildren<TextMesh>();
        int num = (int)fractionValues[solutionNumeratorIndex].x;
        if (!useNumerator)
        {
            num = (int)fractionValues[solutionDenumeratorIndex].y;
        }
        text.text = string.Format("{0:00}", num);

        if (fractionValues.Count == 4)
        {
            numerator4Dials.SetActive(!useNumerator);
            denominator4Dials.SetActive(useNumerator);
        }
        else
        {
            numerator6Dials.SetActive(!useNumerator);
            denominator6Dials.SetActive(useNumerator);
        }

        numeratorDial.SetActive(!useNumerator);
        denominatorDial.SetActive(useNumerator);

        // Setting the hidden half to its solution slot makes IsSolved depend only on the dial that
        // is still shown.
        if (useNumerator)
        {
            currentNumeratorIndex = solutionNumeratorIndex;
        }
        else
        {
            currentDenumeratorIndex = solutionDenumeratorIndex;
        }
    }

    public void UpdateDialAlignment()
    {
        GameObject[] numeratorDialsGo = GetDials(true);
        GameObject[] denominatorDialsGo = GetDials(false);

        // This turns each dial from its current rotation to face its current label and is meant to
        // run after UpdateDialTexts has shown the labels.
        InitializeDialButtonToSelection(numeratorDial.transform, numeratorDialsGo[currentNumeratorIndex].transform);
        InitializeDialButtonToSelection(denominatorDial.transform, denominatorDialsGo[currentDenumeratorIndex].transform);
    }

    public void Solve()
    {
        SetDialLightMaterials(controllerHelper.controllerLightOnMaterial, controllerHelper.treeLightOnMaterial);
        // The rotations use the current indices as the start, so they must run before the indices
        // are set to the solution.
        AlignDialButtonToSelection(numeratorDial.transform, true, currentNumeratorIndex, solutionNumeratorIndex);
        AlignDialButtonToSelection(denominatorDial.transform, false, currentDenumeratorIndex, solutionDenumeratorIndex);
        currentDenumeratorIndex = solutionDenumeratorIndex;
        currentNumeratorIndex = solutionNumeratorIndex;
    }

    public bool IsSolved()
    {
        return currentNumeratorIndex == solutionNumeratorIndex && currentDenumeratorIndex == solutionDenumeratorIndex;
    }
}
