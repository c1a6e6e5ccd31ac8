/*
 * A first-in, first-out list of narrator lines: loading a node drops whatever was still queued and
 * adds the node's lines in list order, and lines leave from the front one at a time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shared queue of narrator lines: FPSController fills it and NarratorAudioManager plays it.
/// </summary>
[CreateAssetMenu(menuName = "Narrator/NarratorAudioQueue")]
public class NarratorAudioQueueSO : ScriptableObject
{
    Queue<NarratorAudio> narratorAudioQueue = new Queue<NarratorAudio>();

    public bool AudioQueueHasElements => narratorAudioQueue.Count > 0;

    public NarratorAudio GetNarratorAudioToPlay()
    {
        // Dequeue on an empty queue throws InvalidOperationException, so callers check
        // AudioQueueHasElements first.
        return narratorAudioQueue.Dequeue();
    }

    public void ClearAndEnqueueListInNarratorAudioList(NarratorNode narratorNode)
    {
        ResetAudioList();
        foreach (var narratorAudio in narratorNode.narratorAudioList)
        {
            narratorAudioQueue.Enqueue(narratorAudio);
        }
    }

    public void ResetAudioList()
    {
        narratorAudioQueue.Clear();
    }
}
