/*
 * Two-player tapping race: a touch-down on the left half of the screen scores for player 0, and
 * one on the right half scores for player 1. The round hooks do nothing.
 */
using UnityEngine;

public class GameFastTappers : GameSameScreenMultiplayerScored
{
    private bool[] hasPlayerTappedDuringUpdate;

    protected override void OnAwake()
    {
        base.OnAwake();
        hasPlayerTappedDuringUpdate = new bool[numPlayers];
    }

    protected override void OnNewRoundScheduled()
    {
    }

    protected override void OnRoundStarted()
    {
    }

    protected override void OnRoundEnded()
    {
    }

    protected override void HandleOnTouchDownEvent(Vector3 tapPos)
    {
        if (tapPos.x < Screen.width * 0.5f)
        {
            if (!hasPlayerTappedDuringUpdate[0])
            {
                Earn1Point(0);
                hasPlayerTappedDuringUpdate[0] = true;
            }
        }
        else if (!hasPlayerTappedDuringUpdate[1])
        {
            Earn1Point(1);
            hasPlayerTappedDuringUpdate[1] = true;
        }
    }

    /// <summary>
    /// The flags are cleared after every Update, so each side scores at most one touch-down per
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        hasPlayerTappedDuringUpdate[0] = false;
        hasPlayerTappedDuringUpdate[1] = false;
    }
}
