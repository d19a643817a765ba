/*
 * Runs the opening tutorial. One second after start it shows the tutorial icon and locks the
 * evolution button. ShowEvent opens the introductory big event, and the first
 * EventsManager.HideBigEvent then calls ShowEvo, which grants the starting token and population
 * and unlocks the button. CanStart runs on the first mutation attempt; it clears the arrows and
 * TimelineManager.isFirst, so pausing and the game clock start working.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Education : MonoBehaviour
{   
    [SerializeField] GameObject icon;
    [SerializeField] Button EvoButton;
    [SerializeField] GameObject arrow;
    [SerializeField] GameObject arrow2;
    [SerializeField] GameObject arrow3;
    [SerializeField] GameObject arrow4;
    [SerializeField] GameObject arrow5;
    [SerializeField] GameObject arrow6;
    private EventsManager mng;
    private TimelineManager timeMng;
    private InterfaceManager intMng;
    
    // Start is called before the first frame update
    void Start()
    {
        mng = GetComponent<EventsManager>();
        timeMng = GetComponent<TimelineManager>();
        intMng = GetComponent<InterfaceManager>();
        StartCoroutine(StartEdu());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator StartEdu() {
        yield return new WaitForSeconds(1);
        icon.SetActive(true);
        EvoButton.interactable = false;
    }

    public void ShowEvent() {
        arrow.SetActive(false);
        // -1 selects the introductory event sprite instead of an index into the big-event list.
        mng.ShowBigEvent(-1);
        icon.SetActive(false);
    }

    public void ShowEvo() {
        arrow3.SetActive(false);
        arrow2.SetActive(true);
        timeMng.curTokens = 1;
        timeMng.curRabbits = 24;
        intMng.UpdateRabbits(timeMng.curRabbits);
        intMng.UpdateTokens(timeMng.curTokens);
        intMng.NewToken();
        EvoButton.interactable = true;
    }

    public void CanStart() {
        arrow2.SetActive(false);
        arrow4.SetActive(false);
        arrow5.SetActive(false);
        arrow6.SetActive(false);
        // Until this is cleared TogglePause ignores every call, so the clock cannot start during
        // the tutorial.
        timeMng.isFirst = false;
    }
}
