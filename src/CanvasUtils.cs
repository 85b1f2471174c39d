/*
 * Publishes the canvas scale factor at Awake and, after each level load, re-targets the main
 * camera and records the canvas's x local scale.
 */
using UnityEngine;


public class CanvasUtils : MonoBehaviour
{
    public Canvas canvas;
    /// <summary>
    /// Both statics stay 0 until Awake or a level load sets them.
    /// </summary>
    public static float CANVAS_SCALE_FACTOR = 0;
	public static float CANVAS_LOCAL_SCALE_FACTOR = 0;
    
    void Awake()
    {
        CANVAS_SCALE_FACTOR = canvas.scaleFactor;
    }
    
    #region private methods
    
    void OnLevelWasLoaded(int levelId)
	{
	    canvas.worldCamera = Camera.main;
		CANVAS_LOCAL_SCALE_FACTOR = canvas.transform.localScale.x;
	}
    
    #endregion
}
