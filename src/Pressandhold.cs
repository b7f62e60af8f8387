/*
 * Turns UI pointer presses and releases into the PressedDown and PressedUp events that the player
 * controller uses for hold-to-move buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;




 public class Pressandhold : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    public MyEvent PressedDown;
    public MyEvent PressedUp;




    public void OnPointerDown(PointerEventData e)
    {

        PressedDown.Invoke();
    }

    public void OnPointerUp(PointerEventData e) {

        PressedUp.Invoke();
    }

}
