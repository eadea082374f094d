/*
 * Base for views that react to one CharadesGame event. Init finds a game if none is assigned, then
 * subscribes the virtual handler that matches eventType to that game's event. Cleanup runs on
 * destroy, removes the same handler and forgets the game. Subclasses override only the handler for
 * their event type. They must call Init themselves, as it is protected and never called here.
 */
using UnityEngine;

public class GameViewBase : MonoBehaviour
{
    /// <summary>
    /// CardChange passes a string, StreakChange an int and GameEnd nothing; the others pass a
    /// float.
    /// </summary>
    public enum GameEventType
    {
        CardChange,
        GameTimer,
        CardTimer,
        GameEnd,
        PlaceOnForeheadTime,
        Countdown,
        StreakChange
    }

    /// <summary>
    /// Optional in the inspector; when empty, Init stores a CharadesGame found in the scene, and
    /// one must exist.
    /// </summary>
    public CharadesGame charadesGame;

    public GameEventType eventType;

    protected void Init()
    {
        CharadesGame game = charadesGame;
        if (null == game)
        {
            // The scene lookup is kept in charadesGame, so Cleanup unsubscribes from the found game too.
            game = charadesGame = GameObject.FindObjectOfType<CharadesGame>();
        }

        // eventType is read here and again in Cleanup, so it must not change between the two, or
        // the first handler stays subscribed.
        switch (eventType)
        {
            case GameEventType.CardChange:
                game.onCardChange += OnStringChange;
                break;

            case GameEventType.CardTimer:
                game.onCardTimerChange += OnFloatChange;
                break;

            case GameEventType.GameTimer:
                game.onGameTimerChange += OnFloatChange;
                break;

            case GameEventType.GameEnd:
                game.onGameEndCallback += OnGameEnd;
                break;

            case GameEventType.PlaceOnForeheadTime:
                game.onPlaceOnForeheadChange += OnFloatChange;
                break;
            case GameEventType.Countdown:
                game.onCountdownChange += OnFloatChange;
                break;
            case GameEventType.StreakChange:
                game.onStreakChange += OnIntChange;
                break;
        }
    }

    void OnDestroy()
    {
        Cleanup();
    }

    protected virtual void Cleanup()
    {
        CharadesGame game = charadesGame;
        if (null == game)
        {
            return;
        }

        switch (eventType)
        {
            case GameEventType.CardChange:
                game.onCardChange -= OnStringChange;
                break;

            case GameEventType.CardTimer:
                game.onCardTimerChange -= OnFloatChange;
                break;

            case GameEventType.GameTimer:
                game.onGameTimerChange -= OnFloatChange;
                break;

            case GameEventType.GameEnd:
                game.onGameEndCallback -= OnGameEnd;
                break;

            case GameEventType.PlaceOnForeheadTime:
                game.onPlaceOnForeheadChange -= OnFloatChange;
                break;
            case GameEventType.Countdown:
                game.onCountdownChange -= OnFloatChange;
                break;
            case GameEventType.StreakChange:
                game.onStreakChange -= OnIntChange;
                break;
        }

        // Clearing the reference makes a repeated Cleanup return at once.
        charadesGame = null;
    }

    protected virtual void OnGameEnd()
    {

    }

    protected virtual void OnFloatChange(float value)
    {

    }

    protected virtual void OnIntChange(int value)
    {

    }

    protected virtual void OnStringChange(string value)
    {

    }
}
