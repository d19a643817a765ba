/*
 * Runs the game clock from 1859. On a repeating timer it multiplies the rabbit population by a
 * random growth factor. On a slower timer it advances the year, grants tokens and fires scheduled
 * big and small events. The game ends at 2000 or when the population reaches the goal. Other
 * components pause and resume the clock through TogglePause, which has no effect until Education
 * clears isFirst, and they change growth through UpdateStats.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimelineManager : MonoBehaviour
{
    [SerializeField]
    private float startingMinSpeed = 9f;

    [SerializeField]
    private float startingMaxSpeed = 15f;

    [SerializeField]
    private int startingCount = 24;

    [SerializeField]
    private float yearUpdateFrequency = 30f;

    [SerializeField]
    private float countUpdateFrequency = 5f;

    [SerializeField]
    private int yearsPerToken = 3;

    private int curYear = 1859;

    private float curMinSpeed;
    private float curMaxSpeed;

    [SerializeField]
    private long rabbitsGoal = 3000000000;
    
    public float curRabbits;

    public int curTokens = 0;

    private float nextCountUpdateTimer;

    private float nextYearUpdateTimer;

    private bool isTimerPaused = true;

    private int curTokensPerReceive = 1;

    private float curTime;

    private int nextTokenYear;

    [SerializeField]
    private int[] eventYears;
    [SerializeField]
    private int[] smallEventYears;

    private int nextEventYear;
    private int nextSmallEventYear;

    private int nextYearEventIndex;
    private int nextYearSmallEventIndex;

    private InterfaceManager interfaceManager;
    private EventsManager eventsManager;
    private Menu menu;
    private Education edu;

    public bool isFirst = true;

    void Start()
    {
        // The class starts paused, so the timers hold time remaining until TogglePause adds Time.time.
        nextCountUpdateTimer = countUpdateFrequency;
        nextYearUpdateTimer = yearUpdateFrequency;
        nextTokenYear = curYear + yearsPerToken;
        nextEventYear = eventYears[nextYearEventIndex];
        nextSmallEventYear = smallEventYears[nextYearSmallEventIndex];
        // The per-year growth range is spread over the count updates in a year. With 5 s and 30 s
        // there are six updates, so the factor is 9^(1/6) ≈ 1.44, and six of them multiply to 9.
        curMinSpeed = Mathf.Pow(startingMinSpeed, countUpdateFrequency/yearUpdateFrequency);
        curMaxSpeed = Mathf.Pow(startingMaxSpeed, countUpdateFrequency/yearUpdateFrequency);
        curRabbits = startingCount;
        edu = GetComponent<Education>();
        interfaceManager = GetComponent<InterfaceManager>();
        eventsManager = GetComponent<EventsManager>();
        menu = GetComponent<Menu>();
    }

    void Update()
    {
        if (!isTimerPaused) {
            curTime = Time.time;
        
            if (curTime >= nextCountUpdateTimer) {
                nextCountUpdateTimer = curTime + countUpdateFrequency;
                updateCount();
            }
            if (curTime >= nextYearUpdateTimer) {
                nextYearUpdateTimer = curTime + yearUpdateFrequency;
                updateYear();
            }
        }
    }

    public void TogglePause() {
        // Ignored during the tutorial; afterwards each call flips between paused and running.
        if (isFirst) {
            return;
        }
        if (isTimerPaused) {
            // Converts the stored remaining time back into absolute deadlines; the else branch
            // turns them into remaining time again.
            nextCountUpdateTimer += Time.time;
            nextYearUpdateTimer += Time.time;
            isTimerPaused = false;
        }
        else {
            nextCountUpdateTimer -= Time.time;
            nextYearUpdateTimer -= Time.time;
            isTimerPaused = true;
        }
    }

    private void updateCount() {
        float k = Random.Range(curMinSpeed, curMaxSpeed);
        curRabbits *= k;
        interfaceManager.UpdateRabbits(curRabbits);
        if (curRabbits >= rabbitsGoal) {
            Final();
        }
    }

    private void updateYear() {
        curYear += 1;
        interfaceManager.UpdateYear(curYear);
        // With the default of three years, tokens come in 1862, 1865 and so on. From 1922, the
        // first such year at or after 1920, each grant is three tokens and the notification image
        // changes.
        if (curYear == nextTokenYear) {
            if (curYear >= 1920) {
                interfaceManager.NextToken();
                curTokensPerReceive = 3;
            }
            nextTokenYear += yearsPerToken;
            curTokens += curTokensPerReceive;
            interfaceManager.UpdateTokens(curTokens);
            interfaceManager.NewToken();
        }
        if (curYear == nextEventYear) {
            nextYearEventIndex += 1;
            if (nextYearEventIndex == eventYears.Length) {
                // 3000 lies past the year-2000 end, so no further event matches once the list is
                // used up.
                nextEventYear = 3000;
            }
            else {
                nextEventYear = eventYears[nextYearEventIndex];
            }

            // The index was already advanced, so minus one gives the event whose year was just
            // reached.
            eventsManager.PlayBigEvent(nextYearEventIndex - 1);
        }
        else if (curYear == nextSmallEventYear) {
            nextYearSmallEventIndex += 1;
            if (nextYearSmallEventIndex == smallEventYears.Length) {
                nextSmallEventYear = 3000;
            }
            else {
                nextSmallEventYear = smallEventYears[nextYearSmallEventIndex];
            }

            eventsManager.PlaySmallEvent(nextYearSmallEventIndex - 1);
        }

        if (curYear == 2000) {
            Final();
        }
    }

    public void UpdateStats(float population, float speed) {
        curRabbits *= population;
        // Scales the base per-year range and recomputes the per-update factors. For example, speed
        // 0.5 turns 9 into 4.5, giving 4.5^(1/6) ≈ 1.29 per update.
        startingMinSpeed *= speed;
        startingMaxSpeed *= speed;
        curMinSpeed = Mathf.Pow(startingMinSpeed, countUpdateFrequency/yearUpdateFrequency);
        curMaxSpeed = Mathf.Pow(startingMaxSpeed, countUpdateFrequency/yearUpdateFrequency);
        interfaceManager.UpdateRabbits(curRabbits);
    }

    public void MinusToken() {
        curTokens -= 1;
        interfaceManager.UpdateTokens(curTokens);
    }

    public void Final() {
        // Stops updates directly instead of through TogglePause. Below 100 million rabbits is a
        // defeat (-1), below a billion is a draw (0), and anything higher is a victory (1).
        isTimerPaused = true;
        int type;
        if (curRabbits < 100000000) {
            type = -1;
        }
        else if (curRabbits < 1000000000) {
            type = 0;
        }
        else {
            type = 1;
        }
        menu.Final(type);
    }
}
