/*
 * Moves the player character across a hex grid one cell at a time. Each frame, Update reads turn
 * input and advances a scalar distance from a reference point (the current cell's center plus a
 * turn offset) toward the next cell. It starts jumps on jump-type cells, and once that distance
 * passes the cell's end it either kills the player on an unreachable cell or switches to the next
 * cell. UpdatePosition then turns the distance into a world position, an arc height and a facing.
 * Whenever ChangeCurrentCell or ChangeDirection changes the cell, direction or offset,
 * UpdateDistancesToNextCell recomputes the distance thresholds that Update compares against. Boost
 * and Slow shift speedModifier, which scales speed and jump length and decays by one for each cell
 * reached.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class Character : MonoBehaviour
{
    [SerializeField] private Gameplay gameplay;
    [SerializeField] public FoxSounds foxSounds;
    [SerializeField] private int defaultJumpLength = 3;
    public float topMovingSpeed = 1;
    public float movingSpeed = 1;
    [SerializeField] private int boostSlowDuration = 4;
    [SerializeField] private float m_boostSlowPower = 0.15f;
    public float boostSlowPower { get { return m_boostSlowPower; } }
    [SerializeField] private GameObject tail;
    [SerializeField] private Vector2 startDirection;
    private Coroutine disableBoostCoroutine;
    public bool isTutorialSlowActive;
    public float tutorialSpeedMP = 1;
    /// <summary>
    /// Positive after Boost, negative after Slow; it moves one unit toward zero for each cell
    /// reached and also lengthens or shortens jumps.
    /// </summary>
    public float speedModifier;
    [SerializeField] private float sinkSpeed = 1;
    [SerializeField] private float sinkMaxDepth = -1;
    [SerializeField] private float characterHeight = 1;
    /// <summary>
    /// Vertical offset added to the character height, kept between sinkMaxDepth and zero.
    /// </summary>
    private float sinkHeightDelta = 0;
    private bool isInMovementJump = false;
    public bool isInTeleport = false;
    private float time;
    private float angle;
    /// <summary>
    /// Turns that could not be applied at once, applied one per reached cell in the order they were
    /// pressed.
    /// </summary>
    private List<Turn> nextDirections = new List<Turn>();
    private Gamelogic.Grids.FlatHexPoint currentDirection;
    public Gamelogic.Grids.FlatHexPoint currentCellPoint;
    private Vector3 jumpDirectionVector;
    public Vector3 movingDirectionVector;
    private Vector3 currentCellPositionOffset;
    /// <summary>
    /// Point that currentDistance is measured from: the cell center, shifted by the offset stored
    /// at the last mid-cell turn.
    /// </summary>
    private Vector3 lastCellPosition { get { return gameplay.field.Grid[currentCellPoint].transform.position + currentCellPositionOffset; } }
    private Gamelogic.Grids.FlatHexPoint nextCellPoint;
    private GameObject shadow;
    /// <summary>
    /// Distance travelled from lastCellPosition toward the next cell. Any overshoot past a cell is
    /// carried into the next one.
    /// </summary>
    private float currentDistance;
    /// <summary>
    /// Once currentDistance passes this value plus 0.1 without a jump, the next cell is checked for
    /// reachability.
    /// </summary>
    private float distanceToCellEnd;
    private float distanceToNextCell;
    /// <summary>
    /// Allows only one immediate turn per cell. ChangeCurrentCell sets it and ChangeDirection
    /// clears it.
    /// </summary>
    private bool isFastTurnAvailable;
    private bool isJumping;
    private bool isShiftJump;
    private bool isSlowJump;
    public bool isFinished = false;
    public ReviveState reviveCount = ReviveState.NoRevive;
    public float lastReviveTime = 0f;
    public int LastReviveDrops = 0;
    public Gamelogic.Grids.FlatHexPoint lastRevivePoint;
    public Vector2 lastReviveDirection;
    public Gamelogic.Grids.FlatHexPoint jumpStartPoint;
    public int jumpLength;
    public int jumpShiftLength;
    public bool isInputEnabled = true;
    [SerializeField] private ParticleSystem skrPS;
    [SerializeField] public GameObject jumpPS;
    [SerializeField] public GameObject bonusPS;
    [SerializeField] private GameObject boostPickupPS;
    [SerializeField] private GameObject boostPS;
    [SerializeField] private GameObject saveCheckpointPS;
    [SerializeField] private GameObject teleportStart;
    [SerializeField] private GameObject teleportEnd;
    /// <summary>
    /// Pre-creates pooled instances of the effects spawned later by Boost, InstantiateRevivePS and
    /// InstantiateBonusPS.
    /// </summary>
    public void Awake()
    {
        if (boostPickupPS)
            PoolManager.WarmPool(boostPickupPS, 5);
        if (saveCheckpointPS)
            PoolManager.WarmPool(saveCheckpointPS, 2);
        if (bonusPS)
            PoolManager.WarmPool(bonusPS, 10);
    }
    private void Start()
    {
        if (transform.FindChild("Shadow") != null)
            shadow = transform.FindChild("Shadow").gameObject;
        nextDirections.Clear();
        isInputEnabled = true;
        // Reached with the offset still at its previous value. Start clears it and recomputes the
        // distances further down.
        ChangeCurrentCell(gameplay.field.StartCellPoint);
        Gamelogic.Grids.FlatHexPoint dir = new Gamelogic.Grids.FlatHexPoint((int)startDirection.x, (int)startDirection.y);
        nextCellPoint = gameplay.field.StartCellPoint.MoveBy(dir);
        
        currentDirection = dir;

        // Replaces any inspector values for both speeds. UpdatePosition resets movingSpeed to
        // topMovingSpeed whenever the character is neither jumping nor teleporting.
        topMovingSpeed = 4.667f;
        movingSpeed = 4.667f;

        UpdatePosition();
        tutorialSpeedMP = 1.0f;
        isTutorialSlowActive = false;

        currentDistance = 0;
        distanceToCellEnd = 0;
        distanceToNextCell = 0;
        currentCellPositionOffset = new Vector3(0, 0, 0);
        UpdateDistancesToNextCell();

        // Yaw in degrees from the travel direction; for example, moving along +Z gives
        // atan2(0,1)=0, so the camera arm is set to 180.
        float angle = 180 + Mathf.Rad2Deg * Mathf.Atan2(movingDirectionVector.x, movingDirectionVector.z);
        gameplay.playerCamera.ResetArmYaw(angle);

        isShiftJump = false;
    }
    /// <summary>
    /// Puts the character back on the last recorded checkpoint cell, facing the recorded direction.
    /// Unlike Restart, it leaves reviveCount unchanged.
    /// </summary>
    public void Revive() {        
        isInputEnabled = true;
        isInMovementJump = false;
        isJumping = false;
        speedModifier = 0;
        movingSpeed = topMovingSpeed;
        isJumping = false;
        var anim = gameObject.GetComponentInChildren<Animator>();
        // Rebind resets the animator so a jump or death pose does not carry over.
        anim.Rebind();

        nextDirections.Clear();
        isInputEnabled = true;
        ChangeCurrentCell(lastRevivePoint);
        Gamelogic.Grids.FlatHexPoint dir = new Gamelogic.Grids.FlatHexPoint((int)lastReviveDirection.x, (int)lastReviveDirection.y);
        nextCellPoint = lastRevivePoint.MoveBy(dir);

        currentDirection = dir;

        topMovingSpeed = 4.667f;
        movingSpeed = 4.667f;

        UpdatePosition();
        tutorialSpeedMP = 1.0f;
        isTutorialSlowActive = false;

        currentDistance = 0;
        distanceToCellEnd = 0;
        distanceToNextCell = 0;
        currentCellPositionOffset = new Vector3(0, 0, 0);
        UpdateDistancesToNextCell();

        float angle = 180 + Mathf.Rad2Deg * Mathf.Atan2(movingDirectionVector.x, movingDirectionVector.z);
        gameplay.playerCamera.ResetArmYaw(angle);

        isShiftJump = false;
    }
    /// <summary>
    /// Clears the checkpoint state, then reruns Start, which places the character on the field's
    /// start cell.
    /// </summary>
    public void Restart()
    {
        reviveCount = ReviveState.NoRevive;
        isInputEnabled = true;
        isInMovementJump = false;
        isJumping = false;
        speedModifier = 0;
        movingSpeed = topMovingSpeed;
        isJumping = false;
        var anim = gameObject.GetComponentInChildren<Animator>();
        anim.Rebind();
        Start();
    }
    public bool IsJumping()
    {
        return isJumping;
    }
    private void Update() {    
        if (gameplay.IsGamePaused()) {
            // Freezes animation while paused and skips all movement, so no distance builds up
            // during the pause.
            gameObject.GetComponentInChildren<Animator>().enabled = false;
            return;
        }
        else
            gameObject.GetComponentInChildren<Animator>().enabled = true;

        // The turn flags act as one-frame triggers: they are cleared every frame and set again
        // only by ChangeDirection.
        GetComponentInChildren<Animator>().SetBool("turnR", false);
        GetComponentInChildren<Animator>().SetBool("turnL", false);

        if (gameplay.firstFrame) {
            gameplay.firstFrame = false;
            return;
        }
        if (isInputEnabled)
            UpdateInput();

        // Speed grows with speedModifier and with progress through the cell. For example, with
        // power 0.15, modifier 4 and halfway through the cell: 1 + 0.15 * 4.5 = 1.675.
        float velocity = 1.0f + boostSlowPower * (speedModifier + currentDistance / distanceToNextCell);
        velocity *= tutorialSpeedMP;
        currentDistance += movingSpeed * velocity * Time.deltaTime;
        // On a moving cell the character dies after 1.8 units of travel unless it is jumping.
        if (gameplay.field[currentCellPoint].HasFeature<MovingCell>() && currentDistance >= 1.8f && !isInMovementJump && !isJumping) {
            gameplay.Die();
            if (boostPS)
            {
                boostPS.GetComponent<ParticleTrailEmitter>().isActive = false;
                boostPS.transform.parent = null;
                Destroy(boostPS);
                boostPS = null;
            }
        }
        // jump
        if (!isJumping && currentDistance >= FieldBehavior.HexagonRadius) {
            // Jumps start once the character is one hexagon radius past the reference point. The
            // slide animation and ice sound follow whether the current cell is slippery.
            var currentCell = gameplay.field[currentCellPoint];
            if (currentCell.HasFeature<SlipperyCell>())
            {
                GetComponentInChildren<Animator>().SetBool("isSlide", true);
                foxSounds.IceStart();
            }
            else
            {
                GetComponentInChildren<Animator>().SetBool("isSlide", false);
                foxSounds.IceStop();
            }

            if (currentCell.HasFeature<JumpCell>()) {
                foxSounds.Jump();
                BaseGameManager<LevelGameManager>.GetInstance().GCJump();
                var jumpCell = currentCell.GetComponent<JumpCell>();
                isSlowJump = jumpCell.slowJump;
                isJumping = true;
                isShiftJump = false;
                if (skrPS != null)
                    skrPS.Pause();
                jumpStartPoint = currentCellPoint;                
                // A nonzero modifier is pushed one further from zero. Example with
                // boostSlowDuration 4: modifier 1 gives 2/4 = 0.5, nudged to 0.51, rounded to 1,
                // so jumpLength is 3+1 = 4. Modifier 0 keeps the default length.
                float jumpModifier = speedModifier != 0 ? speedModifier + 1 : speedModifier;
                float jPower = jumpModifier / boostSlowDuration;
                // The 0.01 nudge away from zero stops RoundToInt's round-half-to-even from turning
                // values such as 0.5 into 0.
                jumpLength = defaultJumpLength + Mathf.RoundToInt(jPower + 0.01f * Mathf.Sign(jPower));
                nextCellPoint = jumpStartPoint.MoveBy(currentDirection * jumpLength);
                jumpDirectionVector = gameplay.field.Grid[jumpStartPoint].transform.localPosition-
                    gameplay.field.Grid[nextCellPoint].transform.localPosition;
                jumpDirectionVector.y = 0;
                distanceToNextCell = jumpDirectionVector.magnitude - FieldBehavior.HexagonRadius;
                UpdateDistancesToNextCell();
            } else if (currentCell.HasFeature<MovingJumpCell>()) {
                foxSounds.Jump();
                BaseGameManager<LevelGameManager>.GetInstance().GCJump();
                isInMovementJump = true;
                isJumping = true;
                isShiftJump = false;
                if (skrPS != null)
                    skrPS.Pause();
                jumpStartPoint = currentCellPoint;
                
                float jumpModifier = speedModifier != 0 ? speedModifier + 1 : speedModifier;
                float jPower = jumpModifier / boostSlowDuration;
                jumpLength = defaultJumpLength + Mathf.RoundToInt(jPower + 0.01f * Mathf.Sign(jPower));

                // The jump vector is measured between the fixed point p and the point jumpLength
                // steps from it, so only its direction and length are used, not where it lies.
                Gamelogic.Grids.FlatHexPoint p = new Gamelogic.Grids.FlatHexPoint(18, 8);
                var np = p.MoveBy(currentDirection * jumpLength);

                jumpDirectionVector = gameplay.field.Grid[p].transform.localPosition -
                    gameplay.field.Grid[np].transform.localPosition;

                jumpDirectionVector.y = 0;

                var jumpDirectionVecNormalized = jumpDirectionVector;
                jumpDirectionVecNormalized.Normalize();

                // The vector points from the target back toward the start. It is shortened by one
                // radius, and the start position is moved one radius toward the target.
                jumpDirectionVector = jumpDirectionVector - jumpDirectionVecNormalized * FieldBehavior.HexagonRadius;                

                Vector3 jumpStartPos = gameplay.field.Grid[jumpStartPoint].transform.localPosition-
                    jumpDirectionVecNormalized* FieldBehavior.HexagonRadius;

                // The current cell's own motion, if any, is passed on so the landing search can
                // allow for it.
                Vector3 deltaMovementOfCurrentCell = new Vector3();
                if (currentCell.HasFeature<MovingCell>())
                    deltaMovementOfCurrentCell = currentCell.GetComponent<MovingCell>().RealMovingDirection;

                jumpStartPos.y = 0;

                distanceToNextCell = jumpDirectionVector.magnitude;

                // Time the jump would take at the current velocity. The landing search uses it,
                // and the speed is rescaled below so the real path takes the same time.
                float time = distanceToNextCell / (movingSpeed * velocity);

                // FindPointAtPosition returns the landing cell and rewrites jumpDirectionVector
                // through the ref parameter.
                nextCellPoint = gameplay.field.FindPointAtPosition(jumpStartPos, ref jumpDirectionVector, time, deltaMovementOfCurrentCell);

                // A nonzero result becomes the jump path. A zero result cancels the movement jump
                // and falls back to the fixed-length distance.
                if (jumpDirectionVector.magnitude != 0)
                {
                    distanceToNextCell = jumpDirectionVector.magnitude + FieldBehavior.HexagonRadius;
                    distanceToCellEnd = distanceToNextCell / 2;
                    movingSpeed = jumpDirectionVector.magnitude / time;
                }
                else
                {
                    isInMovementJump = false;
                    var sp = gameplay.field.Grid[p].transform.localPosition - 
                        gameplay.field.Grid[np].transform.localPosition;
                    distanceToNextCell = sp.magnitude;
                    distanceToCellEnd = distanceToNextCell / 2;
                }
            } else if (currentCell.HasFeature<ShiftGravityCell>()) {
                foxSounds.Jump();
                BaseGameManager<LevelGameManager>.GetInstance().GCJump();
                // Gravity-shift jumps use jumpShiftLength and stay flat, because UpdatePosition
                // gives shift jumps zero arc height.
                isSlowJump = true;
                isShiftJump = true;
                isJumping = true;
                if (skrPS != null)
                    skrPS.Pause();
                jumpStartPoint = currentCellPoint;
                float jumpModifier = speedModifier != 0 ? speedModifier + 1 : speedModifier;
                float jPower = jumpModifier / boostSlowDuration;
                jumpLength = jumpShiftLength + Mathf.RoundToInt(jPower + 0.01f * Mathf.Sign(jPower));
                nextCellPoint = jumpStartPoint.MoveBy(currentDirection * jumpLength);
                jumpDirectionVector = gameplay.field.Grid[jumpStartPoint].transform.localPosition -
                    gameplay.field.Grid[nextCellPoint].transform.localPosition;
                jumpDirectionVector.y = 0;
                distanceToNextCell = jumpDirectionVector.magnitude - FieldBehavior.HexagonRadius;
                UpdateDistancesToNextCell();
            }
        }

        if (isJumping)
        {
            GetComponentInChildren<Animator>().SetBool("isJump", true);
            // Animation playback scales with speed and shrinks for longer jumps. At movingSpeed 7
            // and jumpLength 3 it is exactly 1; at 4.667 it is about 0.48.
            GetComponentInChildren<Animator>().speed =
                Mathf.Pow(movingSpeed / 7f, 1.8f) * Mathf.Pow(3f / jumpLength, 1.5f);
            if (shadow)
                shadow.SetActive(false);
        }
        else
        {
            if (shadow)
                shadow.SetActive(true);
        }

        // Walking checks the next cell a little past the cell end, and jumping checks it on
        // landing. The && binds tighter than the ||, so each mode has its own threshold.
        if (!isJumping && currentDistance > distanceToCellEnd + 0.1f || isJumping && currentDistance >= distanceToNextCell) {
            // On level 0, when the next cell is a hole, the character turns itself toward the path
            // spline. It compares its local X axis with the spline's, and a yaw above 180 degrees
            // picks a left turn.
            if (gameplay.levelID == 0 && gameplay.field[GetNextCellPoint()].HasFeature<HoleCell>()) {
                var tr = gameplay.pathSpline.GetClosestPoint(this.gameObject.transform.position, 5);
                var newOri = gameplay.pathSpline.GetOrientationOnSpline(tr);

                Vector3 side = new Vector3(1, 0, 0);
                Vector3 tagSide = this.gameObject.transform.rotation * side;
                Vector3 augSide = newOri * side;

                var rot = Quaternion.FromToRotation(tagSide, augSide);
                var euler1 = rot.eulerAngles;
                float diff5 = euler1.y;

                if (diff5 > 180)
                    ChangeDirection(Turn.Left);
                else
                    ChangeDirection(Turn.Right);
            }

            // get to new cell
            HexCell cell = gameplay.field[currentCellPoint];
            if (cell.HasFeature<SwampCell>()) {
                // Sinking builds up for each frame spent in this branch on a swamp tile, down to
                // sinkMaxDepth, and it resets to zero as soon as the tile is not a swamp.
                sinkHeightDelta = Mathf.Max(sinkHeightDelta - sinkSpeed * Time.deltaTime, sinkMaxDepth);
            }
            else {
                sinkHeightDelta = 0;
            }

            // Reads the target again, since the hole auto-turn above may have changed the
            // direction.
            nextCellPoint = GetNextCellPoint();

            var isCellReachable = IsCellReachable(nextCellPoint);

            // Death happens here, a little before the next cell would be entered, so the character
            // never steps onto an unreachable cell.
            if (!isCellReachable) {
                gameplay.Die();
                if (boostPS)
                {
                    boostPS.GetComponent<ParticleTrailEmitter>().isActive = false;
                    boostPS.transform.parent = null;
                    Destroy(boostPS);
                    boostPS = null;
                }
            }
            else if (currentDistance >= distanceToNextCell) {
                BaseGameManager<LevelGameManager>.GetInstance().GCStep();
                ChangeCurrentCell(nextCellPoint);

                cell = gameplay.field[currentCellPoint];
                cell.CellReached(gameplay);

                // At this point nextCellPoint equals the cell just entered. Its checkpoint data,
                // together with the level time and gold, is what Revive later restores.
                if (gameplay.field[nextCellPoint].HasFeature<ReviveCell>())
                {
                    lastReviveDirection = gameplay.field[nextCellPoint].GetComponent<ReviveCell>().direction;
                    lastRevivePoint = nextCellPoint;
                    lastReviveTime = gameplay.levelTime;
                    LastReviveDrops = gameplay.gold;
                    gameplay.Snapshot();
                    foxSounds.TaDam();
                    // Only NoRevive is upgraded, so any other state set elsewhere is kept.
                    if (reviveCount == ReviveState.NoRevive)
                        reviveCount = ReviveState.Revive;
                }

                if (gameplay.field[nextCellPoint].HasFeature<TeleportCell>())
                {
                    var teleport = gameplay.field[nextCellPoint].GetComponent<TeleportCell>();
                    var teleportTo = teleport.GetTeleportCell();
                    if (teleportTo != null)
                    {
                        foxSounds.Teleport();
                        isInTeleport = true;
                        // A teleport moves toward the target at six times the speed, with the
                        // renderer hidden. ChangeCurrentCell shows it again on arrival.
                        movingSpeed *= 6;
                        nextCellPoint = gameplay.field.Grid.WhereCell(c => c == teleportTo.GetComponent<Gamelogic.Grids.TileCell>()).First();
                        gameObject.GetComponentInChildren<Renderer>().enabled = false;
                        if (teleportStart)
                            Instantiate(teleportStart, transform.position, new Quaternion(0, 0, 0, 0));
                    }
                }

                // At most one queued turn is applied per cell. Slippery and rotate cells keep the
                // queue waiting until a later cell.
                if (nextDirections.Count() > 0 && !cell.HasFeature<SlipperyCell>() && !cell.HasFeature<RotateCell>()) {
                    Turn dir = nextDirections.First();
                    ChangeDirection(dir);
                    nextDirections.RemoveAt(0);
                }

                isInMovementJump = false;
                if (skrPS != null)
                    skrPS.Play();
                if (isJumping)
                {
                    foxSounds.Fall();
                }
                isJumping = false;
                GetComponentInChildren<Animator>().SetBool("isJump", false);
                GetComponentInChildren<Animator>().speed = 1;                
                isShiftJump = false;
                // The modifier moves one unit toward zero. If that crosses zero, it is clamped: 4
                // becomes 3, while 0.5 would become -0.5 and is set to 0.
                if (speedModifier != 0) {
                    int sign = (int)Mathf.Sign(speedModifier);
                    speedModifier -= sign;
                    if (sign != Mathf.Sign(speedModifier))
                        speedModifier = 0;
                }
                else {
                    // With no modifier left, the boost trail is removed after a delay. The null
                    // check prevents a second coroutine from starting.
                    if (boostPS != null && disableBoostCoroutine == null)
                    {
                        disableBoostCoroutine = StartCoroutine(StopBoostCoroutine());
                    }
                }
                UpdateDistancesToNextCell();

                // Progress and finish are checked only on cells where the character stands, not at
                // a jump's takeoff.
                if(!isJumping)
                {
                    UpdateProgress();

                    if (currentCellPoint == gameplay.field.FinishCellPoint) {
                        gameplay.Finish();
                    }
                }                
            }
        }
        UpdatePosition();
    }
    /// <summary>
    /// Attaches a boost trail only when none is attached. The false return tells the caller the
    /// object was not taken over.
    /// </summary>
    public bool SetBoostPS(ref GameObject inBoostPS) {
        if (boostPS != null)
            return false;
        boostPS = inBoostPS;
        boostPS.transform.parent = this.transform;
        boostPS.GetComponent<ParticleTrailEmitter>().CharacterMode = true;        
        boostPS.transform.localPosition = new Vector3(0, 0.4f, -0.5f);
        return true;
    }
    /// <summary>
    /// Touching an object named "FailTrigger" kills the player and detaches and destroys the trail,
    /// as other death paths do.
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.name == "FailTrigger") {
            gameplay.Die();
            if (boostPS)
            {
                boostPS.GetComponent<ParticleTrailEmitter>().isActive = false;
                boostPS.transform.parent = null;
                Destroy(boostPS);
                boostPS = null;
            }
        }
    }
    /// <summary>
    /// Places the character at lastCellPosition plus currentDistance along the travel direction,
    /// raised by the character height and any sinking.
    /// </summary>
    private void UpdatePosition() {
        movingDirectionVector = GetNextCellPosition() - lastCellPosition;
        // In a movement jump the travel direction comes from the jump vector turned -90 degrees
        // about Y instead of the line between cell centers.
        if (isInMovementJump)
        {
            movingDirectionVector = jumpDirectionVector;
            movingDirectionVector = Quaternion.Euler(0, -90, 0) * movingDirectionVector;
        }
        // When the next cell is unreachable, the character keeps a level course instead of sloping
        // toward a missing or blocked cell.
        if (!IsCellReachable(GetNextCellPoint())) {
            movingDirectionVector.y = 0;
        }
        movingDirectionVector.Normalize();
        Vector3 nextPosition = lastCellPosition + movingDirectionVector * currentDistance + 
            new Vector3(0, characterHeight + sinkHeightDelta, 0);
        gameObject.transform.position = nextPosition;

        if (isJumping) {
            Gamelogic.Grids.FlatHexPoint nextCellPoint =
                jumpStartPoint.MoveBy(currentDirection * jumpLength); 

            if (isInMovementJump)
                nextCellPoint = this.nextCellPoint;

            Gamelogic.Grids.Block nextFieldBlock = gameplay.field.Grid[nextCellPoint];
            HexCell nextCell = nextFieldBlock.gameObject.GetComponent<HexCell>();
            // Jump progress runs from 0 at takeoff, one radius past the start, to 1 on landing.
            float t = (currentDistance - FieldBehavior.HexagonRadius) / (distanceToNextCell - FieldBehavior.HexagonRadius);

            float tCellHeight = nextCell.transform.position.y;
            float sCellHeight = gameplay.field.Grid[jumpStartPoint].gameObject
                .GetComponent<HexCell>().transform.position.y;

            float yOffSet = jumpLength / 2f;
            float multiplier = 1;

            // Arc height peaks at half the jump length mid-jump, plus a linear blend toward the
            // target cell's height. Example: jumpLength 3, t 0.5 and equal heights give 1.5 above
            // the start height plus characterHeight.
            float height = isShiftJump ? 0 : Mathf.Sin(t * multiplier * Mathf.PI) * 
                yOffSet + (tCellHeight - sCellHeight) * t;
            float takeOffY = sCellHeight + characterHeight + height;
            
            var tr = gameObject.transform.position;
            gameObject.transform.position = new Vector3(tr.x, takeOffY, tr.z);
        }
        else
        {
            if(!isInTeleport)
                movingSpeed = topMovingSpeed;
        }

        if (movingDirectionVector.magnitude > 0.0)
        {
            // After LookRotation, the 180-degree turn about Y points the model's local -Z along
            // the travel direction.
            gameObject.transform.rotation = Quaternion.LookRotation(movingDirectionVector);
            gameObject.transform.Rotate(new Vector3(0, 180, 0));
        }
    }
    /// <summary>
    /// Enters a new cell and clears the turn offset, so the reference point becomes the new cell's
    /// center. It also allows one fast turn again.
    /// </summary>
    private void ChangeCurrentCell(Gamelogic.Grids.FlatHexPoint nextCell) {
        currentCellPoint = nextCell;

        Vector3 currentCellPosition = gameplay.field.Grid[currentCellPoint].transform.position;
        Vector3 nextCellPosition = gameplay.field.Grid[nextCell].transform.position;
        Vector3 dirToNextCell = nextCellPosition - lastCellPosition;
        dirToNextCell.Normalize();
        currentCellPositionOffset.Set(0, 0, 0);
        // Teleports and movement jumps restart the distance from zero and undo the teleport state:
        // speed is divided by 3, the renderer is shown and the end effect is spawned.
        if (isInMovementJump || isInTeleport) {            
            currentDistance = 0;
            distanceToNextCell = 0;
            isInTeleport = false;
            movingSpeed /= 3;
            gameObject.GetComponentInChildren<Renderer>().enabled = true;
            if (teleportEnd)
                Instantiate(teleportEnd, transform.position, new Quaternion(0, 0, 0, 0));
        }
        else {
            // Keeps the overshoot. For example, with distanceToNextCell 1.5 and currentDistance
            // 1.6, the new cell starts at 0.1.
            currentDistance = currentDistance - distanceToNextCell;
        }
        isFastTurnAvailable = true;
    }
    /// <summary>
    /// Turns in place mid-cell. The current position becomes the new reference point (offset from
    /// the cell center, with height ignored), and the distance restarts from zero.
    /// </summary>
    private void ChangeDirection(Turn newDirection) {
        Vector3 currentCellPosition = gameplay.field.Grid[currentCellPoint].transform.position;
        Vector3 nextCellPosition = GetNextCellPosition();
        Vector3 dirToNextCell = nextCellPosition - lastCellPosition;
        dirToNextCell.Normalize();
        currentCellPositionOffset = lastCellPosition + dirToNextCell * currentDistance - currentCellPosition;
        currentCellPositionOffset.y = 0;
        currentDistance = 0;
        switch (newDirection) {
            case Turn.Left:
                // Rotate300 is a 60-degree step opposite to Rotate60. The animator flags are set
                // as written: Turn.Left sets "turnR" and Turn.Right sets "turnL".
                currentDirection = currentDirection.Rotate300();
                GetComponentInChildren<Animator>().SetBool("turnR", true);
                break;
            case Turn.Right:
                currentDirection = currentDirection.Rotate60();
                GetComponentInChildren<Animator>().SetBool("turnL", true);
                break;
            case Turn.Right120:
                currentDirection = currentDirection.Rotate120();
                break;
            case Turn.Left120:
                currentDirection = currentDirection.Rotate240();
                break;
        }

        // Recomputed because the reference point and target both changed. Clearing the flag blocks
        // a second immediate turn on this cell.
        UpdateDistancesToNextCell();
        isFastTurnAvailable = false;
    }
    /// <summary>
    /// distanceToNextCell runs from the reference point to the next cell. distanceToCellEnd
    /// subtracts half the center-to-center distance: straight travel between centers 1.5 apart
    /// gives 1.5 and 0.75.
    /// </summary>
    private void UpdateDistancesToNextCell() {
        var nextCell = gameplay.field.Grid[currentCellPoint];
        var nextPosition = GetNextCellPosition();
        var isCellReachable = IsCellReachable(GetNextCellPoint());
        if (!isCellReachable) {
            // For an unreachable target, the height difference is left out of the half-cell
            // length.
            nextPosition.y = nextCell.transform.position.y;
        }
        var distance = (nextCell.transform.position - nextPosition).magnitude;
        // During a movement jump the distance set by the jump code is kept.
        if (!isInMovementJump)
            distanceToNextCell = (lastCellPosition - nextPosition).magnitude;
        distanceToCellEnd = distanceToNextCell - distance / 2;
    }
    /// <summary>
    /// Teleports accept any existing grid cell. Otherwise a cell needs NormalCell and, unless the
    /// character is jumping, must be active, have a level above -0.5, drop at most 1.1 levels and
    /// rise less than 0.55. From level 1, a level of 1.5 passes but 2 fails.
    /// </summary>
    private bool IsCellReachable(Gamelogic.Grids.FlatHexPoint cellPoint) {
        if (gameplay.field.Grid.Contains(cellPoint)) {
            Gamelogic.Grids.Block cell = gameplay.field.Grid[cellPoint];
            if (cell == null)
                return false;
            var hex = cell.gameObject.GetComponent<HexCell>();
            if (isInTeleport)
            {
                return true;
            }
               
            if (hex.HasFeature<NormalCell>() &&
                (isJumping || hex.cellLevel > -0.5f) &&
                (isJumping || gameplay.field[currentCellPoint].cellLevel - hex.cellLevel <= 1.1) &&
                (isJumping || hex.cellLevel - gameplay.field[currentCellPoint].cellLevel < 0.55f && hex.active)) {
                return true;
            }
        }
        return false;
    }
    private void DebugPoint(Vector3 position) {
        Gamelogic.Grids.Block prevCell = gameplay.field.Grid[currentCellPoint];        
        HexCell prevHexCell = prevCell.gameObject.GetComponent<HexCell>();
        GameObject test = Object.Instantiate(prevHexCell.bonusPrefab);
        test.name = "Test";
        test.transform.position = position;
        float scale = 0.1f;
        test.transform.localScale = new Vector3(scale, scale, scale);
    }
    public void InstantiateRevivePS(Vector3 pos)
    {
        if (saveCheckpointPS)
            PoolManager.SpawnObject(saveCheckpointPS, pos + new Vector3(0, 0.7f, 0), new Quaternion(0, 0, 0, 0));
    }
    public void InstantiateBonusPS(Vector3 pos)
    {
        if (bonusPS)
            PoolManager.SpawnObject(bonusPS, pos + new Vector3(0, 0.7f, 0), new Quaternion(0, 0, 0, 0));
    }
    /// <summary>
    /// Keyboard and touch both give one turn per frame; a later key or touch in the same frame
    /// overrides an earlier one. The left arrow and the left half of the screen both rotate by 60.
    /// </summary>
    private void UpdateInput() {
        var prevDir = currentDirection;
        var newDir = prevDir;

        Turn turn = Turn.NoTurn;

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            turn = Turn.Right;
            newDir = prevDir.Rotate60();
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            turn = Turn.Left;
            newDir = prevDir.Rotate300();
        }

        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began)
            {
                var screenSize = Screen.currentResolution;
                if (touch.position.x < (screenSize.width / 2))
                {
                    turn = Turn.Right;
                    newDir = prevDir.Rotate60();
                }                    
                else
                {
                    turn = Turn.Left;
                    newDir = prevDir.Rotate300();
                }
            }
        }

        if (turn != Turn.NoTurn)
        {
            // An immediate turn requires all of these: not jumping, before the cell end, no queued
            // turns, no earlier immediate turn on this cell, and a cell that is neither slippery
            // nor rotating. Otherwise the turn is queued for arrival at the next cell.
            if (!isJumping && isFastTurnAvailable && currentDistance < distanceToCellEnd &&
                nextDirections.Count == 0 && !gameplay.field[currentCellPoint].HasFeature<SlipperyCell>() && 
                !gameplay.field[currentCellPoint].HasFeature<RotateCell>())
                ChangeDirection(turn);
            else
                nextDirections.Add(turn);
        }
    }
    /// <summary>
    /// A jump targets jumpLength steps ahead, and walking targets one step. Movement jumps and
    /// teleports use the stored target instead.
    /// </summary>
    private Gamelogic.Grids.FlatHexPoint GetNextCellPoint() {
        int jump = isJumping ? jumpLength: 1;
        if (isInMovementJump || isInTeleport)
            return this.nextCellPoint;

        Gamelogic.Grids.FlatHexPoint nextCellPoint = currentCellPoint.MoveBy(currentDirection * jump);
        return nextCellPoint;        
    }
    /// <summary>
    /// Outside the grid, the next position is extrapolated by mirroring the previous cell through
    /// the current one at the current height. This needs the cell behind the character to exist.
    /// </summary>
    public Vector3 GetNextCellPosition() {
        Vector3 nextCellPosition;
        Gamelogic.Grids.FlatHexPoint nextCellPoint = GetNextCellPoint();
        if (gameplay.field.Grid.Contains(nextCellPoint))
            nextCellPosition = gameplay.field.Grid[nextCellPoint].transform.position;
        else {
            Vector3 currentCellPosition = gameplay.field.Grid[currentCellPoint].transform.position;
            Vector3 prevCellPosition = gameplay.field.Grid[currentCellPoint - currentDirection].transform.position;
            prevCellPosition.y = currentCellPosition.y;
            nextCellPosition = currentCellPosition + (currentCellPosition - prevCellPosition);
        }
        return nextCellPosition;
    }
    private void UpdateProgress() {
        int currentPercent = gameplay.GetLevelPercent();
    }
    public void TurnRight() {
        ChangeDirection(Turn.Left);
    }
    public void TurnLeft() {
        ChangeDirection(Turn.Right);
    }
    public void Rotate120()
    {
        ChangeDirection(Turn.Right120);
        foxSounds.Turn();
    }
    public void Rotate240()
    {
        ChangeDirection(Turn.Left120);
        foxSounds.Turn();
    }
    /// <summary>
    /// Cancels any pending trail removal so the trail stays while boosted. Each call adds
    /// boostSlowDuration to the modifier.
    /// </summary>
    public void Boost() {
        if (disableBoostCoroutine != null)
        {
            StopCoroutine(disableBoostCoroutine);
            disableBoostCoroutine = null;
        }
        foxSounds.Fast();
        if (boostPickupPS)
            PoolManager.SpawnObject(boostPickupPS, transform.position, new Quaternion(0, 0, 0, 0));
        speedModifier = speedModifier + boostSlowDuration;
    }
    /// <summary>
    /// The reduction shrinks as |speedModifier| nears topMovingSpeed. From 0 with duration 4 it
    /// subtracts 4, but from 4 it subtracts (int)(4 * 0.667 / 4.667) = 0.
    /// </summary>
    public void Slow() {
        foxSounds.Slow();
        speedModifier = speedModifier - (int)(boostSlowDuration * Mathf.Abs(topMovingSpeed - Mathf.Abs(speedModifier)) / topMovingSpeed);
    }
    /// <summary>
    /// Waits 0.8 seconds, then detaches, stops and destroys the trail. Clearing the handle lets a
    /// later zero-modifier cell start a new coroutine.
    /// </summary>
    private IEnumerator StopBoostCoroutine()
    {
        yield return new WaitForSeconds(0.8f);
        if (boostPS) {
            boostPS.GetComponent<ParticleTrailEmitter>().isActive = false;
            boostPS.transform.parent = null;
            Destroy(boostPS);
        }
        boostPS = null;
        disableBoostCoroutine = null;
    }
}
