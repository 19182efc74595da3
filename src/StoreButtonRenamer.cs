/*
 * Turns four fixed price labels on each store button into localized status labels, running in the
 * editor as well as in play. For every direct child it finds the labels under "Buttons/Owned" and
 * "Buttons/Active", sets their overflow to shrink, assigns the shared font and attaches a Localize
 * component with the term "Owned" or "Active". A label that already carries a Localize component
 * is skipped, so running Start repeatedly does not stack components.
 */
using UnityEngine;
using I2.Loc;

[ExecuteInEditMode]
public class StoreButtonRenamer : MonoBehaviour {

    /// <summary>
    /// Font given to every label converted below.
    /// </summary>
    public Font fnt;

    // Use this for initialization
    void Start()
    {

        // Only direct children are visited, and each Find path is relative to that child.
        foreach (Transform item in transform)
        {
            Transform label;
            label = item.Find("Buttons/Owned/price");//Owned anyway localised. just renaming the terms for better readability. only works in Grid
            // Unity's bool conversion makes a missing component read as false, so only unconverted
            // labels enter.
            if (!label.GetComponent<Localize>())
            {
                UILabel unityLabel = label.gameObject.GetComponent<UILabel>();
                unityLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
                unityLabel.trueTypeFont = fnt;
                Localize localized = label.gameObject.AddComponent<Localize>();
                // Both labels under Owned get the same term, so their shown text comes from
                // localization rather than from a price.
                localized.SetTerm("Owned", string.Empty);
            }
            label = item.Find("Buttons/Owned/displayP");
            if (!label.GetComponent<Localize>())
            {
                UILabel unityLabel = label.gameObject.GetComponent<UILabel>();
                unityLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
                unityLabel.trueTypeFont = fnt;
                Localize localized = label.gameObject.AddComponent<Localize>();
                localized.SetTerm("Owned", string.Empty);
            }
            label = item.Find("Buttons/Active/price");
            if (!label.GetComponent<Localize>())
            {
                UILabel unityLabel = label.gameObject.GetComponent<UILabel>();
                unityLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
                unityLabel.trueTypeFont = fnt;
                Localize localized = label.gameObject.AddComponent<Localize>();
                localized.SetTerm("Active", string.Empty);
            }
            label = item.Find("Buttons/Active/displayP");
            if (!label.GetComponent<Localize>())
            {
                UILabel unityLabel = label.gameObject.GetComponent<UILabel>();
                unityLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
                unityLabel.trueTypeFont = fnt;
                Localize localized = label.gameObject.AddComponent<Localize>();
                localized.SetTerm("Active", string.Empty);
            }
        }

    }

}
