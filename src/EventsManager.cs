/*
 * Shows the big and small event panels and applies their effects. Big events arrive from
 * TimelineManager through PlayBigEvent, which applies the stat and unlock consequences at once and
 * places a map icon. The player opens that icon later through ShowBigEvent, which pauses the clock
 * until HideBigEvent. Small events slide a side panel in, and a new one that arrives while a panel
 * is out first slides the old one away. Each consequence array uses the same index as its image
 * array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class EventConsequences {
    public float populationChange = 1f;
    public float speedChange = 1f;
    public bool givesObject;
    public bool givesAction;
}

public class EventsManager : MonoBehaviour
{
    [SerializeField]
    GameObject bigEventScreen;
    [SerializeField]
    Image bigEventImage;
    [SerializeField]
    GameObject smallEventScreen;
    [SerializeField]
    Image smallEventImage;
    [SerializeField]
    Sprite[] bigEventImages;
    [SerializeField]
    Sprite[] smallEventImages;
    [SerializeField]
    EventConsequences[] bigEventsConsequences;
    [SerializeField]
    EventConsequences[] smallEventsConsequences;

    [SerializeField] Button[] mainButtons;
    [SerializeField] GameObject darkOverlay;

    [SerializeField] Sprite ActionUnlocked;
    [SerializeField] Sprite ObjectUnlocked;

    [SerializeField] Sprite firstEvent;

    [SerializeField] Sprite[] randomEvents;

    private TimelineManager timelineManager;
    private MutationsManager mutationsManager;
    private Education edu;
    private MapEventSpawn mapEventSpawn;

    private DOT dot;

    /// <summary>
    /// Makes the first HideBigEvent hand over to the tutorial's ShowEvo step.
    /// </summary>
    private bool isFirst = true;

    /// <summary>
    /// True once a small panel has slid in; only ChangeSmall clears it, so later small events go
    /// through the hide-and-wait path.
    /// </summary>
    private bool smallOut = false;

    void Start()
    {
        timelineManager = GetComponent<TimelineManager>();
        mutationsManager = GetComponent<MutationsManager>();
        mapEventSpawn = GetComponent<MapEventSpawn>();
        edu = GetComponent<Education>();
        dot = GetComponent<DOT>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PlayBigEvent(int eventIndex) {
        DoConsequences(eventIndex);
        mapEventSpawn.Spawn(eventIndex);
    }

    public void ShowBigEvent(int index) {
        // Must stay paired with HideBigEvent, since both flip the same pause state.
        timelineManager.TogglePause();
        darkOverlay.SetActive(true);
        foreach (var btn in mainButtons) {
            btn.interactable = false;
        }
        if (index == -1) {
            bigEventImage.sprite = firstEvent;
        }
        else {
            bigEventImage.sprite = bigEventImages[index];
        }
        bigEventScreen.SetActive(true);
        dot.Move(bigEventScreen, new Vector2(0, 0), 0.3f);
    }

    public void HideBigEvent() {
        darkOverlay.SetActive(false);
        foreach (var btn in mainButtons) {
            btn.interactable = true;
        }
        timelineManager.TogglePause();
        dot.Move(bigEventScreen, new Vector2(0, -991), 0.3f);
        
        if (isFirst) {
            edu.ShowEvo();
            isFirst = false;
        }
    }

    public void PlaySmallEvent(int eventIndex) {

        // A panel is already out: slide it away, wait for the 0.6 s tween, then show this one.
        if (smallOut) {
            StartCoroutine(ChangeSmall(eventIndex));
            return;
        }
        // Negative codes pick fixed sprites and carry no stat changes: -1 object unlocked, -2
        // action unlocked, -3 a random pick from randomEvents.
        if (eventIndex == -1) {
            smallEventImage.sprite = ObjectUnlocked;
        }
        else if (eventIndex == -2) {
            smallEventImage.sprite = ActionUnlocked;
        }
        else if (eventIndex == -3) {
            smallEventImage.sprite = randomEvents[Random.Range(0, randomEvents.Length)];
        }
        else {
            smallEventImage.sprite = smallEventImages[eventIndex];
            DoSmallConsequences(eventIndex);
        }
        dot.MoveBounce(smallEventScreen, new Vector2(0, 0), 0.6f);
        smallOut = true;
    }

    IEnumerator ChangeSmall(int index) {
        HideSmallEvent();
        yield return new WaitForSeconds(0.6f);
        smallOut = false;
        PlaySmallEvent(index);
    }

    public void HideSmallEvent() {
        dot.MoveBounce(smallEventScreen, new Vector2(582, 0), 0.6f);
    }

    private void DoConsequences(int eventIndex) {
        timelineManager.UpdateStats(bigEventsConsequences[eventIndex].populationChange, bigEventsConsequences[eventIndex].speedChange);
        if (bigEventsConsequences[eventIndex].givesObject) {
            mutationsManager.UnlockObject();
            // If an event grants both, the -2 call finds smallOut set and replaces this panel
            // after 0.6 s.
            PlaySmallEvent(-1);
        }
        if (bigEventsConsequences[eventIndex].givesAction) {
            mutationsManager.UnlockAction();
            PlaySmallEvent(-2);
        }
    }

    private void DoSmallConsequences(int eventIndex) {
        timelineManager.UpdateStats(smallEventsConsequences[eventIndex].populationChange, smallEventsConsequences[eventIndex].speedChange);
    }
}
