/*
 * Drives one ring piece through its life on the board: dragging over grid cells, dropping into a
 * cell or the trash can, and breaking when the game reports a match or a bomb blast. While the
 * ring is held, Update keeps choosing the nearest grid cell it overlaps and highlights it, and
 * DropRingObject then moves it into that cell or sends it back home. Explode and ExplodeBomb run
 * from static GameManager events and only act on rings that GameManager has flagged with isMatched
 * or willBeDetonated. RemoveRingObjectFromBoard clears the ring from GameManager's lists, its 2D
 * board array and its neighbours.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class RingObjectController : MonoBehaviour {
	public RingType type;
	public List<GameObject> collidingGridCells;

	/// <summary>
	/// Upper bound for the nearest-cell search; a colliding cell is only chosen if it is closer
	/// than this, and the value is reset to 15 after every search pass.
	/// </summary>
	public float lastDistanceFromCell = 15;
	public GameObject gridCellToDrop;
	public GameObject highlightedCell;
	public GameObject highlighter;
	public Animator highlighterAnimator;
	private GameObject trashCan;
	private Animator trashAnimator;
	private ParticleSystem ringBreakFX;

	public Drag drag;
	public float currentDistanceFromCell;

	/// <summary>
	/// Filled by CreateNeighborList with the occupied cells directly left, right, below and above;
	/// RemoveRingObjectFromBoard uses it to unlink this ring from those neighbours.
	/// </summary>
	public List<RingObjectController> neighbors = new List<RingObjectController> ();
	public List<RingObjectController> bombExplosionList = new List<RingObjectController> ();

	
	/// <summary>
	/// Indices into GameManager.colorArray; innerCircleColor 0 means the ring has no inner circle
	/// left.
	/// </summary>
	public int outerRingColor;
	public int innerCircleColor;
	private Color transparentColor;

	public bool isMatched;
	public bool isDropped;
	public bool isPickedUp;
	public bool isTrash;
	public bool isBomb;
	/// <summary>
	/// Set by Explode when a matched bomb is armed; ExplodeBomb does nothing unless it is true.
	/// </summary>
	public bool willBeDetonated;

	/// <summary>
	/// Local z for a ring sitting in a cell; a ring sent back home gets 2 * posDepth, which is -1.
	/// </summary>
	private float posDepth = -0.5f;
	public int xCoord, yCoord;

	public float animationWaitTime = 0.8f;

	public GridManager gM;
	public CircleCollider2D ringCollider;
	public SpriteRenderer outerRingRend;
	public SpriteRenderer innerCircleRend;
	public GameObject[] ringImage;

	public AudioClip dropSound;
	public AudioClip sendToTrashSound;

	TutorialHandController tutorial;
	public bool isTutorialRing;



	/// <summary>
	/// Handlers are added on enable and removed on both disable and destroy; removing a handler
	/// that is not subscribed leaves a C# event unchanged.
	/// </summary>
	void OnEnable () {
		GameManager.OnMatch += Explode;
		GameManager.OnBombExplosion += ExplodeBomb;
	}

	void OnDisable () {
		GameManager.OnMatch -= Explode;
		GameManager.OnBombExplosion -= ExplodeBomb;
	}

	void OnDestroy () {
		GameManager.OnMatch -= Explode;
		GameManager.OnBombExplosion -= ExplodeBomb;
	}

	/// <summary>
	/// The ring must start as a child of its home grid cell, and a TrashCan-tagged object with an
	/// Animator must exist; the particle system is found even on an inactive child.
	/// </summary>
	void Start () {
		gridCellToDrop = transform.parent.gameObject;
		trashCan = GameObject.FindWithTag ("TrashCan");
		trashAnimator = trashCan.GetComponent<Animator> ();
		ringBreakFX = trashCan.GetComponentInChildren<ParticleSystem> (true);
	}

	void Update () {
		if (isPickedUp && !isDropped) {
			DetermineDropPlace ();
		}
	}

	void OnTriggerEnter2D (Collider2D other) {
		// The Contains check stops the same cell from being listed twice.
		if (other.CompareTag ("GridCell") && !collidingGridCells.Contains (other.gameObject)) {
			collidingGridCells.Add (other.gameObject);

		} else if (other.CompareTag ("TrashCan")) {
			isTrash = true;
			trashAnimator.SetBool ("TrashOpen", true);
		}
	}

	void OnTriggerExit2D (Collider2D other) {
		// Any listed collider is removed here, so the trash-can branch is only reached for objects
		// that are not in the cell list.
		if (collidingGridCells.Contains (other.gameObject)) {
			collidingGridCells.Remove (other.gameObject);
		} else if (other.CompareTag ("TrashCan")) {
			isTrash = false;
			trashAnimator.SetBool ("TrashOpen", false);

		}
	}

	/// <summary>
	/// Picks the nearest overlapping cell. Example: cells at 0.6 and 1.2 give 0.6 &lt; 15, then 1.2
	/// is not &lt; 0.6, so the first cell wins. If no cell is closer than 15, gridCellToDrop keeps
	/// its previous value.
	/// </summary>
	public void DetermineDropPlace () {
		if (collidingGridCells.Count > 0) {
			for (int i = 0; i < collidingGridCells.Count; i++) {
				currentDistanceFromCell = Vector3.Distance (transform.position, collidingGridCells [i].transform.position);
				if (currentDistanceFromCell < lastDistanceFromCell) {
					lastDistanceFromCell = currentDistanceFromCell;
					gridCellToDrop = collidingGridCells [i];
				}
			}
			// The highlighter is switched only when the target changes, not on every frame.
			if (highlightedCell != gridCellToDrop) {
				TurnOffHighlightedCell ();
				highlighter = gridCellToDrop.GetComponent<GridManager> ().highlighter;
				highlighter.SetActive (true);
				highlightedCell = gridCellToDrop;
			}
			lastDistanceFromCell = 15;
		} else {
			TurnOffHighlightedCell ();
			highlightedCell = null;
			// Falling back to the parent cell is how DropRingObject knows to return the ring home.
			gridCellToDrop = transform.parent.gameObject;
			lastDistanceFromCell = 15;
		}
	}

	/// <summary>
	/// highlighter always belongs to highlightedCell, because both are set together in
	/// DetermineDropPlace.
	/// </summary>
	public void TurnOffHighlightedCell () {
		if (highlightedCell != null) {
			highlighter.SetActive (false);
		}
	}

	public void DropRingObject () {
		if (isTrash) {
			trashAnimator.SetBool ("TrashOpen", false);
			// Coins are only charged through UpdateCoinCount when the player can afford
			// trashPrice; otherwise the ring goes back to its home cell.
			if (GameManager.instance.totalCoinCount >= GameManager.instance.trashPrice) {
				ringBreakFX.startColor = GameManager.instance.colorArray [outerRingColor];
				ringBreakFX.Play ();
				GameManager.instance.UpdateCoinCount ();
				SendToTrash ();
			} else {
				MenuController.instance.CallMethod ("OpenPopupNotEnoughCoins");
				transform.position = transform.parent.position;
				transform.localPosition = new Vector3 (0, 0, 2 * posDepth);
				isPickedUp = false;
			}
		} else {
			SoundManager.instance.PlayRandomized (dropSound);
			// A drop only counts when the target is a different cell and GameManager is not busy
			// looking for matches.
			if (gridCellToDrop != transform.parent.gameObject && !GameManager.instance.lookingForMatches) {
				transform.position = gridCellToDrop.transform.position;
				transform.parent = gridCellToDrop.transform;
				Vector3 localPosition = transform.localPosition;
				localPosition.z = posDepth;
				transform.localPosition = localPosition;
				gM = gridCellToDrop.GetComponent<GridManager> ();
				xCoord = gM.xCoord;
				yCoord = gM.yCoord;
				isDropped = true;
				TurnOffHighlightedCell ();
				GameManager.instance.objectDropped = true;
				GameManager.instance.droppedRingObject = this;
				// The drag, the ring collider and the cell collider are switched off so the placed
				// ring cannot be picked up again and the cell is no longer offered as a target;
				// RemoveRingObjectFromBoard turns the cell collider back on.
				drag.enabled = false;
				ringCollider.enabled = false;
				gM.collider.enabled = false;
				//Tutorialda kullandığım kodlar
				if (GameController.instance.tutorialCompleted == false) {//tutorial
					// tutorial is only assigned in PickUpRingObject, so this path relies on a
					// pickup having happened while the tutorial was unfinished.
					tutorial.tutorialNumber++;
					tutorial.PlayTutorial (tutorial.tutorialNumber);
				}
			} else {
				TurnOffHighlightedCell ();
				transform.position = transform.parent.position;
				transform.localPosition = new Vector3 (0, 0, 2 * posDepth);
				isPickedUp = false;
				if (GameController.instance.tutorialCompleted == false) { //tutorial
					tutorial.PlayTutorial (tutorial.tutorialNumber);
				}
			}
		}
	}

	public void PickUpRingObject () {
		isPickedUp = true;
		if (GameController.instance.tutorialCompleted == false) { //tutorial
			tutorial = GameManager.instance.tutorial;
			tutorial.playTutorial = false;
			tutorial.StopCoroutine ("MoveHand");
			tutorial.tutorHand.transform.position = tutorial.startPosition;
			GameManager.instance.SetupTutorialColliders (tutorial.tutorialNumber);
			tutorial.tutorHand.SetActive (false);
		}

	}

	public void AddNeighbor (RingObjectController r) {
		//Komşu parçayı komşular listesine alıyor
		if (!neighbors.Contains (r))
			neighbors.Add (r);
	}

	public void RemoveNeighbor (RingObjectController r) {
		//Komşu parçayı komşular listesinden çıkarıyor
		if (neighbors.Contains (r))
			neighbors.Remove (r);
	}

	/// <summary>
	/// Only in-bounds cells are read. Example: a ring at (0,0) checks only (1,0) and (0,1).
	/// </summary>
	public void CreateNeighborList () {
		if (xCoord - 1 >= 0) {
			//komşu hücreye eriş, dolu mu diye kontrol et, dolu ise o hücredeki parçayı listeye ata
			if (GameManager.instance.ringsOnBoard2D [xCoord - 1, yCoord] != null) {
				AddNeighbor (GameManager.instance.ringsOnBoard2D [xCoord - 1, yCoord]);
			}
		}
		if (xCoord + 1 < GameManager.instance.gridWidth) {
			//komşu hücreye eriş, dolu mu diye kontrol et, dolu ise o hücredeki parçayı listeye ata
			if (GameManager.instance.ringsOnBoard2D [xCoord + 1, yCoord] != null) {
				AddNeighbor (GameManager.instance.ringsOnBoard2D [xCoord + 1, yCoord]);
			}
		}
		if (yCoord - 1 >= 0) {
			//komşu hücreye eriş, dolu mu diye kontrol et, dolu ise o hücredeki parçayı listeye ata
			if (GameManager.instance.ringsOnBoard2D [xCoord, yCoord - 1] != null) {
				AddNeighbor (GameManager.instance.ringsOnBoard2D [xCoord, yCoord - 1]);
			}
		}
		if (yCoord + 1 < GameManager.instance.gridHeigth) {
			//komşu hücreye eriş, dolu mu diye kontrol et, dolu ise o hücredeki parçayı listeye ata
			if (GameManager.instance.ringsOnBoard2D [xCoord, yCoord + 1] != null) {
				AddNeighbor (GameManager.instance.ringsOnBoard2D [xCoord, yCoord + 1]);
			}
		}
	}

	/// <summary>
	/// Adds the orthogonal neighbours and then up to four diagonal cells, covering at most the 8
	/// cells around this ring. Entries are appended, and the list is never cleared here.
	/// </summary>
	public void CreateBombExplosionList () {
		for (int i = 0; i < neighbors.Count; i++) {
			bombExplosionList.Add (neighbors [i]);
		}
		if (xCoord - 1 >= 0 && yCoord - 1 >= 0) {
			if (GameManager.instance.ringsOnBoard2D [xCoord - 1, yCoord - 1] != null) {
				bombExplosionList.Add (GameManager.instance.ringsOnBoard2D [xCoord - 1, yCoord - 1]);
			}
		}
		if (xCoord - 1 >= 0 && yCoord + 1 < GameManager.instance.gridHeigth) {
			if (GameManager.instance.ringsOnBoard2D [xCoord - 1, yCoord + 1] != null) {
				bombExplosionList.Add (GameManager.instance.ringsOnBoard2D [xCoord - 1, yCoord + 1]);
			}
		}
		if (xCoord + 1 < GameManager.instance.gridWidth && yCoord - 1 >= 0) {
			//komşu hücreye eriş, dolu mu diye kontrol et, dolu ise o hücredeki parçayı listeye ata
			if (GameManager.instance.ringsOnBoard2D [xCoord + 1, yCoord - 1] != null) {
				bombExplosionList.Add (GameManager.instance.ringsOnBoard2D [xCoord + 1, yCoord - 1]);
			}
		}
		if (xCoord + 1 < GameManager.instance.gridWidth && yCoord + 1 < GameManager.instance.gridHeigth) {
			//komşu hücreye eriş, dolu mu diye kontrol et, dolu ise o hücredeki parçayı listeye ata
			if (GameManager.instance.ringsOnBoard2D [xCoord + 1, yCoord + 1] != null) {
				bombExplosionList.Add (GameManager.instance.ringsOnBoard2D [xCoord + 1, yCoord + 1]);
			}

		}

	}

	/// <summary>
	/// Non-bomb rings in the blast area are removed and destroyed. A bomb that is not yet armed
	/// gets the fuse animation and isBomb, and thereIsBomb is raised, instead of being destroyed.
	/// The exploding ring itself is removed last.
	/// </summary>
	public void ExplodeBomb () {
		if (willBeDetonated) {
			CreateBombExplosionList ();
			for (int i = 0; i < bombExplosionList.Count; i++) {
				bombExplosionList [i].PlayOuterAnimation ();
				if (bombExplosionList [i].type != RingType.Bomb) {
					bombExplosionList [i].RemoveRingObjectFromBoard ();
					bombExplosionList [i].DestroyRingObject ();
				} else if (bombExplosionList [i].willBeDetonated == false) {
					GameManager.instance.thereIsBomb = true;
					bombExplosionList [i].PlayBombAnimation ();
					bombExplosionList [i].isBomb = true;
				}
			}

			gM.PlayBombSound ();
			gM.bombExplosion.SetActive (true);
			gM.explosionAnimationIsOn = true;
			RemoveRingObjectFromBoard ();
			DestroyRingObject ();
		}
	}

	
	/// <summary>
	/// isMatched is cleared first, so a later OnMatch event does not hit this ring again. Example:
	/// outer 3 and inner 5 becomes outer 5 and inner 0, and the next match removes the ring.
	/// </summary>
	public void Explode () {
		if (isMatched) {
			isMatched = false;
			if (type != RingType.Stone) {
				PlayOuterAnimation ();
				if (innerCircleColor != 0) {
					PlayInnerAnimation ();
					UpdateRing ();
				} else if (type != RingType.Bomb) {
					RemoveRingObjectFromBoard ();
					DestroyRingObject ();
				} else {
					PlayBombAnimation ();
					GameManager.instance.thereIsBomb = true;
					willBeDetonated = true;
				}
			} else {
				// A matched Stone only cracks. It is not removed, and because its type is now
				// CrackedStone, a later match goes down the normal branch.
				type = RingType.CrackedStone;
				// ringImage is indexed by the RingType value, so its order must follow the enum.
				ringImage [(int)RingType.Stone].SetActive (false);
				ringImage [(int)RingType.CrackedStone].SetActive (true);
				ringImage [(int)RingType.CrackedStone].transform.localEulerAngles = new Vector3 (0, 0, Random.Range (-60, 60));
				gM.PlayStoneBreakSound ();
				gM.breakStoneFX.Play ();
			}
		}

	}

	/// <summary>
	/// Tints the cell's match effect with the outer colour at 0.8 alpha. A cracked stone plays the
	/// stone-break effect instead.
	/// </summary>
	public void PlayOuterAnimation () {
		if (type != RingType.CrackedStone) {
			Color fxColor = GameManager.instance.colorArray [outerRingColor];
			fxColor.a = 0.8f;
			gM.matchFX.startColor = fxColor;
			gM.matchFX.Play ();
			outerRingRend.enabled = false;
		} else if (type == RingType.CrackedStone) {
			gM.PlayStoneBreakSound ();
			gM.breakStoneFX.Play ();
		}

	}

	/// <summary>
	/// Hides the ring's own bomb image and shows the grid cell's bomb object in its place.
	/// </summary>
	void PlayBombAnimation () {
		gM.bomb.SetActive (true);
		gM.PlayFuseSound ();
		ringImage [(int)RingType.Bomb].SetActive (false);
		gM.bombAnimationIsOn = true;

	}

	/// <summary>
	/// Both renderers are hidden while the cell's animator plays the inner colour; UpdateRing then
	/// sets the ring's own colours.
	/// </summary>
	public void PlayInnerAnimation () { //Inner circle temizleme için kullanılıyor
		innerCircleRend.enabled = false;
		outerRingRend.enabled = false;
		gM.circleAnimationIsOn = true;
		gM.innerCircleRenderer.color = GameManager.instance.colorArray [innerCircleColor];
		gM.outerRingRenderer.color = GameManager.instance.colorArray [innerCircleColor];
		gM.innerCircleAnimator.gameObject.SetActive (true);
	}

	public void UpdateRing () {
		// The inner colour moves to the outer ring before innerCircleColor is cleared to 0.
		outerRingRend.color = GameManager.instance.colorArray [innerCircleColor];
		outerRingColor = innerCircleColor;
		innerCircleRend.color = GameManager.instance.colorArray [0];
		innerCircleColor = 0;
	}

	/// <summary>
	/// Unlinks from neighbours so they keep no reference to this ring, clears every board record
	/// and re-enables the cell collider so the cell can take a new drop.
	/// </summary>
	public void RemoveRingObjectFromBoard () {
		for (int i = 0; i < neighbors.Count; i++) {
			neighbors [i].RemoveNeighbor (this);
		}
		GameManager.instance.ringsOnBoard.Remove (this);
		if (type == RingType.Stone || type == RingType.CrackedStone) {
			GameManager.instance.stonesOnBoard.Remove (this);
		}
		GameManager.instance.ringsOnBoard2D [xCoord, yCoord] = null;
		gM.ringWithin = null;
		gM.collider.enabled = true;
	}

	public void DestroyRingObject () {
		Destroy (this.gameObject);
	}

	/// <summary>
	/// The coin cost is handled in DropRingObject before this is called; here the ring only plays
	/// the sound, asks GameManager to update the next rings and is destroyed.
	/// </summary>
	public void SendToTrash () {
		SoundManager.instance.PlayRandomized (sendToTrashSound);
		GameManager.instance.UpdateNextRings ();
		Destroy (this.gameObject);
	}
}
