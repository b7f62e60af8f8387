/*
 * Defines a parameterless UnityEvent type marked serializable, so Unity can save its fields.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class MyEvent : UnityEvent
{
}
