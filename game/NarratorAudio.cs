using UnityEngine;

/// <summary>
/// One narrator line. After it, either the next node follows once the queue is empty (no switching
/// event), or raising the switching event cuts it and plays the next node.
/// </summary>
[System.Serializable]
public class NarratorAudio
{
    public AudioClip clip;
    public float delay;
    public GameEvent nextNodeSwitchingEvent;
    public NarratorNode nextNarratorNode;
}
