/*
 * Shows a gameplay hint in a bordered speech bubble whenever the loading menu opens. A loading
 * screen outside the menu scene shows the hint stored in game settings if it is the first one,
 * while any later loading screen, or one in the menu scene, picks a random hint for the current
 * game mode and stores its index back. After each change the bubble is resized to fit the text,
 * and an on-screen button also cycles through hints.
 */
using UnityEngine;
using ParkingGame.Gameplay;
using Settings;

public class HintsBox : MonoBehaviour
{
    public TextDisplayMode displayMode;
    public exSpriteBorder border;
    public exSpriteFont hintFont;
    public Vector2 bubblePaddingSize = new Vector2(300, 150);

    private int loadingScreenCounter;

    //	CUSTOM VARIABLES, PRIVATES
    //	===============================

    private CorneredElement CorneredElement
    {
        get
        {
            // Looked up on first access and then cached.
            if (corneredElement == null)
            {
                corneredElement = GetComponent<CorneredElement>();
            }
            return corneredElement;
        }
    }
    private HintsDataManager hintDataManager;
    private CorneredElement corneredElement;

    //	CUSTOM METHODS
    //	===============================

//			CALLBACKS x LOGIC
    // ______________________________

    void Awake()
    {
        hintDataManager = new HintsDataManager();
        MenuManager.Instance.MenuOpened += HandleMenuManagerInstanceMenuOpen;
    }

    void OnGUI()
    {
        // Drawn on every GUI pass as a 200 by 200 button in the top-left corner.
        if (GUI.Button(new Rect(0, 0, 200, 200), "NEXT"))
        {
            ChangeHintToRandom();
        }
    }

    void OnDestroy()
    {
        MenuManager.Instance.MenuOpened -= HandleMenuManagerInstanceMenuOpen;  
    }

    void HandleMenuManagerInstanceMenuOpen(MenuWindow menu)
    {
        if (menu.name != "Loading")
            return;

        // Inside the dedicated loading scene the box hides itself and shows nothing.
        if (UnitySceneManager.CurrentSceneName == UnitySceneManager.LoadingSceneName)
        {
            if (gameObject.activeInHierarchy)
                gameObject.SetActive(false);
            return;
        }

        if (gameObject.activeInHierarchy == false)
            gameObject.SetActive(true);

        // The counter rises on every loading open that reaches this point, so the saved hint is
        // shown only if the very first one happens outside the menu scene.
        if (loadingScreenCounter <= 0 && UnitySceneManager.CurrentSceneName != UnitySceneManager.MenuSceneName)
        {
            hintFont.text = TextUtils.ApplyDisplayMode(hintDataManager.GetHint(GameSettings.Instance.levelSettings.GameMode, GameSettings.Instance.CurrentHint).text, displayMode);
            UpdateVisuals();
        }
        else
        {
            ChangeHintToRandom();
        }
        loadingScreenCounter ++;
    }

    void ChangeHintToRandom()
    {
        Hint hint = hintDataManager.GetRandomHint(GameSettings.Instance.levelSettings.GameMode);
        GameSettings.Instance.CurrentHint = hint.index;
        hintFont.text = TextUtils.ApplyDisplayMode(hint.text, displayMode);
        UpdateVisuals();
    }

    void UpdateVisuals()
    {
        // Committed before boundingRect is read, so the size below reflects the new text.
        hintFont.Commit();
        // Font bounds are scaled by 10 before the padding is added; for example, a 20 by 4 text
        // rect gives a 500 by 190 border with the default padding.
        border.width = hintFont.boundingRect.width * 10 + bubblePaddingSize.x;
        border.height = hintFont.boundingRect.height * 10 + bubblePaddingSize.y;

        border.Commit();
    }
}
