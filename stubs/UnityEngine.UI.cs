// Stand-in for Unity's UI package (UnityEngine.UI): Image, Button and Text with the members that the game's
// scripts and its start use. Nothing is drawn; the start prints what they hold.
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class Image : Behaviour {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Text : Behaviour {
        public string text = "";
    }

    public class Button : Behaviour {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();

        /// <summary>
        /// A click: it reaches the handlers only while the object is active and the button interactable.
        /// </summary>
        public bool Press() {
            if (!gameObject.activeInHierarchy || !interactable) {
                return false;
            }
            onClick.Invoke();
            return true;
        }
    }
}
