/*
 * Describes one weight piece: its value and footprint, the slot it sits in, and which scale side
 * owns it. Setting WeightValue sets width and depth for values 1, 2, 4, 8 and 16. Setting
 * targetPosition recomputes distanceOrder. AddOnBalance and RemoveFromBalance pass the weight to
 * the linked PuzzleBalance and toggle isOnScale. While the weight is on the scale with a slot
 * assigned, LateUpdate holds it on that slot every frame.
 */
using UnityEngine;

public class WeightContainer : MonoBehaviour {

    public int weightValue = 0;
    public Vector3 shelfPosition = new Vector3();
    protected Transform TargetPosition = null;
    public PuzzleBalance pBalance;
    public string scaleName;
    protected bool isOnScale = false;
    public PuzzleBalance_ScaleSide scaleOwner;

    [Header("Single Player Configuration")]
    public PuzzleBalance.PuzzleBalanceCrossPuzzle crossPuzzle;
    protected int CrossoverIntValue = -1;
    public PuzzleBalanceFixedWeightPosition fixedSPPosition;

    public enum PuzzleBalanceFixedWeightPosition
    {
        None = 0, SPPositionA = 1, SPPositionB, SPPositionC, SPPositionD, SPPositionE, SPPositionF
    }

    // Distance bit
    public float distanceOrder = Mathf.Infinity;
    public float width = 1f;
    public float depth = 1f;

    /// <summary>
    /// Other values keep the previous width and depth, and writing the weightValue field directly,
    /// as the inspector does, skips this setter.
    /// </summary>
    public int WeightValue
    {
        get
        {
            return weightValue;
        }

        set
        {
            weightValue = value;

            switch (weightValue)
            {
                case 1:
                    width = 0.14f;
                    depth = 0.14f;
                    break;
                case 2:
                    width = 0.12f;
                    depth = 0.14f;
                    break;
                case 4:
                    width = 0.21f;
                    depth = 0.2f;
                    break;
                case 8:
                    width = 0.14f;
                    depth = 0.17f;
                    break;
                case 16:
                    width = 0.3f;
                    depth = 0.24f;
                    break;
            }
        }
    }
    public Transform crossOverCrestIconPosition;
    public GameObject crossOverIconBase;
    public Transform targetPosition
    {
        get
        {
            return TargetPosition;
        }
        set
        {
            TargetPosition = value;
            if (TargetPosition)
            {
                // Left-side slots get 2 added, for example local x 0.5 gives 2.5 on the left and
                // 0.5 on the right; a null slot leaves the old value.
                distanceOrder = TargetPosition.localPosition.x - (scaleOwner == PuzzleBalance_ScaleSide.Left? -2 : 0);
            }
        }
    }

    public int crossoverIntValue
    {
        get
        {
            return CrossoverIntValue;
        }
        set
        {
            CrossoverIntValue = value;
        }

    }

    /// <summary>
    /// Copies crossPuzzle from the linked balance only when its cross puzzle is enabled; otherwise
    /// the weight keeps its own setting.
    /// </summary>
    private void OnValidate()
    {
        if (pBalance != null)
        {
            if (pBalance.enableCrossPuzzle)
            {
                crossPuzzle = pBalance.crossPuzzle;
            }
        }
    }

    void LateUpdate()
    {
        // LateUpdate runs after every Update, so the snap wins over any movement applied earlier
        // in the frame.
        if (targetPosition && isOnScale)
        {
            gameObject.transform.position = targetPosition.position;
        }
    }

    /// <summary>
    /// isOnScale changes only when a balance is linked, so without pBalance the weight is never
    /// pinned to its slot.
    /// </summary>
    public void AddOnBalance(bool fromOpponent)
    {
        if (pBalance)
        {
            pBalance.AddWeight(this, fromOpponent);
            isOnScale = true;
        }
    }

    public void RemoveFromBalance(bool fromOpponent)
    {
        if (pBalance)
        {
            pBalance.RemoveWeight(this, fromOpponent);
            isOnScale = false;
        }
    }
}
