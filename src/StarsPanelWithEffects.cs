using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only to be used in the LevelEndScene. Due to the need for die-wise effects in this scene.
/// </summary>
public class StarsPanelWithEffects : StarsPanel
{
    public List<ParticleSystem> FX = new List<ParticleSystem>();
    public Animator anim;

    /// <summary>
    /// FX[c] is placed on ActiveStars[c], so FX must not outnumber ActiveStars.
    /// </summary>
    void Awake()
    {
        for(var c = 0;c<FX.Count;c++)
        {
            var star = ActiveStars[c];
            var FXhost = FX[c].transform;

            FXhost.position = star.position;
        }
    }

    public override void ShowActiveStars(int numberOfStars)
    {
        base.ShowActiveStars(numberOfStars);

        // The first effect always plays, even for zero stars. Later effects are chained from the
        // animation events only while more stars were earned.
        FX[0].Play();

        anim.SetTrigger("Show");
    }

    //Hides the stars again.
    public void ResetAnimation()
    {
        anim.SetTrigger("Hide");
    }

    protected override bool ShowInactiveStar(int index)
    {
        // All inactive stars stay visible at first. Each is hidden as its earned star is revealed.
        return true;
    }

    //To be called from the animation event.
    public void FirstStarShown()
    {
        if(activeStarsNumber > 0)
            DeacrtiveStars[0].gameObject.SetActive(false);
        // Scale is reset so the star ends at normal size wherever the animation left it.
        ActiveStars[0].transform.localScale = Vector3.one;

        if( activeStarsNumber > 1)
            FX[1].Play();
    }

    //To be called from the animation event.
    public void SecondStarShown()
    {
        if(activeStarsNumber > 1)
        {
            DeacrtiveStars[1].gameObject.SetActive(false);
            ActiveStars[1].transform.localScale = Vector3.one;
        }
        
        if( activeStarsNumber > 2)
            FX[2].Play();
        

    }

    //To be called from the animation event.
    public void ThirdStarShown()
    {
        if(activeStarsNumber > 2)
        {
            DeacrtiveStars[2].gameObject.SetActive(false);
            ActiveStars[2].transform.localScale = Vector3.one;
        }
    }

}
