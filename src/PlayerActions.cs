/*
 * Declares the player's InControl action set: four movement actions combined into a two-axis move
 * action, tuning actions combined into a one-axis tune and a two-axis tapePlayerDir, and button
 * actions for interacting, choosing, radio, map, pause and debug fast-forward. Only the action
 * names and their composition live here; PlayerCharacter.Start adds the default bindings.
 */
using UnityEngine;
using InControl;


public class PlayerActions : PlayerActionSet
{
	public PlayerTwoAxisAction move;
	public PlayerAction moveLeft;
	public PlayerAction moveRight;
	public PlayerAction moveForward;
	public PlayerAction moveBackward;
	public PlayerOneAxisAction tune;
	public PlayerTwoAxisAction tapePlayerDir;
	public PlayerAction tuneRight;
	public PlayerAction tuneLeft;
	public PlayerAction tuneUp;
	public PlayerAction tuneDown;
	/// <summary>
	/// The scroll actions belong to no axis and are read by value directly.
	/// </summary>
	public PlayerAction tuneScrollUp;
	public PlayerAction tuneScrollDown;
	public PlayerAction interact;
	public PlayerAction chooseLeft;
	public PlayerAction chooseRight;
	public PlayerAction chooseTop;
	public PlayerAction debugFF;
	public PlayerAction toggleMap;
	public PlayerAction toggleRadio;
	public PlayerAction pause;

	public PlayerActions()
	{
		moveLeft = CreatePlayerAction( "Move Left" );
		moveRight = CreatePlayerAction( "Move Right" );
		moveForward = CreatePlayerAction( "Move Forward" );
		moveBackward = CreatePlayerAction( "Move Backward" );
		// InControl takes these as negative X, positive X, negative Y, positive Y, so backward
		// maps to negative Y and forward to positive Y.
		move = CreateTwoAxisPlayerAction( moveLeft, moveRight, moveBackward, moveForward );

		tuneLeft = CreatePlayerAction( "Tune Left" );
		tuneRight = CreatePlayerAction( "Tune Right" );
		tuneUp = CreatePlayerAction( "Tune Up" );
		tuneDown = CreatePlayerAction( "Tune Down" );
		tuneScrollUp = CreatePlayerAction( "Tune Scroll Up" );
		tuneScrollDown = CreatePlayerAction( "Tune Scroll Down" );
		// Left is the negative direction and right the positive one.
		tune = CreateOneAxisPlayerAction( tuneLeft, tuneRight );
        // Reuses the same four tune actions, so it shares every binding with tune.
        tapePlayerDir = CreateTwoAxisPlayerAction(tuneLeft, tuneRight, tuneDown, tuneUp);

		interact = CreatePlayerAction( "Interact" );

		chooseLeft = CreatePlayerAction( "Choose Left" );
		chooseRight = CreatePlayerAction( "Choose Right" );
		chooseTop = CreatePlayerAction( "Choose Top" );

        toggleRadio = CreatePlayerAction( "Toggle Radio" );
        toggleMap = CreatePlayerAction( "Toggle Map" );
		pause = CreatePlayerAction( "Pause" );

		// Bound only in debug builds or the editor.
		debugFF = CreatePlayerAction( "Debug Fast Forward" );
	}
}
