/*
 * Builds a small test level in code and drives an FPSController from typed commands. The
 * constructor clears earlier objects, then makes colliders, the player with its child camera and
 * particles, UI objects that start inactive, a chain of narrator nodes and some motion demos, and
 * hands the controller its references by reflection through Set. Run turns one command into a
 * handler call, a clock advance, an object dump or an inspector pass, then prints Status. Event
 * gives one GameEvent per name, so every caller naming the same event shares one asset, and each
 * raise is appended to raised.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Klak.Motion;
using Klak.Test;
using TMPro;
using UnityEditor;
using UnityEngine;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;

/// <summary>
/// Does the host's part: builds the scene in code, as the scene file would, and turns typed
/// commands into the player's input. The player spawns at (0, 0.5, 0) facing +z.
/// </summary>
public class Scene
{
    /// <summary>
    /// Used as bit positions in masks below: the Mover ignores 1 &lt;&lt; GlassLayer = 1024, while
    /// the controller's ground mask of 1 covers only layer 0, where Box leaves anything not given a
    /// layer.
    /// </summary>
    const int PlayerLayer = 8, InteractableLayer = 9, GlassLayer = 10;

    public readonly FPSController player;
    public readonly Material blink;
    public readonly GameObject pauseMenu, deathScreen, credits, interactIcon, wallToMove, wallToDisable;
    public readonly ParticleSystem land, ambient, headHit;
    public readonly AudioSource headHitAudio, narratorAudio;
    public readonly NarratorAudioQueueSO queue;
    public readonly TMP_InputField sensField;
    /// <summary>
    /// Names of raised events in firing order, appended by the handler Event attaches; nothing
    /// clears it, so it spans every command of a run.
    /// </summary>
    public readonly List<string> raised = new List<string>();

    public Scene()
    {
        // Unloading first destroys objects left by an earlier Scene and zeroes the clock;
        // otherwise GameObject.Find, which returns the first object with a name, could hand back a
        // stale copy.
        Engine.Unload();
        LayerMask.layerNames[0] = "Default";
        LayerMask.layerNames[PlayerLayer] = "Player";
        LayerMask.layerNames[InteractableLayer] = "Interactable";
        LayerMask.layerNames[GlassLayer] = "Glass";

        // The floor's top is at y 0. The Ceiling's underside is at 2.55 - 0.25 = 2.3, spanning x
        // -1 to 1 and z -3.5 to -1.5, just behind the spawn point.
        Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(60, 1, 60));
        Box("Ceiling", new Vector3(0, 2.55f, -2.5f), new Vector3(2, 0.5f, 2));
        Box("Lever", new Vector3(-3, 1.6f, 0), Vector3.one, InteractableLayer).AddComponent<Interactable>().Set("_onInteract", Event("OnLeverPulled"));
        // Starts with _isInteractable false, unlike the Lever, which keeps the field's default of
        // true.
        Box("Locked Box", new Vector3(3, 1.6f, 0), Vector3.one, InteractableLayer).AddComponent<Interactable>()
            .Set("_isInteractable", false).Set("_onInteract", Event("OnLockedBoxOpened"));
        // Passing a tag makes Box turn the collider into a trigger; these three zones differ only
        // by tag and placement.
        Box("Fiesty Trigger", new Vector3(0, 1, 3), new Vector3(2, 2, 1), 0, "Fiesty Dialogue");
        Box("Death Trigger", new Vector3(0, 1, -9), new Vector3(2, 2, 1), 0, "Death Trigger");
        Box("End Trigger", new Vector3(-6, 1, -6), new Vector3(1, 2, 1), 0, "End Trigger");
        // Both walls are kept in fields so Status can report the moving wall's position and
        // whether the segment is still active.
        wallToMove = Box("Moving Wall", new Vector3(6, 1, 1.754315f), new Vector3(0.5f, 2, 1));
        wallToDisable = Box("Wall Segment", new Vector3(6, 1, -4), new Vector3(0.5f, 2, 2));

        var body = Place("Player", new Vector3(0, 0.5f, 0));
        body.layer = PlayerLayer;
        // Raising the center by 1 puts the capsule's middle at world y 1.5 for a root standing at
        // y 0.5.
        body.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
        // Children of the player, so they follow it; the head-hit emitter's local y of 2 puts it
        // at world y 2.5.
        land = Place("Land Particles", Vector3.zero, body).AddComponent<ParticleSystem>();
        land.duration = 0.5f;
        ambient = Place("Ambient Particles", Vector3.zero, body).AddComponent<ParticleSystem>();
        headHit = Place("Head Hit Particles", new Vector3(0, 2, 0), body).AddComponent<ParticleSystem>();
        headHit.duration = 0.5f;
        headHitAudio = body.AddComponent<AudioSource>();
        blink = new Material { name = "Blink" };
        pauseMenu = Place("Pause Menu", Vector3.zero);
        sensField = Place("Sensitivity Field", Vector3.zero, pauseMenu).AddComponent<TMP_InputField>();
        deathScreen = Place("Death Screen", Vector3.zero);
        credits = Place("Credits", Vector3.zero);
        interactIcon = Place("Interact Icon", Vector3.zero);
        // Every UI object starts inactive, so the first Status line shows ui=[].
        new[] { pauseMenu, deathScreen, credits, interactIcon }.ToList().ForEach(ui => ui.SetActive(false));
        // This one queue instance goes to both the controller and NarratorAudioManager below,
        // which is how queued lines reach the narrator.
        queue = ScriptableObject.CreateInstance<NarratorAudioQueueSO>();

        // Intro hands on when the player wakes; Awake chains to Nudge; muting cuts Nudge for Muted.
        var muted = Node("Muted", ("muted-1", 1, 0, null, null));
        // Nodes are built leaf first because each line holds its next node by reference. A tuple
        // is clip name, clip length, delay, switching event and next node: nudge-1 is a 3 s clip
        // after a 0.5 s delay, switched by the same OnMuteInputPerformed asset the controller is
        // given below.
        var nudge = Node("Nudge", ("nudge-1", 3, 0.5f, Event("OnMuteInputPerformed"), muted), ("nudge-2", 1, 0, null, null));
        var awake = Node("Awake", ("awake-1", 1, 0.2f, null, nudge));
        var intro = Node("Intro", ("intro-1", 1, 0.5f, null, null), ("intro-2", 1.5f, 0.3f, Event("OnPlayerWakeUpPerformed"), awake));

        // Field names must match the controller's declarations exactly, spelling included, or Set
        // finds no field and throws. The camera sits at local y 1.6, world y 2.1; the Ghost Body
        // is a separate root object, not a child of the player.
        player = body.AddComponent<FPSController>()
            .Set("_groundedRadius", 0.2f).Set("_stepsThreshold", 5.0f).Set("_groundedLayers", (LayerMask)1)
            .Set("_cam", Place("Camera", new Vector3(0, 1.6f, 0), body).AddComponent<Camera>()).Set("_ghostBody", new GameObject("Ghost Body").transform)
            .Set("_landParicleSystem", land).Set("_interactIcon", interactIcon).Set("_blinkMaterial", blink)
            .Set("_ambientParticles", ambient).Set("_headHitParticleSystem", headHit).Set("_wallToMove", wallToMove)
            .Set("_pauseMenu", pauseMenu).Set("_sensInputField", sensField).Set("_deathScreenUI", deathScreen)
            .Set("_wallToDisable", wallToDisable).Set("_creditsScreenUI", credits)
            .Set("_headHitAudioSource", headHitAudio).Set("_headHitAudioClip", new AudioClip { name = "Head Hit", length = 0.5f })
            .Set("sequence1NarratorNode", intro).Set("narratorAudioQueue", queue);
        // Each field gets the asset of its own name, so OnPlayerWakeUpPerformed here is the very
        // asset intro-2 switches on.
        foreach (var name in new[] { "OnPlayerHeadHitPerformed", "OnPlayerWakeUpPerformed", "OnMuteInputPerformed", "OnPlayerImpatientActivity", "OnPlayerDeathPerformed" })
        {
            player.Set(name, Event(name));
        }

        var narrator = new GameObject("Narrator");
        // Kept so Status can print the clip this AudioSource holds and whether it is playing.
        narratorAudio = narrator.AddComponent<AudioSource>();
        narrator.AddComponent<NarratorAudioManager>().Set("narratorAudioQueue", queue);

        // The demo scripts and motion components, off the player's paths.
        var cube = Place("Cube", new Vector3(-6, 1, 6));
        // A Renderer with its own material is what lets Show print this cube's color.
        cube.AddComponent<Renderer>().sharedMaterial = new Material();
        cube.AddComponent<MaterialChanger>();
        cube.AddComponent<RandomWalker>();
        Place("BrownianA", new Vector3(4, 2, 8)).AddComponent<BrownianMotion>().Set("_relative", true).Set("_extent", new Vector3(1, 0.5f, 1));
        Place("BrownianB", new Vector3(8, 0, 8)).AddComponent<BrownianMotion>().Set("_relative", false).Set("_extentOffset", new Vector3(-4, 2, 8))
            .Set("_isNoise", true).Set("_interval", 1.0f).Set("_smoothness", 0.5f);
        // Glass stands 3 units ahead of Mover along z and Target Box 6 units ahead; the ignore
        // mask holds only GlassLayer.
        Place("Mover", new Vector3(10, 1, 10)).AddComponent<ConstantMotion>().Set("_translateVelocity", new Vector3(0, 0, 2))
            .Set("_rotateAxis", new Vector3(0, 0, 90)).Set("_avoidanceFactor", 0.5f).Set("_ignoreLayers", (LayerMask)(1 << GlassLayer));
        Box("Glass", new Vector3(10, 1, 13), new Vector3(2, 2, 0.2f), GlassLayer);
        Box("Target Box", new Vector3(10, 1, 16), new Vector3(2, 2, 0.5f));
        new GameObject("Follower").AddComponent<SmoothFollow>().Set("_source", body.transform).Set("_usePositionFilter", true)
            .Set("_positionFollower", new Klak.Math.FloatInterpolator.Config { time = 0.5f });
    }

    /// <summary>
    /// A non-null triggerTag both tags the object and makes its collider a trigger; with null the
    /// box stays solid and Untagged, on layer 0 unless a layer is given.
    /// </summary>
    GameObject Box(string name, Vector3 position, Vector3 size, int layer = 0, string triggerTag = null)
    {
        var box = Place(name, position);
        box.layer = layer;
        box.tag = triggerTag ?? "Untagged";
        var collider = box.AddComponent<BoxCollider>();
        collider.boxSize = size;
        collider.isTrigger = triggerTag != null;
        return box;
    }

    /// <summary>
    /// Parents before setting localPosition, so the offset is relative to the parent: Camera at (0,
    /// 1.6, 0) under Player at (0, 0.5, 0) ends at world (0, 2.1, 0). A null parent gives a root
    /// object.
    /// </summary>
    static GameObject Place(string name, Vector3 localPosition, GameObject parent = null)
    {
        var placed = new GameObject(name);
        placed.transform.parent = parent?.transform;
        placed.transform.localPosition = localPosition;
        return placed;
    }

    // One asset a name, as the project's event assets are; raising it prints its name.
    readonly Dictionary<string, GameEvent> _events = new Dictionary<string, GameEvent>();

    /// <summary>
    /// Creates the asset on first request and caches it, so the printing handler is attached once
    /// however often a name is asked for.
    /// </summary>
    public GameEvent Event(string name)
    {
        if (!_events.TryGetValue(name, out var gameEvent))
        {
            _events[name] = gameEvent = ScriptableObject.CreateInstance<GameEvent>();
            gameEvent.name = name;
            gameEvent.OnEventRaised += e =>
            {
                raised.Add(e.name);
                Console.WriteLine("event " + e.name);
            };
        }
        return gameEvent;
    }

    /// <summary>
    /// Each tuple becomes a NarratorAudio with a fresh AudioClip named and sized from it; argument
    /// order becomes list order.
    /// </summary>
    static NarratorNode Node(string name, params (string clip, float length, float delay, GameEvent switching, NarratorNode next)[] lines)
    {
        var node = ScriptableObject.CreateInstance<NarratorNode>();
        node.name = name;
        node.narratorAudioList = lines.Select(l => new NarratorAudio
        {
            clip = new AudioClip { name = l.clip, length = l.length },
            delay = l.delay,
            nextNodeSwitchingEvent = l.switching,
            nextNarratorNode = l.next,
        }).ToList();
        return node;
    }

    /// <summary>
    /// Invariant culture so 0.5 parses the same under any system locale; malformed text throws
    /// FormatException, which propagates out of Run.
    /// </summary>
    static float F(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    // Runs one typed command, then prints the status line.
    public void Run(string line)
    {
        // A blank line gives no words, so FirstOrDefault yields null and the help text prints; a
        // command missing its numbers throws on words[1] or words[2].
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "wait":
                // Steps round(S / frameTime) frames: wait 0.5 with the default 0.01 s frame runs
                // 50 Steps.
                Engine.Run(F(words[1]));
                break;
            case "move":
                // move 0 0 arrives as a canceled action, any other pair as performed.
                player.HandleMoveInput(Value(F(words[1]), F(words[2])));
                break;
            case "look":
                player.HandleLookInput(Value(F(words[1]), F(words[2])));
                break;
            case "jump":
                Press(player.HandleJumpInput);
                break;
            case "interact":
                Press(player.HandleInteractInput);
                break;
            case "pause":
                Press(player.HandlePauseInput);
                break;
            case "mute":
                Press(player.HandleMuteInput);
                break;
            case "sens":
                // Substring counts from the raw line, so sens and show must start at its first
                // character; everything after the keyword, spaces included, is the text, and
                // onSubmit is invoked as pressing Enter would.
                sensField.text = line.Substring(4).Trim();
                sensField.onSubmit.Invoke(sensField.text);
                break;
            case "show":
                // Names may contain spaces, as in show Locked Box; an unknown name gives null and
                // Show throws.
                Console.WriteLine(Show(GameObject.Find(line.Substring(5))));
                break;
            case "inspect":
                // Example: inspect BrownianA,BrownianB _extent=(1,1,1) selects both objects with
                // _extent edited to (1,1,1). Values cannot contain spaces, text after a second =
                // is dropped, and a repeated path throws in ToDictionary.
                Inspect(words[1].Split(','), words.Skip(2).Select(w => w.Split('=')).ToDictionary(p => p[0], p => p[1])).ForEach(Console.WriteLine);
                break;
            default:
                Console.WriteLine("commands: wait S, move X Y, look X Y, jump, interact, pause, mute, sens TEXT, show NAME, inspect NAMES [PATH=VALUE ...]");
                break;
        }
        Console.WriteLine(Status());
    }

    // A value action: performed with (x, y), canceled by 0 0.
    static InputAction.CallbackContext Value(float x, float y)
    {
        // Only an exact 0 0 counts as release; 0.001 0 is still performed.
        return new InputAction.CallbackContext(x == 0 && y == 0 ? InputActionPhase.Canceled : InputActionPhase.Performed, new Vector2(x, y));
    }

    /// <summary>
    /// Calls the handler once per InputActionPhase value, in ascending order as Enum.GetValues
    /// returns them, each with value 1, so a handler acting on a single phase fires exactly once
    /// per press.
    /// </summary>
    static void Press(Action<InputAction.CallbackContext> handler)
    {
        foreach (InputActionPhase phase in Enum.GetValues(typeof(InputActionPhase)))
        {
            handler(new InputAction.CallbackContext(phase, 1.0f));
        }
    }

    public static string Show(GameObject target)
    {
        // Color is appended only for objects with a Renderer, here just the Cube; position and
        // rotation are world values.
        var renderer = target.GetComponent<Renderer>();
        return $"{target.name} pos={target.transform.position} rot={target.transform.rotation} active={target.activeInHierarchy}" +
            (renderer == null ? "" : $" color={renderer.sharedMaterial.color}");
    }

    // Opens the inspector over the selection's component that has a custom editor, with the edits.
    public static List<string> Inspect(string[] names, Dictionary<string, string> edits)
    {
        var selection = names.Select(GameObject.Find).ToList();
        foreach (var type in selection[0].GetComponents<MonoBehaviour>().Select(c => c.GetType()))
        {
            var editor = Editor.CreateEditor(selection.Select(o => (Object)o.GetComponents<MonoBehaviour>().First(c => c.GetType() == type)).ToArray());
            if (editor != null)
            {
                return editor.Draw(edits);
            }
        }
        return new List<string> { "no inspector" };
    }

    public string Status()
    {
        // Read by field name through reflection: x of _currentRotation prints as pitch, y as yaw.
        var rotation = (Vector2)player.Get("_currentRotation");
        // Lists only UI objects whose own flag is on, in the fixed order pause, death, credits,
        // icon.
        var ui = new[] { pauseMenu, deathScreen, credits, interactIcon }.Where(o => o.activeSelf).Select(o => o.name);
        var clip = narratorAudio.clip;
        return string.Format(CultureInfo.InvariantCulture,
            "t={0:F2} pos={1} yaw={2:F1} pitch={3:F1} grounded={4} vel={5} blink={6:F2}/{7:F2}/{8:F2} ui=[{9}] timeScale={10} narrator={11}{12} wall={13} segment={14} steps={15:F2}",
            Time.time, player.transform.position, rotation.y, rotation.x, player.Get("_isGrounded"), player.GetComponent<CharacterController>().velocity,
            blink.GetFloat("_Conciousness_Lerp"), blink.GetFloat("_Wake_up_Lerp"), blink.GetFloat("_Animation_Intensity"),
            string.Join(", ", ui), Time.timeScale, clip?.name ?? "-", narratorAudio.isPlaying ? " (playing)" : "",
            wallToMove.transform.position, wallToDisable.activeSelf ? "on" : "off", player.Get("_stepsCount"));
    }
}
