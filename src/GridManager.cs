/*
 * Holds one board cell: its coordinates, its trigger collider, its visual effects and sounds, and
 * ringWithin, the ring it contains (null when empty). Other scripts start animations by setting
 * the public flags. Update then schedules each stop 0.6 s later with Invoke, and StopBombAnimation
 * listens for GameManager.OnBombExplosion. All sounds go through one AudioSource, so a new sound
 * cuts off the one playing.
 */
using UnityEngine;

public class GridManager : MonoBehaviour
{
    public int xCoord;
    public int yCoord;
    public BoxCollider2D collider;
    public ParticleSystem breakFX;
    public ParticleSystem breakStoneFX;
    public ParticleSystem matchFX;
    public ParticleSystem matchGlowFX;
    public GameObject bombExplosion;
    public GameObject bomb;
    public GameObject highlighter;
    public Animator highlighterAnimator;
    public Animator paintAnimator;
    public SpriteRenderer paintAnimationRenderer;
    public Animator innerCircleAnimator;
    public SpriteRenderer innerCircleRenderer;
    public SpriteRenderer outerRingRenderer;
    public bool circleAnimationIsOn = false;
    public bool bombAnimationIsOn = false;
    public bool explosionAnimationIsOn = false;

    public AudioClip paintSplatClip;
    public AudioClip ringBreakClip;
    public AudioClip stoneBreakClip;
    public AudioClip bombFuseClip;
    public AudioClip bombExplosionClip;
    public AudioSource fxSource;
    /// <summary>
    /// GiftController treats a null value here as an empty cell.
    /// </summary>
    public RingObjectController ringWithin;

    void OnEnable ()
	{
        GameManager.OnBombExplosion += StopBombAnimation;
    }
		
	void OnDisable ()
	{
        GameManager.OnBombExplosion -= StopBombAnimation;
    }

    void OnDestroy ()
	{
        GameManager.OnBombExplosion -= StopBombAnimation;
    }

    public void Update()
    {
        // The flag is cleared before Invoke, so each request schedules exactly one stop, however
        // many frames pass.
        if (circleAnimationIsOn)
        {
            circleAnimationIsOn = false;
            Invoke("StopRingAnimation", 0.6f);
        }

        if (explosionAnimationIsOn)
        {
            explosionAnimationIsOn = false;
            Invoke("StopExplosionAnimation", 0.6f);
        }
    }

    public void StopRingAnimation()
    {
        innerCircleAnimator.gameObject.SetActive(false);
        // The ring may have been removed during the animation, so its renderers are restored only
        // if a ring is still here.
        if (ringWithin != null)
        {
            ringWithin.innerCircleRend.enabled = true;
            ringWithin.outerRingRend.enabled = true;
        }
    }

    public void StopBombAnimation()
    {
            // The explosion event reaches every enabled cell, but only cells whose bomb animation
            // is running hide their bomb.
            if (bombAnimationIsOn == true)
            {
                bombAnimationIsOn = false;
                bomb.SetActive(false);
            }
    }

    public void StopExplosionAnimation()
    {
        bombExplosion.SetActive(false);
    }

    void PlaySoundFX(AudioClip clip)
    {
        // Swapping the clip on the shared source stops any sound still playing from this cell.
        fxSource.clip = clip;
        fxSource.Play();
    }

    public void PlayFuseSound()
    {
        PlaySoundFX(bombFuseClip);
    }

    public void PlayBombSound()
    {
        PlaySoundFX(bombExplosionClip);
    }

    public void PlayPaintSound()
    {
        PlaySoundFX(paintSplatClip);
    }

    public void PlayRingBreakSound()
    {
        PlaySoundFX(ringBreakClip);
    }

    public void PlayStoneBreakSound()
    {
        PlaySoundFX(stoneBreakClip);
    }
}
