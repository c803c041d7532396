/*
 * Each player taps their colored button to move their stepper up one lane and earn a point, while
 * the camera (this object) scrolls upward and speeds up every second. A fixed ring of MAX_LANES
 * lanes is reused: a lane that falls too far below the camera is moved above the others and gets
 * new pits, with pit chance rising per loop. Pits open and close on a timer, and touching an open
 * pit or the police collider destroys a stepper. The round ends once no stepper is left. OnAwake
 * builds buttons and lanes once, and OnNewRoundScheduled rebuilds steppers and resets lanes and
 * camera before OnRoundStarted starts motion.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class GameSteps : GameSameScreenMultiplayerScored
{
	public Collider2D prefabStepper;
	public SpriteRenderer prefabMoveButton;
	public float distanceBtwSteppers = 0.3f;
	private Collider2D [] steppers;
	private SpriteRenderer [] moveButtons;
	/// <summary>
	/// One x column per player, shared by that player's stepper and pits, so a pit can only hit its
	/// own player's stepper.
	/// </summary>
	private float [] stepperXPos;

	public AudioClip audioStepperDeath;

	public const int MAX_LANES = 20;
	public float loopLanesAtYDistFromCamera = 2f;
	public float yDistanceBtwLanes = 0.4f;

	private float [] laneYPos;
	public SpriteRenderer prefabLaneBorder;
	private SpriteRenderer [] bordersOfLanes;
	
	public Collider2D prefabPit;
	public Sprite spriteOpenPit;
	public Sprite spriteClosedPit;
	public float initialProbabilityOfPit = 0.3f;
	public float increaseProbabilityOfPitPerLane = 0.02f;
	public float finalProbabilityOfPit = 0.8f;
	public float secBtwPitTogglesState = 1;
	
	/// <summary>
	/// Indexed [lane][player]. The pits are created once and then shown or hidden, never destroyed.
	/// </summary>
	private Pit[][] pitsOnLanes;

	private float probabilityOfPit;

	public Collider2D police;

	private float cameraYSpeed = 0.1f;
	public float initialCameraYSpeed = 0.1f;
	public float accelerateCameraPerSec = 0.01f;
	/// <summary>
	/// Starts at 0, so the first interactable Update already accelerates.
	/// </summary>
	float timestapLastCameraAccelerated;


	protected override void OnAwake()
	{
		base.OnAwake();

		stepperXPos = new float[numPlayers];
		for (int player = 0; player < numPlayers; player++) {
			// Centers the columns on x = 0: with 3 players and 0.3 spacing the first is
			// -(2)*0.3*0.5 = -0.3, giving -0.3, 0 and 0.3.
			stepperXPos[player] = -(numPlayers-1) *distanceBtwSteppers*0.5f + distanceBtwSteppers *player;
		}

		CreateMoveButtons();
		CreateLanes();
	}

	void CreateMoveButtons() {
		moveButtons = new SpriteRenderer[numPlayers];
		Vector3 [] positions = CalculateMoveButtonsPositons();
		for (int player = 0; player < numPlayers; player++) {			
			moveButtons[player] = Instantiate(prefabMoveButton.gameObject, positions[player], prefabMoveButton.transform.localRotation).GetComponent<SpriteRenderer>();
			moveButtons[player].color = PlayersColors.GetColorOfPlayerWithAlpha(player, prefabMoveButton.color.a);
			moveButtons[player].transform.parent = transform;
		}
	}

	/// <summary>
	/// Only 1 to 6 players have layouts; any other count logs an error and leaves every position at
	/// the zero vector. Buttons with y = 1.3 sit at the top edge.
	/// </summary>
	Vector3[] CalculateMoveButtonsPositons() {
		Vector3 [] positions = new Vector3[numPlayers];
		if (numPlayers == 1) {	// 1 p
			positions[0] = new Vector3( 0, -1.3f, 1);
		}
		else if (numPlayers == 2) {	// 2p
			positions[0] = new Vector3( -0.9f, -1.3f, 1);
			positions[1] = new Vector3(  0.9f, -1.3f, 1);
		}
		else if (numPlayers == 3) {	// 3p
			positions[0] = new Vector3( -0.9f, -1.3f, 1);
			positions[1] = new Vector3(  0.9f,  1.3f, 1);
			positions[2] = new Vector3(  0.9f, -1.3f, 1);
		}
		else if (numPlayers == 4){	// 4p
			positions[0] = new Vector3( -0.9f, -1.3f, 1);
			positions[1] = new Vector3( -0.9f,  1.3f, 1);
			positions[2] = new Vector3(  0.9f, -1.3f, 1);
			positions[3] = new Vector3(  0.9f,  1.3f, 1);
		}
		else if (numPlayers == 5) {	// 5p
			positions[0] = new Vector3( -0.9f, -1.3f, 1);
			positions[1] = new Vector3( -0.9f,  1.3f, 1);
			positions[2] = new Vector3(  0	 , -1.3f, 1);
			positions[3] = new Vector3(  0.9f,  1.3f, 1);
			positions[4] = new Vector3(  0.9f, -1.3f, 1);
		}
		else if (numPlayers == 6) { // 6p
			positions[0] = new Vector3( -0.9f, -1.3f, 1);
			positions[1] = new Vector3( -0.9f,  1.3f, 1);
			positions[2] = new Vector3( -0.3f, -1.3f, 1);
			positions[3] = new Vector3(  0.3f, -1.3f, 1);
			positions[4] = new Vector3(  0.9f, -1.3f, 1);
			positions[5] = new Vector3(  0.9f, +1.3f, 1);
		}
		else {
			Debug.LogError("Unexpected number of players: " + numPlayers);
		}

		return positions;
	}

	void ShowAllMoveButtons() {
		foreach (SpriteRenderer moveButton in moveButtons) {
			moveButton.gameObject.SetActive(true);
		}
	}

	void CreateSteppers() {
		// Clears the previous round's steppers first. Each new stepper gets a Stepper component
		// that reports its trigger entries back to this game.
		Unity3dUtils.DestroyAndNullifyArray(ref steppers);
		steppers = new Collider2D[numPlayers];
		for (int player = 0; player < numPlayers; player++) {			
			Vector3 stepperPosition = new Vector3(stepperXPos[player], 0f, 0f);
			GameObject stepper = Instantiate(prefabStepper.gameObject, stepperPosition, prefabStepper.transform.localRotation);
			stepper.GetComponent<SpriteRenderer>().color = PlayersColors.GetColorOfPlayerWithAlpha(player, prefabStepper.GetComponent<SpriteRenderer>().color.a);
			stepper.AddComponent<Steppers.Stepper>().BindToGame(this);
			steppers[player] = stepper.GetComponent(typeof(Collider2D)) as Collider2D;
		}
	}

	protected override void OnNewRoundScheduled()
	{
		// Steppers are rebuilt and buttons reshown because KillStepper destroyed and hid them. The
		// camera is held still until OnRoundStarted.
		CreateSteppers();
		ResetLanes();
		ResetCameraSpeedAndPos();
		StopCameraMovement();
		ShowAllMoveButtons();
	}

	protected override void OnRoundStarted()
	{
		ResumeCameraMovement();
	}

	protected override void OnRoundEnded()
	{
		StopCameraMovement();
	}

	protected override void HandleOnTouchDownEvent(Vector3 tapPos)
	{
		// Only the frontmost sprite under the tap counts, so taps anywhere except a move button do
		// nothing.
		SpriteRenderer tappedSprite = GFXUtils.GetFrontmostSpriteAtTapPos(GetComponent<Camera>(), tapPos);

		for (int player = 0; player < numPlayers; player++) {
			if (moveButtons[player] == tappedSprite) {
				MoveStepperForPlayer(player);
				break;
			}
		}
	}

	void MoveStepperForPlayer(int player) {
		// A dead player's slot is null, so their taps are ignored.
		if (null != steppers[player] && !HasStepperReachedLastLane(player)) {
			steppers[player].transform.Translate( new Vector3(0, yDistanceBtwLanes, 0) );
			Earn1Point(player);
		}
	}

	bool HasStepperReachedLastLane(int player) {
		float stepperYPos = steppers[player].transform.position.y;
		float yPosOfFrontalmostLane = GetFrontmostLaneYPos();
		// Example with 0.4 spacing and the frontmost lane at 8.0: a stepper at 7.6 is not above
		// 7.6, so it may step to 8.0. At 8.0 it is blocked, so steppers never pass the frontmost
		// lane.
		return stepperYPos > yPosOfFrontalmostLane - yDistanceBtwLanes;
	}

	float GetFrontmostLaneYPos() {
		// Every lane is scanned because looping leaves lane indices out of y order.
		float frontmostLaneYPos = float.MinValue;
		for (int lane = 0; lane < MAX_LANES; lane++) {
			frontmostLaneYPos = Mathf.Max(laneYPos[lane], frontmostLaneYPos);
		}
		return frontmostLaneYPos;
	}

	public void OnStepperEnteredCollisionWith(Collider2D stepper, Collider2D otherCollider)
	{
		// if my stepper collides with police or with a hole
		if (police == otherCollider || IsColliderAnOpenPit(otherCollider)) {
			KillStepper(stepper);
		}
	}
	
	bool IsColliderAnOpenPit(Collider2D collider) {

		// for all pits
		for (int lane = 0; lane < MAX_LANES; lane++) {
			for (int player = 0; player < numPlayers; player++) {
				Pit pit = pitsOnLanes[lane][player];

				// if collider is one of the pits
				if (null != pit && collider == pit.collider && !pit.isHidden && pit.isOpen) {
					return true;
				}
			}
		}

		// collider is NOT am open pit
		return false;
	}

	void KillStepper(Collider2D stepper) {
		// A stepper no longer in the array gives -1. It is skipped, but the all-dead check still
		// runs.
		int index = Array.IndexOf(steppers, stepper);
		if (-1 != index) {
			AudioUtils.PlaySound(GetComponent<AudioSource>(), audioStepperDeath);
			Destroy(stepper.gameObject);
			steppers[index] = null;
			moveButtons[index].gameObject.SetActive(false);
		}

		if (AreAllSteppersDead())
			EndRound();
	}

	bool AreAllSteppersDead() {
		for (int i = 0; i < numPlayers; i++) {
			if (null != steppers[i])
				return false;
		}
		return true;
	}

	protected override void Update () {
		// Lane looping, acceleration and pit toggling happen only while the game is interactable.
		if (IsGameInteractable()) {
			LoopLanesIfNeeded();
			AccelerateCamera();
			ToggleStatesOfPitsIfNeeded();
		}
		
		base.Update();
	}

	void CreateLanes() {
		laneYPos = new float[MAX_LANES];
		pitsOnLanes = new Pit[MAX_LANES][]; 
		bordersOfLanes = new SpriteRenderer[MAX_LANES];

		for (int lane = 0; lane < MAX_LANES; lane++) {

			pitsOnLanes[lane] = new Pit[numPlayers];
			for (int player = 0; player < numPlayers; player++) {
				Pit pit = new Pit();
				pit.collider = Instantiate(prefabPit.gameObject).GetComponent(typeof(Collider2D)) as Collider2D;
				pit.sprite = pit.collider.GetComponent<SpriteRenderer>();
				pit.sprite.color = PlayersColors.GetColorOfPlayerWithAlpha(player, prefabPit.GetComponent<SpriteRenderer>().color.a);
				pitsOnLanes[lane][player] = pit;
			}

			SpriteRenderer borderRenderer = Instantiate(prefabLaneBorder.gameObject).GetComponent<SpriteRenderer>();
			borderRenderer.color = GUITheme.CurrentTheme.gameObjectSecondaryColor;
			bordersOfLanes[lane] = borderRenderer;
		}
	}

	void ResetLanes() {
		probabilityOfPit = initialProbabilityOfPit;
		
		// put lanes oon position
		for (int lane = 0; lane < MAX_LANES; lane++) {
			// Lanes start one spacing above the steppers at y = 0 (0.4, 0.8, …). Each border sits
			// half a spacing below its lane.
			laneYPos[lane] = yDistanceBtwLanes * (lane + 1);
			PutPitsOnLane(lane);
			bordersOfLanes[lane].transform.position = new Vector3(0, laneYPos[lane] - yDistanceBtwLanes*0.5f,0);
		}
	}

	void PutPitsOnLane(int lane) {
	
		// set pits as visible or hidden
		for (int player = 0; player < numPlayers; player++) {
			if (UnityEngine.Random.Range(0f, 1f) < probabilityOfPit) {
				// A successful roll can still be refused. A player never gets visible pits on two
				// neighbouring lanes.
				ShowPitOnLaneForPlayerIfPrevLaneHidden(lane, player);
			}
			else {
				HidePit(lane, player);
			}
		}
	}

	void ShowPitOnLaneForPlayerIfPrevLaneHidden(int lane, int player) {
		// Lane 0 looks back at the last lane, because the ring wraps.
		int prevLane = GetPrevLaneForLane(lane);
		Pit prevPit = pitsOnLanes[prevLane][player];
		if (prevPit.isHidden) { // if prev lane is hidden we can show
			ShowPitInLane(lane, player);
		} else {				// if prev lane is visible we can't
			HidePit(lane, player);
		}
	}

	void HidePit(int lane, int player) {
		Pit pit = pitsOnLanes[lane][player];
		pit.isHidden = true;
		pit.collider.gameObject.SetActive(false);
	}

	void ShowPitInLane(int lane, int player) {
		Pit pit = pitsOnLanes[lane][player];
		pit.isHidden = false;
		pit.collider.gameObject.SetActive(true);
		pit.collider.transform.position = new Vector2(stepperXPos[player], laneYPos[lane]);		
		SetPitOpenState(lane, player, true);
		// Replaces the timestamp SetPitOpenState just wrote with a random offset into the future,
		// so pits do not all toggle in step.
		pit.timestampLastStateToggle = Time.time + UnityEngine.Random.Range(0, secBtwPitTogglesState);
	}
		
	void LoopLanesIfNeeded() {
		for (int lane = 0; lane < MAX_LANES; lane++) {
			// Here transform is the camera. A lane more than loopLanesAtYDistFromCamera below it
			// is recycled.
			if (transform.position.y - laneYPos[lane] > loopLanesAtYDistFromCamera) {
				IncreaseProbabilityOfPits();
				LoopLane(lane);
			}
		}
	}

	void LoopLane(int lane) {
		int prevLane = GetPrevLaneForLane(lane);
		// The lane is placed one spacing above its predecessor in the ring. Because lanes leave
		// the bottom in index order, that predecessor is the frontmost lane.
		laneYPos[lane] = laneYPos[prevLane] + yDistanceBtwLanes;
		bordersOfLanes[lane].transform.position = new Vector3(0, laneYPos[lane] - yDistanceBtwLanes*0.5f, 0);
		PutPitsOnLane(lane);
	}

	int GetPrevLaneForLane(int lane) {
		int prevLane = lane - 1;
		if (prevLane < 0) {
			prevLane = MAX_LANES-1;
		}
		return prevLane;
	}

	void StopCameraMovement() {
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
	}

	void ResumeCameraMovement() {
		GetComponent<Rigidbody2D>().velocity = new Vector2(0, cameraYSpeed);
	}

	void ResetCameraSpeedAndPos() {
		cameraYSpeed = initialCameraYSpeed;
		transform.position = new Vector3(0, 0, -10);
	}

	void AccelerateCamera() {
		// Adds speed once per second. With the defaults, 0.1 plus 0.01 per second reaches 0.2
		// after about 10 seconds.
		if (Time.time - timestapLastCameraAccelerated > 1) {
			cameraYSpeed += accelerateCameraPerSec;
			timestapLastCameraAccelerated = Time.time;
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, cameraYSpeed);
		}
	}

	void SetPitOpenState(int lane, int player, bool shouldOpen) {
		Pit pit = pitsOnLanes[lane][player];
		pit.isOpen = shouldOpen;
		pit.timestampLastStateToggle = Time.time;
		pit.sprite.sprite = shouldOpen? spriteOpenPit : spriteClosedPit;
		// A stepper may already overlap a pit when it opens, so the overlap is checked right away.
		if (shouldOpen) {
			CheckIfOpenPitCollidesWithAStepper(lane, player);
		}
	}

	void ToggleStatesOfPitsIfNeeded() {
		for (int lane = 0; lane < MAX_LANES; lane++) {
			for (int player = 0; player < numPlayers; player++) {
				ToggleStateOfPitIfNeeded(lane, player);
			}
		}
	}

	void ToggleStateOfPitIfNeeded(int lane, int player) {
		Pit pit = pitsOnLanes[lane][player];
		// Hidden pits never toggle. A visible pit flips once more than secBtwPitTogglesState
		// seconds have passed since its last toggle.
		if (!pit.isHidden && Time.time - pit.timestampLastStateToggle > secBtwPitTogglesState) {
			SetPitOpenState(lane, player, ! pit.isOpen);
		}
	}

	void CheckIfOpenPitCollidesWithAStepper(int lane, int player) {		
		Collider2D collider = pitsOnLanes[lane][player].collider;
		if (null != steppers[player] && collider.IsTouching(steppers[player])) {
			KillStepper(steppers[player]);
		}
	}

	void IncreaseProbabilityOfPits() {
		// Each recycled lane raises the chance. With the defaults, 0.3 plus 0.02 per lane reaches
		// the 0.8 cap after 25 loops.
		probabilityOfPit = Mathf.Min(finalProbabilityOfPit, probabilityOfPit + increaseProbabilityOfPitPerLane);
	}

	/// <summary>
	/// Per-slot pit state. isHidden means inactive and out of play, and isOpen decides whether
	/// contact kills.
	/// </summary>
	private class Pit {
		public bool isOpen;
		public bool isHidden;
		public Collider2D collider;
		public SpriteRenderer sprite;
		public float timestampLastStateToggle;
	}

}
