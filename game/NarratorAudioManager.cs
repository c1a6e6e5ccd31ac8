/*
 * Plays narrator clips one at a time from a shared queue asset, checking each frame while the
 * AudioSource is idle. A clip with a switching event subscribes to it; raising that event stops
 * the clip and loads its next node into the queue. A clip without one loads its next node once the
 * clip and the queue have both run out.
 */
using UnityEngine;
using UnityEngine.Events;

public class NarratorAudioManager : MonoBehaviour
{
    [SerializeField] NarratorAudioQueueSO narratorAudioQueue;
    AudioSource m_AudioSource;
    /// <summary>
    /// The single subscribed event, kept so it can be unsubscribed before the next clip or on
    /// destroy.
    /// </summary>
    GameEvent currentAudioStoppingEvent;
    NarratorAudio currentAudioPlaying;
    // Start is called before the first frame update
    void Start()
    {
        m_AudioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if(!m_AudioSource.isPlaying)
        {
            if (narratorAudioQueue.AudioQueueHasElements)
            {
                PlayAudio();
            }
            else if(currentAudioPlaying != null && currentAudioPlaying.nextNodeSwitchingEvent == null && currentAudioPlaying.nextNarratorNode!=null)
            {
                narratorAudioQueue.ClearAndEnqueueListInNarratorAudioList(currentAudioPlaying.nextNarratorNode);
            }
        }
    }
    void PlayAudio()
    {
        //If there was an audio already playing then remove the listener
        if(currentAudioStoppingEvent!=null)
        {
            currentAudioStoppingEvent.OnEventRaised -= HandleAudioStoppingEvent;
            currentAudioStoppingEvent = null;
        }
        currentAudioPlaying = narratorAudioQueue.GetNarratorAudioToPlay();
        m_AudioSource.clip = currentAudioPlaying.clip;
        m_AudioSource.PlayDelayed(currentAudioPlaying.delay);
        if (currentAudioPlaying.nextNodeSwitchingEvent != null)
        {
            currentAudioPlaying.nextNodeSwitchingEvent.OnEventRaised += HandleAudioStoppingEvent;
            currentAudioStoppingEvent = currentAudioPlaying.nextNodeSwitchingEvent;
        }
    }

    void HandleAudioStoppingEvent(GameEvent gameEvent)
    {
        currentAudioStoppingEvent = null;
        // Unsubscribing before the queue changes means raising the same event again has no further
        // effect.
        gameEvent.OnEventRaised -= HandleAudioStoppingEvent;
        m_AudioSource.Stop();
        narratorAudioQueue.ClearAndEnqueueListInNarratorAudioList(currentAudioPlaying.nextNarratorNode);
    }
    private void OnDestroy()
    {
        narratorAudioQueue.ResetAudioList();
        // The event is a shared asset too, so the handler must not outlive the manager.
        if (currentAudioStoppingEvent != null)
        {
            currentAudioStoppingEvent.OnEventRaised -= HandleAudioStoppingEvent;
        }
    }
}
