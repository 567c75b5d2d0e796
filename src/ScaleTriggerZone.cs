/*
 * Hands out and takes back the slots where weights rest on one scale side, and tracks which weight
 * has claimed which slot. Slot transforms are grouped into three tiers, with one set for
 * multiplayer and one for single player. Start copies each configured tier into its matching pool.
 * The Get methods take the first free slot from the tier that best suits a weight value, and the
 * Release methods put a slot back into each pool whose configured tier contains it. The trigger
 * callbacks drive all of this as pickups carrying a WeightContainer enter and leave the zone,
 * setting the weight's targetPosition and scaleName. isSinglePlayer and useFixedPositions choose
 * which set is used and are hidden from the inspector.
 */
using UnityEngine;
using System.Collections.Generic;
using GVR.Entity;

public class ScaleTriggerZone : MonoBehaviour {
    /// <summary>
    /// When true, a weight is accepted whatever side owns it; in single player, entering also makes
    /// this side its owner.
    /// </summary>
    public bool weightOnAllScale = false;
    /// <summary>
    /// Configured slot tiers, matched to weight values in GetAvailablePosition; they stay fixed and
    /// are used only to decide where a released slot belongs.
    /// </summary>
    public List<Transform> positionRestriction1 = new List<Transform>();
    public List<Transform> positionRestriction2 = new List<Transform>();
    public List<Transform> positionRestriction3 = new List<Transform>();
    /// <summary>
    /// Runtime pools of free slots: Start appends the configured tiers, entries are removed when
    /// handed out and added back on release.
    /// </summary>
    public List<Transform> availablePositionRestriction1 = new List<Transform>();
    public List<Transform> availablePositionRestriction2 = new List<Transform>();
    public List<Transform> availablePositionRestriction3 = new List<Transform>();
    /// <summary>
    /// Single-player counterparts of the tiers above, used whenever isSinglePlayer is set.
    /// </summary>
    public List<Transform> positionSPRestriction1 = new List<Transform>();
    public List<Transform> positionSPRestriction2 = new List<Transform>();
    public List<Transform> positionSPRestriction3 = new List<Transform>();
    public List<Transform> availableSPPositionRestriction1 = new List<Transform>();
    public List<Transform> availableSPPositionRestriction2 = new List<Transform>();
    public List<Transform> availableSPPositionRestriction3 = new List<Transform>();
    public Transform singlePlayerCrestCrossoverLabelPosition;
    public PuzzleBalance_ScaleSide scaleSide;

    [HideInInspector]
    public bool isSinglePlayer = false;
    [HideInInspector]
    public bool useFixedPositions = false;

    private int lastIndexReturned = 0;

    /// <summary>
    /// Must run before any weight enters, otherwise the pools hold only what was set in the
    /// inspector and the Get methods find nothing.
    /// </summary>
    void Start()
    {
        availablePositionRestriction1.AddRange(positionRestriction1);
        availablePositionRestriction2.AddRange(positionRestriction2);
        availablePositionRestriction3.AddRange(positionRestriction3);
        availableSPPositionRestriction1.AddRange(positionSPRestriction1);
        availableSPPositionRestriction2.AddRange(positionSPRestriction2);
        availableSPPositionRestriction3.AddRange(positionSPRestriction3);
    }

    /// <summary>
    /// Returns null when not in single player, when the weight is not 1, 2, 4, 8 or 16, or when
    /// every fitting pool is empty. Weights 1 and 2 try tier 2, then 1, then 3; weights 4, 8 and 16
    /// try tier 3, then 1, then 2. For example, weight 8 with tier 3 empty and tier 1 holding slot
    /// A gets A, and A leaves tier 1.
    /// </summary>
    public Transform GetAvailablePositionForSPSolution(int weight)
    {
        Transform result = null;
        if (isSinglePlayer)
        {
            switch (weight)
            {
                case 1:
                case 2:
                    if (availableSPPositionRestriction2.Count > 0)
                    {
                        result = availableSPPositionRestriction2[0];
                        // Removing the handed-out entry is what reserves the slot; without it the
                        // next weight could be given the same transform.
                        availableSPPositionRestriction2.Remove(result);
                    }
                    else if (availableSPPositionRestriction1.Count > 0)
                    {
                        result = availableSPPositionRestriction1[0];
                        availableSPPositionRestriction1.Remove(result);
                    }
                    else if (availableSPPositionRestriction3.Count > 0)
                    {
                        result = availableSPPositionRestriction3[0];
                        availableSPPositionRestriction3.Remove(result);
                    }
                    break;
                case 4:
                case 8:
                case 16:
                    if (availableSPPositionRestriction3.Count > 0)
                    {
                        result = availableSPPositionRestriction3[0];
                        availableSPPositionRestriction3.Remove(result);
                    }
                    else if (availableSPPositionRestriction1.Count > 0)
                    {
                        result = availableSPPositionRestriction1[0];
                        availableSPPositionRestriction1.Remove(result);
                    }
                    else if (availableSPPositionRestriction2.Count > 0)
                    {
                        result = availableSPPositionRestriction2[0];
                        availableSPPositionRestriction2.Remove(result);
                    }
                    break;
                default:
                    break;
            }
        }
        return result;
    }

    public Transform GetFixedPosition(WeightContainer.PuzzleBalanceFixedWeightPosition fixedPosition)
    {
        Transform result = null;
        if (isSinglePlayer)
        {
            string fixedPositionName = fixedPosition.ToString();
        }

        return result;
    }

    /// <summary>
    /// Single player defers to the SP method. In multiplayer, weights 1 and 2 try tiers 1, 2, 3;
    /// weights 4 and 8 try only 2 then 3; weight 16 takes only tier 3, so a 16 returns null once
    /// tier 3 is empty even if lighter tiers have room.
    /// </summary>
    protected Transform GetAvailablePosition(int weight)
    {
        Transform result = null;
        if (isSinglePlayer)
        {
            result = GetAvailablePositionForSPSolution(weight);
        }
        else
        {
            switch (weight)
            {
                case 1:
                case 2:
                    if (availablePositionRestriction1.Count > 0)
                    {
                        result = availablePositionRestriction1[0];
                        availablePositionRestriction1.Remove(result);
                    }
                    else if (availablePositionRestriction2.Count > 0)
                    {
                        result = availablePositionRestriction2[0];
                        availablePositionRestriction2.Remove(result);
                    }
                    else if (availablePositionRestriction3.Count > 0)
                    {
                        result = availablePositionRestriction3[0];
                        availablePositionRestriction3.Remove(result);
                    }
                    break;
                case 4:
                case 8:
                    if (availablePositionRestriction2.Count > 0)
                    {
                        result = availablePositionRestriction2[0];
                        availablePositionRestriction2.Remove(result);
                    }
                    else if (availablePositionRestriction3.Count > 0)
                    {
                        result = availablePositionRestriction3[0];
                        availablePositionRestriction3.Remove(result);
                    }
                    break;
                case 16:
                    if (availablePositionRestriction3.Count > 0)
                    {
                        result = availablePositionRestriction3[0];
                        availablePositionRestriction3.Remove(result);
                    }
                    break;
                default:
                    break;
            }
        }


        return result;
    }

    /// <summary>
    /// A slot found in several configured tiers goes back into each of those pools, and one found
    /// in none is not added. Releasing the same slot twice adds it twice, so each slot handed out
    /// should be released once.
    /// </summary>
    protected void ReleaseAvailablePositionForSPSolution(Transform tranToRelease)
    {
        if (positionSPRestriction1.Contains(tranToRelease))
        {
            availableSPPositionRestriction1.Add(tranToRelease);
        }

        if (positionSPRestriction2.Contains(tranToRelease))
        {
            availableSPPositionRestriction2.Add(tranToRelease);
        }

        if (positionSPRestriction3.Contains(tranToRelease))
        {
            availableSPPositionRestriction3.Add(tranToRelease);
        }

        tranToRelease = null;
    }

    /// <summary>
    /// Multiplayer counterpart of the release above, with the same rule of one release per slot
    /// handed out.
    /// </summary>
    protected void ReleaseAvailablePosition(Transform tranToRelease)
    {
        if (positionRestriction1.Contains(tranToRelease))
        {
            availablePositionRestriction1.Add(tranToRelease);
        }

        if (positionRestriction2.Contains(tranToRelease))
        {
            availablePositionRestriction2.Add(tranToRelease);
        }

        if (positionRestriction3.Contains(tranToRelease))
        {
            availablePositionRestriction3.Add(tranToRelease);
        }

        tranToRelease = null;
    }

    /// <summary>
    /// Ignores objects that lack either a PickupProperty or a WeightContainer, and also a weight
    /// owned by another side unless weightOnAllScale is set.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        PickupProperty Pickup = other.gameObject.GetComponent<PickupProperty>();
        
        if (Pickup)
        {
            WeightContainer wight = other.gameObject.GetComponent<WeightContainer>();
            if (wight)
            {
                if (isSinglePlayer)
                {
                    if (weightOnAllScale)
                    {
                        Pickup.isInTriggerZone = true;
                        wight.scaleName = gameObject.name;
                        wight.scaleOwner = scaleSide;
                        // In single player a slot is only taken when the weight has none, so a
                        // weight coming back keeps the slot it held before.
                        if (wight.targetPosition == null)
                        {
                            if (useFixedPositions)
                            {
                                wight.targetPosition = GetFixedPosition(wight.fixedSPPosition);
                            }
                            else
                            {
                                wight.targetPosition = GetAvailablePositionForSPSolution(wight.WeightValue);
                            }
                        }
                    }
                    else if (wight.scaleOwner == scaleSide)
                    {
                        Pickup.isInTriggerZone = true;
                        wight.scaleName = gameObject.name;
                        if (wight.targetPosition == null)
                        {
                            if (useFixedPositions)
                            {
                                wight.targetPosition = GetFixedPosition(wight.fixedSPPosition);
                            }
                            else
                            {
                                wight.targetPosition = GetAvailablePositionForSPSolution(wight.WeightValue);
                            }
                        }
                    }
                }
                else
                {
                    if (weightOnAllScale)
                    {
                        Pickup.isInTriggerZone = true;
                        // In multiplayer a new slot is taken on every entry; a slot the weight
                        // still holds here is released first.
                        ReleaseAvailablePosition(wight.targetPosition);
                        // May be null when no tier fits; the targetPosition setter then leaves
                        // distanceOrder as it was.
                        wight.targetPosition = GetAvailablePosition(wight.WeightValue);
                        wight.scaleName = gameObject.name;
                    }
                    else if (wight.scaleOwner == scaleSide)
                    {
                        Pickup.isInTriggerZone = true;
                        ReleaseAvailablePosition(wight.targetPosition);
                        wight.targetPosition = GetAvailablePosition(wight.WeightValue);
                        wight.scaleName = gameObject.name;
                    }
                }
            }
        }
    }

    /// <summary>
    /// isInTriggerZone is cleared for any pickup leaving the zone, even one that is not a weight or
    /// is owned by the other side.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        PickupProperty Pickup = other.gameObject.GetComponent<PickupProperty>();

        if (Pickup)
        {
            Pickup.isInTriggerZone = false;
            WeightContainer wight = other.gameObject.GetComponent<WeightContainer>();
            if (wight)
            {
                if (isSinglePlayer)
                {
                    if (weightOnAllScale)
                    {
                        // The slot is released before targetPosition is cleared, since the release
                        // needs that transform to find its tier.
                        ReleaseAvailablePositionForSPSolution(wight.targetPosition);
                        wight.scaleName = string.Empty;
                        wight.targetPosition = null;
                    }
                    else if (wight.scaleOwner == scaleSide)
                    {
                        // targetPosition is kept here, so the slot stays reserved for this weight
                        // when it re-enters.
                        wight.scaleName = string.Empty;
                    }
                }
                else
                {
                    if (weightOnAllScale)
                    {
                        // In multiplayer both branches free the slot on exit, and OnTriggerEnter
                        // then asks for a new one.
                        ReleaseAvailablePosition(wight.targetPosition);
                        wight.targetPosition = null;
                        wight.scaleName = string.Empty;
                    }
                    else if (wight.scaleOwner == scaleSide)
                    {
                        ReleaseAvailablePosition(wight.targetPosition);
                        wight.targetPosition = null;
                        wight.scaleName = string.Empty;
                    }
                }
            }
        }
    }
}
