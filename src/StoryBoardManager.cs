using UnityEngine;

/// <summary>
/// Steps through the intro and sign-up storyboards. Leaving the last one finishes sign-up: the
/// game state records it (so the next start loads the save instead of wiping it), the main menu
/// opens, the first story script starts and the game is saved.
/// </summary>
public class StoryBoardManager : MonoBehaviour
{
    public StoryBoard[] boards;

    private int _current = 0;
    private int _scanAdvancedTo = -1;

    /// <summary>
    /// The intro opens on the first storyboard.
    /// </summary>
    void Start()
    {
        boards[0].OnEnter();
    }

    /// <summary>
    /// Leaves the current storyboard for the next one.
    /// </summary>
    public void UpdateSlide()
    {
        if (_current >= boards.Length)
        {
            return;
        }
        boards[_current].OnExit();
        _current++;
        if (_current < boards.Length)
        {
            boards[_current].OnEnter();
        }
        else
        {
            FinishSignUp();
        }
    }

    /// <summary>
    /// FingerScanner calls this on every frame the finger stays down after a full scan, so only
    /// the first call advances.
    /// </summary>
    public void FingerScanComplete()
    {
        if (_scanAdvancedTo == _current)
        {
            return;
        }
        UpdateSlide();
        _scanAdvancedTo = _current;
    }

    void FinishSignUp()
    {
        FlipperGameManager manager = FlipperGameManager.main;
        manager.gameState.finishedSignUp = true;
        manager.TransitionToMainMenuScreen();
        if (manager.kickOffScript != null)
        {
            manager.kickOffScript.Run();
        }
        manager.SaveGame();
    }
}
