/*
 * Counts a drift stage's time into the game script's driftTimer each frame while gameModeScores is
 * set, and ends the stage once, on reaching driftLevelTime; TaskDone adds taskScores.
 */
using UnityEngine;

public class DriftScoreScript : MonoBehaviour
{
    public GameScript gameScript;
    public int taskScores = 100;
    bool stageEnded;

    public void TaskDone()
    {
        gameScript.AddDriftScores(taskScores);
    }

    void Update()
    {
        if (!gameScript.gameModeScores || stageEnded)
        {
            return;
        }
        gameScript.driftTimer += Time.deltaTime;
        if (gameScript.driftTimer >= gameScript.driftLevelTime)
        {
            stageEnded = true;
            gameScript.EndDriftStage();
        }
    }
}
