/*
 * Turns a created mutation into an outcome panel and a stat change. NewEvolution looks up the
 * outcome for an action–object pair. Depending on whether the current population reaches that
 * outcome's threshold, it shows one of two images and applies one of two multiplier pairs through
 * TimelineManager.UpdateStats. PlayEvoEvent slides the result panel in; if a panel is already
 * shown, it replaces it after that panel's 0.4 s slide-out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Results {
    public EvolutionConsequences[] res;
}

[System.Serializable]
public class EvolutionConsequences {
    public int threshhold;
    public Sprite img1;
    public Sprite img2;
    public float populationChange = 1f;
    public float speedChange = 1f;
    public float populationChange2 = 1f;
    public float speedChange2 = 1f;
}

public class EvolutionCreation : MonoBehaviour
{   
    /// <summary>
    /// Outer index is the action and inner the object, matching MutationsManager's call
    /// NewEvolution(curAction, curObject).
    /// </summary>
    [SerializeField] Results[] results;
    private TimelineManager timelineManager;
    [SerializeField]
    Image evoEventImage;
    [SerializeField]
    GameObject evoEventScreen;

    [SerializeField]
    Sprite noTokensImage;

    [SerializeField]
    Sprite repeatImage;

    private DOT dot;
    private bool evoOut = false;

    void Start()
    {
        timelineManager = GetComponent<TimelineManager>();
        dot = GetComponent<DOT>();
    }
    public void NewEvolution(int i, int j) {
        EvolutionConsequences cons = results[i].res[j];
        // Example: with threshold 1000, 1200 rabbits uses img1 and the first multipliers, while
        // 800 uses img2 and the second pair.
        if (timelineManager.curRabbits >= cons.threshhold) {
            PlayEvoEvent(cons.img1);
            timelineManager.UpdateStats(cons.populationChange, cons.speedChange);
        }
        else {
            PlayEvoEvent(cons.img2);
            timelineManager.UpdateStats(cons.populationChange2, cons.speedChange2);
        }

    }

    public void PlayEvoEvent(Sprite img) {

        if (evoOut) {
            StartCoroutine(ChangeEvo(img));
            return;
        }
        evoOut = true;

        evoEventImage.sprite = img;
        dot.Move(evoEventScreen, new Vector2(0, 0), 0.4f);
    }


    IEnumerator ChangeEvo(Sprite img) {
        Debug.Log("YRRRR");
        HideEvoEvent();
        yield return new WaitForSeconds(0.4f);
        evoOut = false;
        PlayEvoEvent(img);
    }

    public void HideEvoEvent() {
        dot.Move(evoEventScreen, new Vector2(0, -366), 0.4f);
    }

    public void NoTokens() {
        PlayEvoEvent(noTokensImage);
    }

    public void Repeat() {
        PlayEvoEvent(repeatImage);
    }
}
