/*
 * Lets the player pick one object and one action and turn the pair into a mutation. CreateMutation
 * needs both picked. It spends one token per new pair, records the pair so it cannot be used
 * again, and passes it to EvolutionCreation. With no tokens, or on a repeat, it shows a notice
 * instead. The unlock methods reveal further object and action slots as big events grant them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MutationsManager : MonoBehaviour
{
    [SerializeField]
    int objectsNumber;
    [SerializeField]
    int actionsNumber;

    [SerializeField]
    Sprite[] objectsImages;
    [SerializeField]
    Sprite[] actionImages;
    [SerializeField]
    GameObject[] objectsButtons;
    [SerializeField]
    GameObject[] actionsButtons;
    [SerializeField]
    GameObject[] objectsEmpty;
    [SerializeField]
    GameObject[] actionsEmpty;
    [SerializeField]
    Image objectImage;
    [SerializeField]
    Image actionImage;

    private bool First = true;

    private Education edu;

    /// <summary>
    /// -1 means nothing is picked yet; CreateMutation does nothing until both are set.
    /// </summary>
    private int curObject = -1;
    private int curAction = -1;

    /// <summary>
    /// Slot 0 of each list is available from the start, so counting begins at 1.
    /// </summary>
    private int objectsUnlocked = 1;
    private int actionsUnlocked = 1;

    HashSet<(int, int)> usedMutations;

    private EvolutionCreation evolution;

    private InterfaceManager interfaceManager;

    private TimelineManager timelineManager;

    void Awake() {
        usedMutations = new HashSet<(int, int)>();
        evolution = GetComponent<EvolutionCreation>();
        interfaceManager = GetComponent<InterfaceManager>();
        timelineManager = GetComponent<TimelineManager>();
        edu = GetComponent<Education>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PlaceObject(int index) {
        objectImage.enabled = true;
        objectImage.sprite = objectsImages[index];
        curObject = index;
    }

    public void PlaceAction(int index) {
        actionImage.enabled = true;
        actionImage.sprite = actionImages[index];
        curAction = index;
    }

    public void CreateMutation() {
        if (curObject == -1 || curAction == -1) {
            return;
        }
        // The first attempt ends the tutorial even if it is then refused for lack of tokens or as
        // a repeat.
        if (First) {
            edu.CanStart();
            First = false;
        }
        if (timelineManager.curTokens == 0) {
            evolution.NoTokens();
            return;
        }
        // Pairs are stored as (action, object), the same order EvolutionCreation uses to index its
        // results.
        if (usedMutations.Contains((curAction, curObject))) {
            evolution.Repeat();
            return;
        }
        timelineManager.MinusToken();

        usedMutations.Add((curAction, curObject));

        evolution.NewEvolution(curAction, curObject);
        Debug.Log("creating mutation");
    }

    public void UnlockAction() {
        actionsEmpty[actionsUnlocked].SetActive(false);
        actionsButtons[actionsUnlocked].SetActive(true);
        actionsUnlocked++;
    }

    public void UnlockObject() {
        objectsEmpty[objectsUnlocked].SetActive(false);
        objectsButtons[objectsUnlocked].SetActive(true);
        objectsUnlocked++;
    }

}
