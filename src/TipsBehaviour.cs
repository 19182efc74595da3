/*
 * Each enable shows a random translated tip from Tip0 to Tip11, because the integer Random.Range
 * excludes its upper bound.
 */
using UnityEngine;
using ArabicSupport;

public class TipsBehaviour : MonoBehaviour 
{

    private int tipCount = 12;

	void OnEnable () 
    {
        GetComponent<UILabel>().text = ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation("Tip" + Random.Range(0, tipCount)));
	}
}
