/*
 * Places a clickable map icon for each big event; a click opens that event's panel and removes the
 * icon.
 */
using UnityEngine;

public class MapEventSpawn : MonoBehaviour
{   
    [SerializeField] private Vector2[] positions;

    [SerializeField] GameObject icon;
    [SerializeField] GameObject parent;

    private EventsManager eventsManager;
    void Start()
    {
        eventsManager = GetComponent<EventsManager>();
    }

    public void Spawn(int index) {
        GameObject curIcon = Instantiate(icon);
        curIcon.GetComponent<BigEventButton>().Initialize(index, Pressed);
        curIcon.transform.SetParent(parent.transform, false);
        // positions is offset by one, so index -1 uses slot 0 and each event index keeps its own
        // spot.
        curIcon.transform.localPosition = positions[index+1];
    }

    public void Pressed(GameObject btn) {
        eventsManager.ShowBigEvent(btn.GetComponent<BigEventButton>().index);
        Destroy(btn);
    }
}
