/*
 * An asset grouping narrator lines; the queue copies them in list order.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Narrator/NarratorNode")]
public class NarratorNode : ScriptableObject
{
    // Played in order.
    public List<NarratorAudio> narratorAudioList = new List<NarratorAudio>();
}
