/*
 * Derives from Slider without adding members, so it behaves as Slider under its own type.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomSlider : Slider {
    
}
