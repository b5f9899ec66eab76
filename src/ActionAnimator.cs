/*
 * Serializable container for an ordered list of action animation descriptions.
 */
using System.Collections.Generic;
using UnityEngine;
using ActionSystem;

[System.Serializable]
public class ActionAnimator
{
    public List<ActionAnimation> actions;
}
