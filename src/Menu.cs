/*
 * Drives the menu screens, the credits panel and the end screen by sliding them with DOT. Play and
 * Pause move the shared screens panel out of view and back, and each toggles the clock, so they
 * are used alternately. Final shows the victory, draw or defeat image for the outcome code from
 * TimelineManager.Final. Restart reloads the active scene to reset game state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    [SerializeField] GameObject credits;
    [SerializeField] GameObject menu;
    [SerializeField] GameObject mainMap;
    [SerializeField] GameObject toHide;
    [SerializeField] GameObject darkOverlay;

    [SerializeField] GameObject screens;

    [SerializeField] Sprite Victory;
    [SerializeField] Sprite Draw;
    [SerializeField] Sprite Defeat;
    [SerializeField] GameObject final;

    private TimelineManager timelineManager;

    private DOT dot;

    // Start is called before the first frame update
    void Start()
    {
        timelineManager = GetComponent<TimelineManager>();
        dot = GetComponent<DOT>();
    }

    public void Play() {
        timelineManager.TogglePause();
        dot.Move(screens, new Vector2(0, 1080), 0.3f);
    }

    public void Credits() {
        toHide.SetActive(false);
        darkOverlay.SetActive(true);
        dot.Move(credits, new Vector2(0, 0), 0.3f);
    }

    public void Exit() {
        Application.Quit();
    }

    public void Back() {
        toHide.SetActive(true);
        darkOverlay.SetActive(false);
        dot.Move(credits, new Vector2(-1380, 0), 0.3f);
    }

    public void Pause() {
        timelineManager.TogglePause();
        dot.Move(screens, new Vector2(0, 0), 0.3f);
    }

    /// <summary>
    /// 1 is victory, 0 a draw, and any other value, such as -1, a defeat.
    /// </summary>
    public void Final(int outcome) {
        if (outcome == 1) {
            final.GetComponent<Image>().sprite = Victory;
        }
        else if (outcome == 0) {
            final.GetComponent<Image>().sprite = Draw;
        }
        else {
            final.GetComponent<Image>().sprite = Defeat;
        }
        final.SetActive(true);
        darkOverlay.SetActive(true);
        dot.Move(screens, new Vector2(0, 0), 0.8f);
    }

    public void Restart() {
        // Reloading the active scene by name rebuilds its objects from scratch, so no in-game
        // state carries over.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
