using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Links one story-beat state to the scene objects shown for it.
/// </summary>
[Serializable]
public class StorybeatElementConfig
{
    [SerializeField]
    private StorybeatState state; //state this entry applies to

    [SerializeField]
    private List<GameObject> elements; //elements that belong to this state

    public List<GameObject> Elements
    {
        get { return elements; }
    }

    public StorybeatState State
    {
        get { return state; }
    }
}
