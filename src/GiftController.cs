/*
 * Handles a spawned gift (a brush or a hammer) while the player drags it over the board. Picking
 * it up enables trigger colliders only on cells it may act on. Each frame, Update picks the
 * nearest overlapping cell and highlights it. Dropping either snaps the gift back to its box or
 * starts a coroutine that repaints or breaks that cell's ring. Each coroutine ends by calling
 * GiftBoxController.RestartGiftCount and destroying the gift. The grid cells and the ring data
 * come from GameManager.instance.grids2D and each cell's GridManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiftController : MonoBehaviour
{

    /// <summary>
    /// Kept current by the trigger callbacks. It holds only GridCell-tagged objects, with no
    /// duplicates.
    /// </summary>
    public List<GameObject> collidingGridCells;
    public GiftBoxController giftBoxController;
    private BoxCollider2D gridCollider;
    public SpriteRenderer giftImage;
    public Animator hammerAnimator;
    public Animator brushAnimator;
    private GameObject gridCell;
    public GameObject gridCellToDrop;
    public GameObject highlightedCell;
    public GameObject highlighter;
    private GridManager gM;
    private RingObjectController ringObjectController;
    public CircleCollider2D giftCollider;
    /// <summary>
    /// Search threshold: only cells nearer than 15 units can become the target. DetermineDropPlace
    /// resets it to 15 after every pass.
    /// </summary>
    public float lastDistanceFromCell = 15f;
    public float currentDistanceFromCell;
    /// <summary>
    /// Cached yield instructions, so each coroutine run does not allocate a new one.
    /// </summary>
    private WaitForSeconds paintAnimationDelay = new WaitForSeconds(0.5f);
    private WaitForSeconds breakAnimationDelay = new WaitForSeconds(0.6f);
    public bool isPickedUp = false;
    public bool isDropped = false;
    /// <summary>
    /// Index into GameManager.colorArray. It stays 0 when the clone name matches none of the cases
    /// below.
    /// </summary>
    private int brushColorIndex;

    // Start is called before the first frame update
    void Start()
    {
        // Needs one object tagged GiftBox in the scene.
        giftBoxController = GameObject.FindWithTag("GiftBox").GetComponent<GiftBoxController>();

        // The color is read from the instance name, so it matches only prefabs instantiated with
        // the default "(Clone)" suffix. Regular and HD variants map to the same index.
        if (gameObject.tag == "BrushGift")
        {
            switch (name)
            {
                case "BlueBrush(Clone)":
                case "BlueBrush_HD(Clone)":
                    brushColorIndex = 1;
                    break;
                case "GreenBrush(Clone)":
                case "GreenBrush_HD(Clone)":
                    brushColorIndex = 2;
                    break;
                case "RedBrush(Clone)":
                case "RedBrush_HD(Clone)":
                    brushColorIndex = 3;
                    break;
                case "OrangeBrush(Clone)":
                case "OrangeBrush_HD(Clone)":
                    brushColorIndex = 4;
                    break;
                case "YellowBrush(Clone)":
                case "YellowBrush_HD(Clone)":
                    brushColorIndex = 5;
                    break;
            }
        }
        // The parent is the gift box. That parent is used throughout as the "no target" value that
        // makes a drop snap back.
        gridCellToDrop = transform.parent.gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        // The drop target is tracked only while the gift is held. After a valid drop, isDropped
        // stops the tracking for good.
        if (isPickedUp && !isDropped)
        {
            DetermineDropPlace();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Ignores non-cell colliders and repeat entries of the same cell.
        if (other.CompareTag("GridCell") && !collidingGridCells.Contains(other.gameObject))
        {
            collidingGridCells.Add(other.gameObject);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Any collider being tracked is removed on exit; others are ignored.
        if (collidingGridCells.Contains(other.gameObject))
        {
            collidingGridCells.Remove(other.gameObject);
        }
    }

    /// <summary>
    /// Must run before dragging, because the board colliders it enables are what produce the
    /// trigger events for collidingGridCells.
    /// </summary>
    public void PickUpGiftObject(GameObject gift)
    {
        isPickedUp = true;
        TurnOnAvailableColliders(gift);

        if (gift.tag == "HammerGift")
        {
            hammerAnimator.SetBool("HammerIsPicked", true);
        }

        // Hides only the hand sprite; the object stays active so GiftBoxController can restore the
        // sprite later.
        if (giftBoxController.tutorHand.activeSelf == true)
        {
            giftBoxController.tutorHandImage.enabled = false;
        }
    }

    /// <summary>
    /// Colliders and the highlight are reset first in both outcomes. After that, the target cell
    /// decides between applying the gift and returning it.
    /// </summary>
    public void DropGiftObject(GameObject gift)
    {
        TurnOffAvailableColliders();
        TurnOffHighlightedCell();
        // Any target other than the parent box counts as a valid drop.
        if (gridCellToDrop != transform.parent.gameObject)
        {
            isDropped = true;

            giftCollider.enabled = false;
            gM = gridCellToDrop.GetComponent<GridManager>();
            ringObjectController = gM.ringWithin;

            if (gift.tag == "BrushGift")
            {
                giftImage.enabled = false;

				// In Classic mode, the pending paint is recorded in GameManager before the
				// coroutine starts.
				if (GameController.instance.gameMode == GameMode.Classic)
				{
					WriteTempMatchInformation();
				}

                StartCoroutine(PaintOuterRing());
            }
            else if (gift.tag == "HammerGift")
            {
                StartCoroutine(HitTheRing());
            }
        }
        else
        {
            // The localPosition assignment overrides the world position set just before it,
            // putting the gift at z -1 in front of the box. Picking up must then be repeated.
            transform.position = transform.parent.position;
            transform.localPosition = new Vector3(0f, 0f, -1f);
            isPickedUp = false;
            if (gift.tag == "HammerGift")
            {
                hammerAnimator.SetBool("HammerIsPicked", false);
            }
        }
    }

    /// <summary>
    /// Flips every cell collider's enabled state, one cell at a time.
    /// </summary>
    public void SwitchActiveColliders()
    {
        for (int y = 0; y < GameManager.instance.gridHeigth; y++)
        {
            for (int x = 0; x < GameManager.instance.gridWidth; x++)
            {
                gridCollider = GameManager.instance.grids2D[x, y].collider;
                if (gridCollider.enabled == true)
                {
                    gridCollider.enabled = false;
                }
                else
                {
                    gridCollider.enabled = true;
                }

            }
        }
    }

    /// <summary>
    /// Cells are indexed [x, y], with y in the outer loop. Empty cells never take a gift.
    /// </summary>
    public void TurnOnAvailableColliders(GameObject gift)
    {
        for (int y = 0; y < GameManager.instance.gridHeigth; y++)
        {
            for (int x = 0; x < GameManager.instance.gridWidth; x++)
            {
                gM = GameManager.instance.grids2D[x, y];

                if (gM.ringWithin == null)
                {
                    gM.collider.enabled = false;
                }
                else if (gift.tag == "BrushGift")
                {
                    // Brushes skip Stone and Rainbow rings, so those cells cannot become brush
                    // targets. Any other gift enables every occupied cell.
                    if (gM.ringWithin.type == RingType.Stone || gM.ringWithin.type == RingType.Rainbow)
                    {
                        gM.collider.enabled = false;
                    }
                    else
                    {
                        gM.collider.enabled = true;
                    }
                }
                else
                {
                    gM.collider.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Restores the opposite layout after a drag: empty cells enabled and occupied cells disabled.
    /// </summary>
    public void TurnOffAvailableColliders()
    {
        for (int y = 0; y < GameManager.instance.gridHeigth; y++)
        {
            for (int x = 0; x < GameManager.instance.gridWidth; x++)
            {
                gM = GameManager.instance.grids2D[x, y];

                if (gM.ringWithin == null)
                {
                    gM.collider.enabled = true;
                }
                else
                {
                    gM.collider.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Runs every frame while the gift is held.
    /// </summary>
    public void DetermineDropPlace()
    {
        if (collidingGridCells.Count > 0)
        {
            //IF THERE ARE CELLS AROUND THE MOVING OBJECT THEN DECIDE which CELL TO DROP THE OBJECT
            for (int i = 0; i < collidingGridCells.Count; i++)
            {
                gridCell = collidingGridCells[i];
                currentDistanceFromCell = Vector3.Distance(transform.position, gridCell.transform.position);
                // Strict less-than, so when two cells are equally far away the earlier one in the
                // list wins. Example: distances 0.8 then 0.5 give 0.8 first, then 0.5 replaces it.
                if (currentDistanceFromCell < lastDistanceFromCell)
                {
                    lastDistanceFromCell = currentDistanceFromCell;
                    gridCellToDrop = gridCell;
                }
            }//End of for
            //HIGHLIGHT CURRENT TARGET CELL
            if (highlightedCell != gridCellToDrop)
            {
                TurnOffHighlightedCell();
                // The highlighter is swapped only when the target changes, so an unchanged target
                // costs no SetActive calls per frame.
                highlighter = gridCellToDrop.GetComponent<GridManager>().highlighter;
                highlighter.SetActive(true);
                highlightedCell = gridCellToDrop;
            }

            // Reset so the next frame's search starts fresh from 15.
            lastDistanceFromCell = 15f;
        }//End of If
        else
        {
            // No overlapping cell: the highlight is cleared and the target falls back to the
            // parent box, so a drop now snaps back.
            TurnOffHighlightedCell();
            highlightedCell = null;
            gridCellToDrop = transform.parent.gameObject;  //GiftBox
            lastDistanceFromCell = 15f;
        }
    }//End of Method

    public void TurnOffHighlightedCell()
    {
        if (highlighter != null)
        {
            highlighter.SetActive(false);
        }
    }
    /// <summary>
    /// Plays the splash in the brush color, then after 0.5 s recolors the ring's outer part. It
    /// flags the brush as used, frees the gift box and destroys this gift. The gift's own image was
    /// hidden in DropGiftObject.
    /// </summary>
    IEnumerator PaintOuterRing()
    {
        gM.paintAnimationRenderer.color = GameManager.instance.colorArray[brushColorIndex];
        gM.paintAnimator.gameObject.SetActive(true);
        gM.PlayPaintSound();
        yield return paintAnimationDelay;
        ringObjectController.outerRingRend.color = GameManager.instance.colorArray[brushColorIndex];
        ringObjectController.outerRingColor = brushColorIndex;
        GameManager.instance.brushIsUsed = true;
        GameManager.instance.paintedRingObject = ringObjectController;
        gM.paintAnimator.gameObject.SetActive(false);
        // Called before Destroy, because nothing on this object runs after Destroy takes effect.
        giftBoxController.RestartGiftCount();
        Destroy(gameObject);
    }

    /// <summary>
    /// Removes the ring from the board right away and plays the break effect 0.6 s later. The
    /// effect is chosen by ring type.
    /// </summary>
    IEnumerator HitTheRing()
    {
        hammerAnimator.SetBool("HammerIsHit", true);
        ringObjectController.RemoveRingObjectFromBoard();
        yield return breakAnimationDelay;
        // Stone and CrackedStone use the stone effect and sound. Other rings burst in their outer
        // ring color.
        if (ringObjectController.type == RingType.Stone || ringObjectController.type == RingType.CrackedStone)
        {
            gM.breakStoneFX.Play();
            gM.PlayStoneBreakSound();
        }
        else
        {
            gM.PlayRingBreakSound();
            int colorIndex = ringObjectController.outerRingColor;
            gM.breakFX.startColor = GameManager.instance.colorArray[colorIndex];
            gM.breakFX.Play();
        }

        // Ends the hit in the same order as painting: destroy the ring, free the gift box, then
        // destroy this gift.
        ringObjectController.DestroyRingObject();

        giftBoxController.RestartGiftCount();

        Destroy(gameObject);
    }
	/// <summary>
	/// The fields are filled before WriteTempMatchSetup is called, so the saved setup includes this
	/// paint.
	/// </summary>
	private void WriteTempMatchInformation()
	{
		GameManager.instance.paintedRingObject = ringObjectController;
		GameManager.instance.tempMatchBrushWillBeUsed = true;
		GameManager.instance.tempMatchColorToPaint = brushColorIndex;
		GameManager.instance.WriteTempMatchSetup();
	}
}
