using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ActiveStars and DeacrtiveStars pair by index. DeacrtiveStars needs at least ActiveStars.Count
/// entries.
/// </summary>
public class StarsPanel : MonoBehaviour {

	// The number of the stars that need to be active
	protected int activeStarsNumber;
    public List<Transform> ActiveStars = new List<Transform>();
    public List<Transform> DeacrtiveStars = new List<Transform>();

    // It will show the active and then de-active stars based
    // on the given parameter (numberofStars: it is the number of stars that need to be shown)
    public virtual void ShowActiveStars(int numberOfStars)
    {
		activeStarsNumber = numberOfStars;

        // For example, with 2 of 3 stars, stars 0 and 1 show active and star 2 shows inactive.
        // Zero or less shows none active, and a count above the list size shows all active.
        for ( var i = 0; i < ActiveStars.Count; i++ )
        {
            var activeStar = ActiveStars[i];
            var deactiveStar = DeacrtiveStars[i];

            activeStar.gameObject.SetActive ( i < numberOfStars );
            deactiveStar.gameObject.SetActive ( ShowInactiveStar(i) );
        }
    }

	// How to show inactive star
	protected virtual bool ShowInactiveStar (int index) {
		return index >= activeStarsNumber;
	}

    public void HideAllStars()
    {
        for (var i = 0; i < ActiveStars.Count; i++)
        {
            var activeStar = ActiveStars[i];
            var deactiveStar = DeacrtiveStars[i];

            activeStar.gameObject.SetActive(false);
            deactiveStar.gameObject.SetActive(false);
        }
    }
}
