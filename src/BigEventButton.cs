/*
 * Map icon that holds a big-event index and, on click, hands its own GameObject to the callback
 * set by Initialize.
 */
using UnityEngine;
using UnityEngine.UI;

public class BigEventButton : MonoBehaviour
{
    public int index;

    System.Action<GameObject> clickCallback;

    void Start()
    {
        
    }

    public void Initialize(int _index, System.Action<GameObject> callback) {
        index = _index;
        clickCallback = callback;
    }

    public void OnClick() {
        clickCallback?.Invoke(gameObject);
    }
}
