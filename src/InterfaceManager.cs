/*
 * Updates the HUD: the year, the population, the token count, a token notification that slides in
 * and out, and the transparency of a red map overlay that rises with population. ShowMutations and
 * BackToMain slide the main/evolution panel and toggle the clock, so they are called in pairs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InterfaceManager : MonoBehaviour
{
    [SerializeField]
    Text curYear;
    [SerializeField]
    Text curRabbits;
    [SerializeField]
    Text curToken;
    [SerializeField]
    GameObject mapScreen;
    [SerializeField]
    GameObject mutationsScreen;
    [SerializeField]
    GameObject notification;
    [SerializeField]
    Sprite nextTokenImg;
    [SerializeField]
    GameObject mainAndEvo;

    private TimelineManager timelineManager;
    [SerializeField]
    Image redMap;

    [SerializeField]
    uint[] lvlRabbits;
    [SerializeField]
    float[] lvlRed;

    private DOT dot;
    
    void Start()
    {   
        timelineManager = GetComponent<TimelineManager>();
        dot = GetComponent<DOT>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UpdateYear(int year) {
        curYear.text = $"{year} г.";
    }

    public void UpdateRabbits(float rabbits) {
        // Picks a short form: values up to 9999 show as they are, then K, then M with one decimal
        // below 100 million, whole M up to a billion, and B with one decimal. For example,
        // 2,500,000 shows 2.5M and 250,000,000 shows 250M.
        if (rabbits > 9999) {
            if (rabbits > 999999) {
                if (rabbits > 100000000) {
                        if (rabbits > 1000000000) {
                            curRabbits.text = $"{rabbits / 1000000000f:f1}B";
                        }
                        else {
                            curRabbits.text = $"{rabbits / 1000000f:f0}M";
                        }
                    }
                    else {
                        curRabbits.text = $"{(rabbits / 1000000f):f1}M";
                    }
                }
                else {
                    curRabbits.text = $"{rabbits / 1000f:f0}K";
                }
            }
            else {
                curRabbits.text = $"{rabbits:f0}";
            }

            // Alpha is interpolated linearly between the two lvlRabbits levels around the
            // population, so the levels must be ascending. At or above the last level, alpha stays
            // at the value paired with that level. Example: levels 0 and 1000 with alphas 0 and
            // 0.5 give 0.25 for 500 rabbits.
            float k = lvlRed[lvlRabbits.Length - 1];
            for (int i = 0; i < lvlRabbits.Length; i++) {
                if (rabbits < lvlRabbits[i]) {
                    k = (rabbits - lvlRabbits[i-1])*10000f / (lvlRabbits[i] - lvlRabbits[i-1])*(lvlRed[i]-lvlRed[i-1])/10000f + lvlRed[i-1];

                    break;
                }
            }

            redMap.color = new Color(1, 1, 1, k);
    }

    public void UpdateTokens(int token) {
        curToken.text = token.ToString();
    }

    public void NewToken() {

        StartCoroutine(TokenNotif());
    }

    IEnumerator TokenNotif() {
        dot.Move(notification, new Vector2(0, 411), 0.3f);
        // The notification stays visible for 1.2 s between the two 0.3 s slides.
        yield return new WaitForSeconds(1.2f);
        dot.Move(notification, new Vector2(0f, 675), 0.3f);
    }

    public void NextToken() {
        notification.GetComponent<Image>().sprite = nextTokenImg;
    }

    public void ShowMutations() {
        timelineManager.TogglePause();
        dot.Move(mainAndEvo, new Vector2(0, 0), 0.3f);
    }

    public void BackToMain() {
        timelineManager.TogglePause();
        dot.Move(mainAndEvo, new Vector2(0, -1080), 0.3f);
    }
}
