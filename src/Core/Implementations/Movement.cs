/*
 * Computes a 2D velocity from directional input, with run speed, per-frame easing toward a target
 * velocity, and a timed dash with cooldown. Move records input and calls UpdateTargetVelocity,
 * which either advances an active dash or eases CurrentVelocity toward TargetVelocity. Callers
 * read CurrentVelocity and apply it themselves, except for a curve-driven dash, which writes the
 * Transform position directly. Dash state lives in private fields shared by both StartDash
 * overloads, UpdateDash and EndDash, with Time.time driving the cooldown and Time.deltaTime
 * driving progress and easing.
 */
using Core.Interfaces;
using UnityEngine;

namespace Core.Implementations
{
public class Movement : IMove
{
    public float Speed { get; private set; }
    public float RunSpeed { get; private set; }
    public float Acceleration { get; private set; }
    public float Deceleration { get; private set; }
    public bool IsMoving { get; private set; }
    public bool IsRunning { get; private set; }
    public Vector2 CurrentVelocity { get; private set; }
    public Vector2 TargetVelocity { get; private set; }
    public bool CanMove { get; private set; } = true;
    public bool IsDashing => _isDashing;
    public float DashDistance
    {
        get { return _dashDistance; }
        private set { _dashDistance = Mathf.Max(0, value); }
    }
    public float DashDuration
    {
        get { return _dashDuration; }
        // The 0.1 second floor keeps the distance / duration and timer / duration divisions from
        // dividing by zero.
        private set { _dashDuration = Mathf.Max(0.1f, value); }
    }
    public float DashCooldown
    {
        get { return _dashCooldown; }
        private set { _dashCooldown = Mathf.Max(0, value); }
    }
    public Vector2 DashDirection { get { return _dashDirection; } }

    private bool hasInput;
    private Vector2 _currentDirection = Vector2.zero;
    private bool _isDashing = false;
    private Vector2 _dashDirection;
    private float _dashTimer = 0f;
    private float _dashDistance = 5f;
    private float _dashDuration = 0.2f;
    private float _dashCooldown = 1f;
    /// <summary>
    /// Negative infinity lets the first dash pass the cooldown check at any Time.time.
    /// </summary>
    private float _lastDashTime = float.NegativeInfinity;
    private float _dashSpeed;
    private AnimationCurve _dashCurve;
    private Vector2 _dashStartPosition;
    private Vector2 _dashEndPosition;
    private bool _dashHasPath;
    private float _dashStartTime;

    /// <summary>
    /// Every value passes through the clamping setters, and a null curve is replaced with the
    /// default ease-out curve.
    /// </summary>
    public Movement(float speed, float runSpeed = 5f, float acceleration = 10f, float deceleration = 15f,
                   float dashDistance = 5f, float dashDuration = 0.2f, float dashCooldown = 1f,
                   AnimationCurve dashCurve = null)
    {
        SetSpeed(speed);
        SetRunSpeed(runSpeed);
        SetAcceleration(acceleration);
        SetDeceleration(deceleration);
        SetDashParameters(dashDistance, dashDuration, dashCooldown);
        SetDashCurve(dashCurve ?? CreateDefaultDashCurve());
    }
    public void Move(Vector2 direction, bool run = false)
    {
        _currentDirection = direction;
        hasInput = direction.magnitude > 0.1f;

        // Only set running when moving horizontally
        IsRunning = run && hasInput;
        // This overrides the assignment above: running needs the run button plus horizontal input
        // above 0.1, so (0, 1) with run held moves upward at Speed, not RunSpeed.
        if (run && Mathf.Abs(direction.x) > 0.1f)
        {
            // Only run when moving horizontally
            IsRunning = true;
        }
        else
        {
            IsRunning = false;
        }

        UpdateTargetVelocity();
    }

    /// <summary>
    /// The Transform is used only by a dash started with one. Move calls this without it, so a path
    /// dash advances only when the owner calls this with its Transform.
    /// </summary>
    public void UpdateTargetVelocity(Transform transform = null)
    {
        // Handle dash movement first
        if (_isDashing)
        {
            UpdateDash(transform);
            return;
        }

        // Skip normal movement if cannot move
        if (!CanMove)
        {
            // Stop clears intent and flags but not CurrentVelocity, and this branch returns before
            // the easing step, so the last velocity is kept while movement is disabled.
            if (IsMoving)
            {
                Stop();
            }
            return;
        }

        // Normal movement update (only if CanMove is true)
        Vector2 normalizedDirection = _currentDirection;
        // Only inputs longer than 1 are normalized, so analog input of length 0.5 gives half
        // speed.
        if (_currentDirection.magnitude > 1f)
        {
            normalizedDirection = _currentDirection.normalized;
        }

        float currentSpeed = IsRunning ? RunSpeed : Speed;
        TargetVelocity = normalizedDirection * currentSpeed;

        // Stop if no input
        if (normalizedDirection.magnitude < 0.1f)
        {
            TargetVelocity = Vector2.zero;
            IsRunning = false;
        }

        // Apply acceleration or deceleration
        float rate = TargetVelocity.magnitude > 0 ? Acceleration : Deceleration;
        // The easing depends on frame rate: with Acceleration 10 and deltaTime 0.016 the factor is
        // 0.16, so velocity closes 16% of the gap each frame. Lerp caps the factor at 1, so a long
        // frame snaps straight to the target.
        CurrentVelocity = Vector2.Lerp(CurrentVelocity, TargetVelocity, rate * Time.deltaTime);

        IsMoving = hasInput;
        // IsMoving follows only horizontal velocity above 0.01, overriding the input-based value.
        // Vertical-only motion reports not moving, while sliding to a stop still counts as moving.
        if (Mathf.Abs(CurrentVelocity.x) > 0.01f)
        {
            IsMoving = true;
        }
        else
        {
            IsMoving = false;
        }
    }

    public void Stop()
    {
        _currentDirection = Vector2.zero;
        TargetVelocity = Vector2.zero;
        IsRunning = false;
        IsMoving = false;
    }

    #region Setters
    public void SetSpeed(float speed)
    {
        if (speed < 0)
        {
            Speed = 0;
            return;
        }
        Speed = speed;
    }

    public void SetRunSpeed(float runSpeed)
    {
        if (runSpeed < 0)
        {
            RunSpeed = 0;
            return;
        }
        RunSpeed = runSpeed;
    }

    /// <summary>
    /// The 0.1 floor keeps the easing factor positive, so velocity always converges toward the
    /// target.
    /// </summary>
    public void SetAcceleration(float acceleration)
    {
        if (acceleration < 0.1f)
        {
            Acceleration = 0.1f;
            return;
        }
        Acceleration = acceleration;
    }

    public void SetDeceleration(float deceleration)
    {
        if (deceleration < 0.1f)
        {
            Deceleration = 0.1f;
            return;
        }
        Deceleration = deceleration;
    }

    /// <summary>
    /// Disabling does not cancel a dash in progress, because UpdateTargetVelocity advances dashes
    /// before it checks CanMove.
    /// </summary>
    public void SetCanMove(bool value)
    {
        if (CanMove == value) return;

        if (value)
        {
            CanMove = true;
            return;
        }

        // When setting CanMove to false, stop movement
        CanMove = false;
        if (IsMoving)
        {
            Stop();
        }
    }

    /// <summary>
    /// A one-argument call binds to this overload. It sets an immediate velocity of distance /
    /// duration, e.g. 5 / 0.2 = 25 units per second, and leaves _dashHasPath false so UpdateDash
    /// uses the fixed-velocity branch.
    /// </summary>
    public void StartDash(Vector2 direction)
    {
        if (!CanDash())
        {
            return;
        }
        Debug.Log($"[Movement] Starting dash. Current state - IsDashing: {_isDashing}, Timer: {_dashTimer}");
        
        // Near-zero input dashes to the right.
        Vector2 dashDir = direction.magnitude > 0.1f ? direction.normalized : Vector2.right;

        _isDashing = true;
        _dashDirection = dashDir;
        _dashTimer = 0f;
        _lastDashTime = Time.time;
        _dashSpeed = _dashDistance / _dashDuration;
        _dashHasPath = false;

        // Stop normal movement while dashing
        _currentDirection = Vector2.zero;
        IsMoving = false;
        IsRunning = false;
        
        // Set initial dash velocity
        CurrentVelocity = _dashDirection * _dashSpeed;
        TargetVelocity = CurrentVelocity;

        Debug.Log($"[Movement] Dash started - Direction: {dashDir}, Speed: {_dashSpeed}, Duration: {_dashDuration}");
    }

    void UpdateDash(Transform transform = null)
    {
        if (!_isDashing) return;

        // At 60 frames per second a 0.2 second dash lasts about 12 calls.
        _dashTimer += Time.deltaTime;
        float progress = Mathf.Clamp01(_dashTimer / _dashDuration);
        
        // The curve path runs only for a dash whose start and end positions were recorded by the
        // Transform overload of StartDash.
        if (transform != null && _dashHasPath && _dashCurve != null)
        {
            // Use animation curve for the dash
            float curveValue = _dashCurve.Evaluate(progress);
            // The curve maps time progress to a fraction of the distance; with the default curve
            // the dash is 80% of the way along at half time.
            Vector2 targetPosition = Vector2.Lerp(_dashStartPosition, _dashEndPosition, curveValue);
            
            // Update velocity based on position change
            CurrentVelocity = (targetPosition - (Vector2)transform.position) / Time.deltaTime;
            
            // Update actual position
            transform.position = targetPosition;
        }
        else
        {
            // Fallback to velocity-based dash
            CurrentVelocity = _dashDirection * (_dashDistance / _dashDuration);
        }

        // The dash ends in the same call in which the timer reaches the duration, so
        // GetDashProgress reads below 1 while a dash is active.
        if (_dashTimer >= _dashDuration)
        {
            EndDash();
        }
    }

    void EndDash()
    {
        Debug.Log($"[Movement] Ending dash. Timer was: {_dashTimer}/{_dashDuration}");

        _isDashing = false;
        _dashTimer = 0f;
        CurrentVelocity = Vector2.zero;
        TargetVelocity = Vector2.zero;

        Debug.Log("[Movement] Dash ended");
    }

    public bool CanDash()
    {
        // Example: a dash started at Time.time 3 with cooldown 1 allows the next dash at 4.
        // CanDash is also false during the dash itself.
        return !_isDashing && Time.time >= _lastDashTime + _dashCooldown;
    }

    public void ResetDash()
    {
        _isDashing = false;
        _dashTimer = 0f;
        _lastDashTime = float.NegativeInfinity;
    }

    public void SetDashParameters(float distance, float duration, float cooldown)
    {
        DashDistance = distance;
        DashDuration = duration;
        DashCooldown = cooldown;
    }

    public float GetDashCooldownRemaining()
    {
        if (CanDash()) return 0f;
        // In that example this returns 0.6 at time 3.4. During a dash whose cooldown has already
        // elapsed it returns 0 even though CanDash is false.
        return Mathf.Max(0, (_lastDashTime + _dashCooldown) - Time.time);
    }

    public float GetDashProgress()
    {
        if (!_isDashing) return 0f;
        return _dashTimer / _dashDuration;
    }

    AnimationCurve CreateDefaultDashCurve()
    {
        // Create an ease-out curve that starts fast and slows down
        return new AnimationCurve(
            new Keyframe(0f, 0f, 2f, 2f),      // Steep start
            new Keyframe(0.5f, 0.8f, 1f, 1f),   // Standard middle
            new Keyframe(1f, 1f, 0.5f, 0.5f)    // Gentle end
        );
    }

    /// <summary>
    /// Unlike the other overload, this one leaves CurrentVelocity untouched until the first
    /// UpdateDash. With a Transform it fixes start and end points DashDistance apart, enabling the
    /// curve path; without one, UpdateDash uses the fixed-velocity branch.
    /// </summary>
    public void StartDash(Vector2 direction, Transform transform = null)
    {
        if (!CanDash())
        {
            return;
        }

        Debug.Log($"[Movement] Starting smooth dash. Current state - IsDashing: {_isDashing}");

        Vector2 dashDir = direction.magnitude > 0.1f ? direction.normalized : Vector2.right;

        _isDashing = true;
        _dashDirection = dashDir;
        _dashTimer = 0f;
        _lastDashTime = Time.time;
        _dashStartTime = Time.time;
        _dashHasPath = transform != null;

        if (transform != null)
        {
            _dashStartPosition = transform.position;
            _dashEndPosition = _dashStartPosition + dashDir * _dashDistance;
        }

        // Stop normal movement while dashing
        _currentDirection = Vector2.zero;
        IsMoving = false;
        IsRunning = false;

        Debug.Log($"[Movement] Dash started - Direction: {dashDir}, Distance: {_dashDistance}, Duration: {_dashDuration}");
    }

    public void SetDashCurve(AnimationCurve curve)
    {
        _dashCurve = curve ?? CreateDefaultDashCurve();
    }

    /// <summary>
    /// Uses the direction of the most recent dash, or zero before any dash.
    /// </summary>
    public Vector2 GetDashTargetPosition(Vector2 startPosition)
    {
        return startPosition + _dashDirection * _dashDistance;
    }
    #endregion

    /// <summary>
    /// Unlike Stop, this zeroes CurrentVelocity and also ends any dash, though EndDash leaves the
    /// cooldown running.
    /// </summary>
    public void StopImmediately()
    {
        if (_isDashing)
        {
            EndDash();
        }

        _currentDirection = Vector2.zero;
        CurrentVelocity = Vector2.zero;
        TargetVelocity = Vector2.zero;
        IsMoving = false;
        IsRunning = false;
    }
}
}
