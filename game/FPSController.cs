/*
 * Drives a first-person player on a CharacterController. Input callbacks only store values, and
 * each is gated by an allowed flag. Update turns look input into rotation and refreshes the
 * interact icon. FixedUpdate rebuilds a velocity in a fixed order and moves the controller once. A
 * ghost body is eased each frame toward the physics position. Coroutines run timed phases on a
 * shared blink material: regaining consciousness unlocks look and jump, the first interact press
 * wakes the player and unlocks movement, and death resets pose and material before that cycle
 * restarts.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class FPSController : MonoBehaviour
{
    #region Variables

    //Settings
    [Header("Settings")]
    [SerializeField] float _lookSensitivity = 20.0f;
    /// <summary>
    /// Static, so every instance reads the same multiplier; HandleLook multiplies it with
    /// _lookSensitivity.
    /// </summary>
    public static float _lookSensitivityMultiplier = 1.0f;
    [SerializeField] float _moveAcceleration = 5.0f;
    [SerializeField] float _moveDeceleration = 5.0f;
    [SerializeField] float _maxSpeed = 1.0f;
    [Space]
    [SerializeField] float _groundedOffset = -0.14f;
    [SerializeField] float _groundedRadius = 0.5f;
    [Space]
    [SerializeField] float _gravity = 9.81f;
    /// <summary>
    /// Largest downward speed HandleGravity builds while grounded, pressing the controller onto the
    /// ground instead of letting gravity accumulate.
    /// </summary>
    [SerializeField] float _groundedMagnetismVelocity = 2.0f;
    [Space]
    [SerializeField] float _jumpVelocity = 3.0f;
    /// <summary>
    /// How long a jump press stays buffered, so a press shortly before landing still jumps.
    /// </summary>
    [SerializeField] float _jumpInputRetentionDuration = 0.2f;
    [Space]
    [SerializeField] float _interactDistance = 2.0f;
    [Space]
    [SerializeField] float _conciousnessGainTime = 2.0f;
    [SerializeField] float _animationIntensityMaxingTime = 0.5f;
    [SerializeField] float _wakeupTime = 2.0f;
    [SerializeField] float _wallMoveTime = 0.5f;
    [Space]
    [SerializeField] float _stepsThreshold = 20.0f;
    [SerializeField] float _stepsCountTime = 20.0f;
    [Space]
    [SerializeField] float _dieDelay = 1.0f;
    [SerializeField] float _respawnAfterDeathDelay = 1.0f;

    //Can the player move, look, jump or interact?
    private bool _moveAllowed = false;
    private bool _lookAllowed = false;
    private bool _jumpAllowed = false;
    private bool _interactAllowed = false;
    private bool _muteAllowed = false;

    //Stats
    [Header("Stats")]
    [SerializeField] private Vector2 _lookInput = Vector2.zero;
    [SerializeField] private Vector2 _moveInput = Vector2.zero;
    [SerializeField] private bool _jumpInput = false;
    [SerializeField] private float _stepsCount = 0.0f;
    [SerializeField] private float _stepsCountTimePassed = 0.0f;
    /// <summary>
    /// The stop flag is latched by the timer, the threshold or the dialogue trigger, and nothing
    /// clears it.
    /// </summary>
    [SerializeField] private bool _shouldStartCountingSteps = false;
    [SerializeField] private bool _shouldStopCountingSteps = false;
    [Space]
    [SerializeField] private bool _isGrounded = true;
    /// <summary>
    /// Only the y part carries over between fixed steps; the horizontal part is re-read from the
    /// controller each step.
    /// </summary>
    [SerializeField] private Vector3 _currentVelocity = Vector3.zero;
    /// <summary>
    /// Counts ascents cut short overhead; the first only plays particles, later ones also raise the
    /// event and sound.
    /// </summary>
    [SerializeField] private int _headHitCount = 0;

    //Body ghost stuff
    private float interpolationTimePassed = 0.0f;

    //Player's character controller
    private CharacterController _charController;

    //References
    [Header("References")]
    [SerializeField] Camera _cam;
    [SerializeField] Transform _ghostBody;
    [SerializeField] ParticleSystem _landParicleSystem;
    [SerializeField] GameObject _interactIcon;
    [SerializeField] Material _blinkMaterial;
    [SerializeField] ParticleSystem _ambientParticles;
    [SerializeField] private ParticleSystem _headHitParticleSystem;
    [SerializeField] GameObject _wallToMove;
    [SerializeField] GameObject _pauseMenu;
    [SerializeField] TMP_InputField _sensInputField;
    [SerializeField] GameObject _deathScreenUI;
    [SerializeField] GameObject _wallToDisable;
    [SerializeField] GameObject _creditsScreenUI;
    [SerializeField] private AudioSource _headHitAudioSource;
    [SerializeField] private AudioClip _headHitAudioClip;

    /// <summary>
    /// The wall slides this far along negative local x and stops once within the next value of the
    /// player on world x.
    /// </summary>
    private float maxMovingWallX = 0.8f;
    private float maxMovingWallXDistanceFromPlayer = 3.0f;
    private bool _hasDiedOnce = false;
    private bool _isAwake = false;
    private Vector3 ghostBodyInitPos;
    private bool _wallMovedTowardsPlayer;
    private bool _hasIgnoredLandingParticleFirstTime = false;
    [Header("NarratorAudio")]
    [SerializeField] NarratorNode sequence1NarratorNode;
    [SerializeField] NarratorAudioQueueSO narratorAudioQueue;
    [Header("Events")]
    [SerializeField] private GameEvent OnPlayerHeadHitPerformed;
    [SerializeField] private GameEvent OnPlayerWakeUpPerformed;
    [SerializeField] private GameEvent OnMuteInputPerformed;
    [SerializeField] private GameEvent OnPlayerImpatientActivity;
    [SerializeField] private GameEvent OnPlayerDeathPerformed;

    /// <summary>
    /// Nothing resets this, not even DieRoutine, so mute can be raised once per component lifetime.
    /// </summary>
    private bool _muteInputAlreadyPressed = false;
    private bool _isGamePaused;
    private bool _isGameEnded;
    private Vector2 _currentRotation = Vector2.zero;
    private Coroutine _jumpInputRetentionRoutine = null;
    [SerializeField] LayerMask _groundedLayers;

    Vector3 _initialPosition;
    Quaternion _initialRotation;
    Quaternion _initialCamRotation;
    #endregion

    #region Awake, Awake-Called Functions, Start and Start-Called Functions

    private void Awake()
    {
        _charController = GetComponent<CharacterController>();
    }

    public void DisableWallSegment()
    {
        _wallToDisable.SetActive(false);
    }
    private void Start()
    {
        _initialPosition = transform.localPosition;
        _initialRotation = transform.localRotation;
        _initialCamRotation = _cam.transform.localRotation;
        // Locking keeps look deltas arriving; HandlePauseInput frees the cursor while paused.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        _currentRotation = transform.localRotation.eulerAngles;
        // All three parameters start at 0; GainConciousnessRoutine raises two, and _Wake_up_Lerp
        // waits for WakeUpRoutine.
        _blinkMaterial.SetFloat("_Conciousness_Lerp", 0);
        _blinkMaterial.SetFloat("_Wake_up_Lerp", 0);
        _blinkMaterial.SetFloat("_Animation_Intensity", 0);
        StartCoroutine(GainConciousnessRoutine());
        // The submitted string is ignored; UpdateSensitityMultiplier re-reads the field text.
        _sensInputField.onSubmit.AddListener((a) => UpdateSensitityMultiplier());

        narratorAudioQueue.ClearAndEnqueueListInNarratorAudioList(sequence1NarratorNode);
    }

    private IEnumerator StopCountingStepsRoutine()
    {
        // Advances a timer and clamps it so the ratio reaches exactly 1 and the loop ends, then
        // closes the step-counting window. The timer is a field, so a second run continues from
        // where the first left off.
        while (_stepsCountTimePassed/_stepsCountTime < 1)
        {
            _stepsCountTimePassed += Time.deltaTime;
            if (_stepsCountTimePassed > _stepsCountTime)
            {
                _stepsCountTimePassed = _stepsCountTime;
            }
            yield return null;
        }
        _shouldStopCountingSteps = true;
    }
    private IEnumerator GainConciousnessRoutine()
    {
        // Waits one second, unlocks look, then ramps _Conciousness_Lerp from 0 to 1; jump unlocks
        // only after that ramp. A time of 0 gives 0/0, which is NaN, so the comparison fails and
        // that ramp is skipped.
        yield return new WaitForSeconds(1f);
        _lookAllowed = true;

        float t = 0;
        while (t / _conciousnessGainTime < 1)
        {
            t += Time.deltaTime;
            if (t > _conciousnessGainTime)
            {
                t = _conciousnessGainTime;
            }
            _blinkMaterial.SetFloat("_Conciousness_Lerp", t / _conciousnessGainTime);
            yield return null;
        }
        _jumpAllowed = true;
        t = 0;
        while (t / _animationIntensityMaxingTime < 1)
        {
            t += Time.deltaTime;
            if (t > _animationIntensityMaxingTime)
            {
                t = _animationIntensityMaxingTime;
            }
            _blinkMaterial.SetFloat("_Animation_Intensity", t / _animationIntensityMaxingTime);
            yield return null;
        }
    }


    #endregion

    #region FixedUpdate and Core Functions

    /// <summary>
    /// Rotation follows input every rendered frame, and the ghost is eased here between physics
    /// steps.
    /// </summary>
    private void Update()
    {
        if (_isGamePaused)
        {
            return;
        }
        HandleLook();
        InterpolateGhost();
        HandleInteractIndicator();
    }

    void UpdateSensitityMultiplier()
    {
        // An empty field means 1. Text that is not a number keeps the current multiplier.
        _lookSensitivityMultiplier = _sensInputField.text == "" ? 1 : float.TryParse(_sensInputField.text, out float typed) ? typed : _lookSensitivityMultiplier;
        // Truncates to two decimals: 1.237 becomes 123.7, then 123, then 1.23. The cast truncates
        // toward zero, so -1.237 gives -1.23.
        _lookSensitivityMultiplier *= 100;
        _lookSensitivityMultiplier = (int)_lookSensitivityMultiplier;
        _lookSensitivityMultiplier /= 100;
        _sensInputField.text = _lookSensitivityMultiplier.ToString("0.00");
    }

    /// <summary>
    /// The order matters. Velocity is seeded from what the controller achieved. Grounding is known
    /// before gravity and jump use it. Jump runs after gravity, so its speed replaces that step's
    /// pull. The ghost's start point is taken after the move.
    /// </summary>
    private void FixedUpdate()
    {
        if (_isGamePaused)
        {
            return;
        }
        InitializeCurrentVelocity();
        GroundedCheck();
        HandleMoveVelocity();
        HandleGravity();
        HandleJump();
        ApplyMovement();
        CountSteps();
        InitializeGhostInterpolation();
    }

    private void CountSteps()
    {
        // Shares _shouldStopCountingSteps with the "Fiesty Dialogue" trigger, so the impatience
        // event fires at most once.
        if (!_shouldStartCountingSteps || _shouldStopCountingSteps)
        {
            return;
        }
        // Only horizontal distance counts; at a steady 1.5 units per second a threshold of 20 is
        // passed after about 13.3 seconds.
        _stepsCount += new Vector2(_charController.velocity.x, _charController.velocity.z).magnitude * Time.fixedDeltaTime;
        if (_stepsCount > _stepsThreshold)
        {
            _shouldStopCountingSteps = true;
            OnPlayerImpatientActivity.RaiseEvent();
            if (!_wallMovedTowardsPlayer)
            {
                _wallMovedTowardsPlayer = true;
                MoveWallTowardsPlayer();
            }
        }
    }



    /// <summary>
    /// Shows the icon only when the first collider hit within _interactDistance is on the
    /// Interactable layer and reports _isInteractable. Any other collider in front hides it.
    /// </summary>
    private void HandleInteractIndicator()
    {        
        RaycastHit hit;
        if (Physics.Raycast(_cam.transform.position, _cam.transform.forward, out hit, _interactDistance))
        {
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Interactable"))
            {
                if (hit.collider.GetComponentInChildren<Interactable>()._isInteractable)
                {
                    _interactIcon.SetActive(true);
                }
                else
                {
                    _interactIcon.SetActive(false);
                }
            }
            else
            {
                _interactIcon.SetActive(false);
            }
        }
        else
        {
            _interactIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the same ray and tests as HandleInteractIndicator, so the icon matches what a press
    /// would do.
    /// </summary>
    private void HandleInteract()
    {
        RaycastHit hit;

        if (Physics.Raycast(_cam.transform.position, _cam.transform.forward, out hit, _interactDistance))
        {
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Interactable"))
            {
                if (hit.collider.GetComponentInChildren<Interactable>()._isInteractable)
                {
                    hit.collider.GetComponentInChildren<Interactable>().Interact();
                }                
            }          
        }
    }    

    /// <summary>
    /// A press made in the air survives until landing or until the retention routine clears it.
    /// Stopping that routine keeps it from clearing a later press.
    /// </summary>
    private void HandleJump()
    {
        if (_isGrounded && _jumpInput)
        {
            if (_jumpInputRetentionRoutine != null)
            {
                StopCoroutine(_jumpInputRetentionRoutine);
            }
            _jumpInputRetentionRoutine = null;
            _jumpInput = false;
            _currentVelocity.y = _jumpVelocity;
        }
    }

    /// <summary>
    /// Horizontal velocity is what the controller actually moved, so walls and slopes shape it.
    /// When the requested y exceeds the achieved y by more than 0.1, the step was cut short. For
    /// example, a requested 2.5 with an achieved 0 under a ceiling drops y to 0 and counts one head
    /// hit.
    /// </summary>
    private void InitializeCurrentVelocity()
    {
        _currentVelocity = new Vector3 (_charController.velocity.x, _currentVelocity.y, _charController.velocity.z);
        if (_currentVelocity.y > _charController.velocity.y)
        {
            if (_currentVelocity.y - _charController.velocity.y > 0.1f)
            {
                _currentVelocity.y = _charController.velocity.y;
                _headHitCount++;
                HeadHitCountUpdated();
                _headHitParticleSystem.Play(true);
            }
        }
    }

    /// <summary>
    /// From the second head hit on, the event and clip fire on every hit.
    /// </summary>
    void HeadHitCountUpdated()
    {
        if (_headHitCount > 1)
        {
            OnPlayerHeadHitPerformed.RaiseEvent();
            _headHitAudioSource.PlayOneShot(_headHitAudioClip);
        }
    }

    /// <summary>
    /// Movement, jump and mute unlock at once, but interacting and step counting wait for the
    /// _Wake_up_Lerp ramp to end. The stop timer starts only if the window is still open.
    /// </summary>
    private IEnumerator WakeUpRoutine()
    {
        OnPlayerWakeUpPerformed.RaiseEvent();
        _moveAllowed = true;
        _jumpAllowed = true;
        _muteAllowed = true;
        float t = 0;
        while (t / _wakeupTime < 1)
        {
            t += Time.deltaTime;
            if (t > _wakeupTime)
            {
                t = _wakeupTime;
            }
            _blinkMaterial.SetFloat("_Wake_up_Lerp", t / _wakeupTime);
            yield return null;
        }
        _ambientParticles.Play(true);
        _interactAllowed = true;
        _shouldStartCountingSteps = true;
        if (!_shouldStopCountingSteps)
        {
            StartCoroutine(StopCountingStepsRoutine());
        }
    }

    /// <summary>
    /// Eases the ghost from its position at the last fixed step toward the physics position. With a
    /// 0.02 s step and 0.01 s elapsed it sits halfway. Lerp clamps at 1, so it then holds there.
    /// </summary>
    private void InterpolateGhost()
    {
        interpolationTimePassed += Time.deltaTime;
        _ghostBody.position = Vector3.Lerp(ghostBodyInitPos, transform.position, interpolationTimePassed / Time.fixedDeltaTime);
    }

    private void InitializeGhostInterpolation()
    {
        interpolationTimePassed = 0.0f;
        ghostBodyInitPos = _ghostBody.position;
    }

    /// <summary>
    /// Dividing by timeScale undoes the scaling in deltaTime, so looking keeps its rate under
    /// slowed time. For example, input x 5, sensitivity 20, multiplier 1 and 0.016 s give 1.6
    /// degrees of yaw.
    /// </summary>
    private void HandleLook()
    {
        Vector2 look = (_lookInput * _lookSensitivity * _lookSensitivityMultiplier) * Time.deltaTime/Time.timeScale;

        // Positive x rotation tilts down, so upward input subtracts. The ±90 clamp keeps the view
        // from flipping.
        _currentRotation.x -= look.y;
        _currentRotation.y += look.x;

        _currentRotation.x = Mathf.Clamp(_currentRotation.x, -90.0f, 90.0f);

        // Pitch goes on the camera only, so transform.forward, used for movement, stays
        // horizontal.
        _cam.transform.localRotation = Quaternion.Euler(_currentRotation.x, 0f, 0f);
        transform.localRotation = Quaternion.Euler(0f, _currentRotation.y, 0f);
        _ghostBody.localRotation = Quaternion.Euler(0f, _currentRotation.y, 0f);
    }

    private void GroundedCheck()
    {
        Vector3 spherePos = new Vector3(transform.position.x, transform.position.y - _groundedOffset, transform.position.z);
        bool wasGrounded = _isGrounded;
        _isGrounded = Physics.CheckSphere(spherePos, _groundedRadius, _groundedLayers, QueryTriggerInteraction.Ignore);
        // Leaving the ground while magnetism holds y as low as -2 would start the fall fast;
        // zeroing it starts every fall from rest, while a jump's positive y is kept.
        if (wasGrounded && !_isGrounded && _currentVelocity.y < 0.0f)
        {
            _currentVelocity.y = 0.0f;
        }
        // The first air-to-ground transition plays no landing particles.
        if (!wasGrounded && _isGrounded && !_hasIgnoredLandingParticleFirstTime)
        {
            _hasIgnoredLandingParticleFirstTime = true;
            return;
        }
        if (!wasGrounded && _isGrounded && _hasIgnoredLandingParticleFirstTime)
        {
            _landParicleSystem.Play(true);
        }

    }



    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(new Vector3(transform.position.x, transform.position.y - _groundedOffset, transform.position.z), _groundedRadius);
    }

    /// <summary>
    /// Airborne, y drops by gravity each step. Grounded, y is pulled down by the same amount but
    /// never below -_groundedMagnetismVelocity. With 9.81 and a 0.02 s step that amount is 0.196,
    /// so from -1.962 the step is cut to 0.038 and y lands on -2. A grounded y below -2 is set
    /// straight to -2.
    /// </summary>
    private void HandleGravity()
    {
        if (!_isGrounded)
        {
            _currentVelocity += Vector3.down * _gravity * Time.fixedDeltaTime;
        }
        else
        {
            float magnetismIteration = _gravity * Time.fixedDeltaTime;
            if (_currentVelocity.y - magnetismIteration < -_groundedMagnetismVelocity)
            {
                magnetismIteration = Mathf.Abs(_groundedMagnetismVelocity + _currentVelocity.y);
            }
            if (_currentVelocity.y > -_groundedMagnetismVelocity)
            {
                _currentVelocity -= magnetismIteration * Vector3.up;
            }
            else if(_currentVelocity.y < -_groundedMagnetismVelocity)
            {
                _currentVelocity.y = -_groundedMagnetismVelocity;
            }
        }
    }

    /// <summary>
    /// Works per local axis. Forward input drives z and sideways input drives x, each capped at
    /// _maxSpeed times that input's magnitude, so no input gives a cap of 0. Above the cap, the
    /// axis slows by _moveDeceleration per second without dropping under the cap or past zero.
    /// Otherwise it accelerates along the input.
    /// </summary>
    private void HandleMoveVelocity()
    {
        Vector2 acc = (_moveInput * _moveAcceleration) * Time.fixedDeltaTime;
        float maxSpeedX = _maxSpeed * Mathf.Abs(_moveInput.x);
        float maxSpeedZ = _maxSpeed * Mathf.Abs(_moveInput.y);
        float deceleZ = _moveDeceleration * Time.fixedDeltaTime;
        float deceleX = _moveDeceleration * Time.fixedDeltaTime;
        
        // Example: with a cap of 0.5, local z 0.55 and a 0.1 deceleration step, the result would
        // be 0.45, so the step is cut to 0.05 and z ends at 0.5.
        if (Mathf.Abs(transform.InverseTransformDirection(_currentVelocity).z) > maxSpeedZ)
        {
            if (Mathf.Abs(transform.InverseTransformDirection(_currentVelocity).z) - deceleZ < maxSpeedZ)
            {
                deceleZ = Mathf.Abs(transform.InverseTransformDirection(_currentVelocity).z) - maxSpeedZ;
            }
            if (Mathf.Sign(transform.InverseTransformDirection(_currentVelocity).z - Mathf.Sign(transform.InverseTransformDirection(_currentVelocity).z) * deceleZ)
                != Mathf.Sign(transform.InverseTransformDirection(_currentVelocity).z))
            {
                deceleZ = Mathf.Abs(transform.InverseTransformDirection(_currentVelocity).z);
            }
            _currentVelocity -= Mathf.Sign(transform.InverseTransformDirection(_currentVelocity).z)* deceleZ * transform.forward;
        }
        else
        {
            _currentVelocity += transform.forward * acc.y;
            // While velocity opposes the input, deceleration is added on top. For example, z -0.3
            // with full forward input, 0.1 acceleration and 0.1 deceleration becomes -0.1 in one
            // step. Mathf.Sign returns 1 for 0.
            if (Mathf.Sign(transform.InverseTransformDirection(_currentVelocity).z) != Mathf.Sign(acc.y))
            {
                _currentVelocity += transform.forward * deceleZ * Mathf.Sign(acc.y);
            }
        }
        if (Mathf.Abs(transform.InverseTransformDirection(_currentVelocity).x) > maxSpeedX)
        {

            if (Mathf.Abs(transform.InverseTransformDirection(_currentVelocity).x) - deceleX < maxSpeedX)
            {
                deceleX = Mathf.Abs(transform.InverseTransformDirection(_currentVelocity).x) - maxSpeedX;
            }
            if (Mathf.Sign(transform.InverseTransformDirection(_currentVelocity).x - Mathf.Sign(transform.InverseTransformDirection(_currentVelocity).x) * deceleX)
                != Mathf.Sign(transform.InverseTransformDirection(_currentVelocity).x))
            {
                deceleX = Mathf.Abs(transform.InverseTransformDirection(_currentVelocity).x);
            }
            _currentVelocity -= Mathf.Sign(transform.InverseTransformDirection(_currentVelocity).x) * deceleX * transform.right;
        }
        else
        {
            _currentVelocity += transform.right * acc.x;
            if (Mathf.Sign(transform.InverseTransformDirection(_currentVelocity).x) != Mathf.Sign(acc.x))
            {
                _currentVelocity += transform.right * deceleX * Mathf.Sign(acc.x);
            }
        }
    }



    private IEnumerator JumpInputRetentionRoutine()
    {
        yield return new WaitForSeconds(_jumpInputRetentionDuration);
        _jumpInput = false;
    }

    private void ApplyMovement()
    {
        // Move takes a displacement, so velocity is scaled by the fixed step.
        _charController.Move(_currentVelocity * Time.fixedDeltaTime);
    }

    /// <summary>
    /// Performed stores the new reading, and canceled zeroes it so motion stops on release.
    /// </summary>
    public void HandleLookInput(InputAction.CallbackContext context)
    {
        if (_isGamePaused)
        {
            return;
        }
        if (!_lookAllowed)
        {
            return;
        }
        if (context.performed)
        {
            _lookInput = context.ReadValue<Vector2>();
        }
        else if (context.canceled)
        {
            _lookInput = Vector2.zero;
        }
    }

    public void HandleMoveInput(InputAction.CallbackContext context)
    {
        // Not checked against pause; while paused, FixedUpdate returns before reading _moveInput.
        if (!_moveAllowed)
        {
            return;
        }
        if (context.performed)
        {
            _moveInput = context.ReadValue<Vector2>();
        }
        else if (context.canceled)
        {
            _moveInput = Vector2.zero;
        }
    }

    public void HandleJumpInput(InputAction.CallbackContext context)
    {
        if (_isGamePaused)
        {
            return;
        }
        if (!_jumpAllowed)
        {
            return;
        }
        // Each press restarts the retention timer to get the full buffering window.
        if (context.performed)
        {
            if (_jumpInputRetentionRoutine != null)
            {
                StopCoroutine(_jumpInputRetentionRoutine);
            }
            _jumpInputRetentionRoutine = null;
            _jumpInput = true;
            _jumpInputRetentionRoutine = StartCoroutine(JumpInputRetentionRoutine());
        }
    }

    public void HandleInteractInput(InputAction.CallbackContext context)
    {
        if (_isGamePaused)
        {
            return;
        }
        // Any callback phase wakes the player the first time, but that press never interacts
        // because _interactAllowed stays false until the wake-up ramp ends.
        if (!_isAwake)
        {
            StartCoroutine(WakeUpRoutine());
            _isAwake = true;
        }

        if (!_interactAllowed)
        {
            return;
        }
        // Only the started phase interacts, so a release does not call Interact again.
        if (context.started)
        {
            HandleInteract();
        }
    }

    void MoveWallTowardsPlayer()
    {
        StartCoroutine(MoveWallZRoutine());
    }    
    /// <summary>
    /// Target z is the player's world z minus 1.9, clamped into a fixed range and eased over
    /// _wallMoveTime. The x slide follows after 0.1 s.
    /// </summary>
    private IEnumerator MoveWallZRoutine()
    {
        float targetZ = transform.position.z - 1.9f;
        targetZ = Mathf.Clamp(targetZ, -0.306003f, 1.754315f);

        float initialZ = _wallToMove.transform.position.z;
        float t = 0;
        while (t / _wallMoveTime < 1)
        {
            t += Time.deltaTime;
            if (t > _wallMoveTime)
            {
                t = _wallMoveTime;
            }
            _wallToMove.transform.localPosition = new Vector3(_wallToMove.transform.localPosition.x, _wallToMove.transform.localPosition.y, EasingFunction.EaseInOutSine(initialZ, targetZ, t / _wallMoveTime));
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(MoveWallXRoutine());
        yield break;
    }

    /// <summary>
    /// Eases local x down by maxMovingWallX and stops early once the wall is close to the player on
    /// world x. The check runs before each move, so a wall already close does not move.
    /// </summary>
    private IEnumerator MoveWallXRoutine()
    {
        float targetX = _wallToMove.transform.localPosition.x - maxMovingWallX;

        float initialX = _wallToMove.transform.localPosition.x;
        float t = 0;
        while (t / _wallMoveTime < 1)
        {
            t += Time.deltaTime;
            if (t > _wallMoveTime)
            {
                t = _wallMoveTime;
            }
            if (Mathf.Abs(transform.position.x - _wallToMove.transform.position.x) < maxMovingWallXDistanceFromPlayer)
            {
                break;
            }
            _wallToMove.transform.localPosition = new Vector3(EasingFunction.EaseInOutSine(initialX, targetX, t / _wallMoveTime), _wallToMove.transform.localPosition.y, _wallToMove.transform.localPosition.z);
            yield return null;
        }
        yield break;
    }

    public void HandleMuteInput(InputAction.CallbackContext context)
    {
        if (_isGamePaused)
        {
            return;
        }
        if (!_muteAllowed)
        {
            return;
        }
        // After the first started press raises the event, every later press returns here.
        if(_muteInputAlreadyPressed)
        {
            return;
        }
        if(context.started)
        {
            _muteInputAlreadyPressed = true;
            OnMuteInputPerformed.RaiseEvent();
        }
    }

    public void HandlePauseInput(InputAction.CallbackContext context)
    {
        // Once the end trigger has fired, pause presses are ignored.
        if (_isGameEnded)
        {
            return;
        }
        if(context.started)
        {
            // Toggles on the started phase only. Pausing clears look input so the view does not
            // drift on resume. Resuming applies the field's text even if it was never submitted.
            _isGamePaused = !_isGamePaused;
            if (_isGamePaused)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                // With timeScale 0, FixedUpdate stops, deltaTime-driven ramps freeze and
                // WaitForSeconds stops advancing.
                Time.timeScale = 0;
                _lookInput = Vector2.zero;
                _pauseMenu.SetActive(true);
            }
            else
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                Time.timeScale = 1;
                UpdateSensitityMultiplier();
                _pauseMenu.SetActive(false);
            }
        }
    }

    #endregion
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Death Trigger")
        {
            Die();
            return;
        }
        if (other.gameObject.tag == "End Trigger")
        {
            _creditsScreenUI.SetActive(true);
            _isGameEnded = true;
            _moveAllowed = false;
            _lookAllowed = false;
            _jumpAllowed = false;
            _interactAllowed = false;
            _muteAllowed = false;
            _moveInput = Vector2.zero;
            _lookInput = Vector2.zero;
            return;
        }
        if (other.gameObject.tag == "Fiesty Dialogue")
        {
            // Closes the step window early and raises the impatience event, but does not move the
            // wall.
            if (!_shouldStopCountingSteps)
            {
                _shouldStopCountingSteps = true;
                OnPlayerImpatientActivity.RaiseEvent();
                Debug.Log("Impatient");
            }
        }
    }

    public void Die()
    {
        StartCoroutine(DieRoutine());
    }
    /// <summary>
    /// After _dieDelay, the death screen shows and all input is cut. After _respawnAfterDeathDelay,
    /// the material, rotation and position reset and GainConciousnessRoutine replays. Movement
    /// stays off until the next interact, because _isAwake is cleared.
    /// </summary>
    private IEnumerator DieRoutine()
    {
        yield return new WaitForSeconds(_dieDelay);
        _deathScreenUI.SetActive(true);
        _ambientParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        _moveAllowed = false;
        _lookAllowed = false;
        _jumpAllowed = false;
        _interactAllowed = false;
        _muteAllowed = false;
        _moveInput = Vector2.zero;
        _lookInput = Vector2.zero;
        _jumpInput = false;
        // Only the first death raises the event and disables the wall segment.
        if (!_hasDiedOnce)
        {
            _hasDiedOnce = true;
            OnPlayerDeathPerformed.RaiseEvent();
            Debug.Log("First death");
            DisableWallSegment();
        }
        yield return new WaitForSeconds(_respawnAfterDeathDelay);
        _blinkMaterial.SetFloat("_Conciousness_Lerp", 0);
        _blinkMaterial.SetFloat("_Wake_up_Lerp", 0);
        _blinkMaterial.SetFloat("_Animation_Intensity", 0);
        transform.rotation = _initialRotation;
        // Reset too, or the next HandleLook would restore the pre-death angles.
        _currentRotation = _initialRotation.eulerAngles;
        _cam.transform.localRotation = _initialCamRotation;
        _cam.transform.localRotation = Quaternion.Euler(_cam.transform.localRotation.eulerAngles.x, 0f, 0f);
        transform.localRotation = Quaternion.Euler(0f, _currentRotation.y, 0f);
        _ghostBody.localRotation = Quaternion.Euler(0f, _currentRotation.y, 0f);
        // An enabled CharacterController can override a direct position change, so it is off
        // during the teleport.
        _charController.enabled = false;
        transform.localPosition = _initialPosition;
        _charController.enabled = true;
        _deathScreenUI.SetActive(false);
        _lookAllowed = true;
        _jumpAllowed = true;
        _interactAllowed = true;
        _muteAllowed = true;
        _isAwake = false;
        StartCoroutine(GainConciousnessRoutine());
    }

}
