/*
 * Counts moving balls through BallMoved/BallStopped, clamping at zero, and broadcasts
 * ALL_BALLS_STOPPED whenever the count reaches zero.
 */
using UnityEngine;

public class BallsManager 
{
	private int movingBalls;

	private BallsManager()
	{
	}

	private static readonly BallsManager instance = new BallsManager ();

	public static BallsManager Instance
	{
		get 
		{
			return instance;
		}
	}

	public void Reset ()
	{
		movingBalls = 0;
	}

	public void BallMoved(Ball ball) {
		movingBalls++;
	}

	public void BallStopped(Ball ball) {
		movingBalls--;

		if (movingBalls < 0)
			movingBalls = 0;

		if (movingBalls == 0)
			GlobalEventManager.Broadcast (GlobalEvent.ALL_BALLS_STOPPED);
	}
}
