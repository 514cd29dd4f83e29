/*
 * One grill burger that cooks on a timer and flips when tapped. CookBurger counts cookTimer up to
 * burnLength and raises the smoke as it goes. Past the halfway mark it also darkens the Spine
 * slots listed in burgerRecolorSlotNames, and reaching burnLength reports the burn to the
 * controller. A tap while cooking pauses the coroutine, plays the flip animation and resets the
 * colour; cooking resumes when the animation completes. A flip past the halfway mark restarts the
 * timer, but an earlier flip keeps it, so the burn clock runs on.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

public class DummkopfAustralianSummerBurger : MonoBehaviour, IPointerDownHandler
{
    private const string FLIP_ANIMATION = "Burger_flip";
    private const float MINIMUM_SMOKE_EMISSION = 2f;
    private const float MAXIMUM_SMOKE_EMISSION = 10f;
    private const float BURN_LERP_PROGRESS_THRESHOLD = 0.5f;
    private const float RESET_BURGER_COLOR_DELAY = 0.15f;
    private const float BURGER_FLOP_TRIGGER_DELAY = 0.3f;
    
    [SerializeField] private SkeletonAnimation burgerAnimator;

    [SerializeField] private DummkopfAustralianSummerController minigameController;
    [SerializeField] private MeshRenderer burgerRenderer;
    [SerializeField] private ParticleSystem smokeParticleSystem;
    
    private float cookTimer = 0f;
    /// <summary>
    /// Seconds from raw to burnt, set by SetUpBurger. The colour change covers the second half of
    /// this time.
    /// </summary>
    private float burnLength = 1f;

    /// <summary>
    /// Non-null while cooking; OnPointerDown uses it to decide whether a tap may flip.
    /// </summary>
    private Coroutine burgerCookingCoroutine;

    [SerializeField, SpineSlot] private string[] burgerRecolorSlotNames;
    private List<Slot> burgerRecolorSlots = new List<Slot>();

    [SerializeField] private Color uncookedBurgerColor = Color.white;
    [SerializeField] private Color burntBurgerColor = Color.grey;
    
    [Header("------Audio Sources------")]
    [SerializeField] private AudioSource burgerFlipAudioSource;
    [SerializeField] private AudioSource burgerFlopAudioSource;

    /// <summary>
    /// Takes the burn time chosen by the controller. A second call while cooking changes the length
    /// without starting another coroutine.
    /// </summary>
    public void SetUpBurger(float timeToBurn)
    {
        burnLength = timeToBurn;
        GatherBurgerRecolorSlots();

        if (burgerCookingCoroutine == null)
        {
            burgerCookingCoroutine = StartCoroutine(CookBurger());
        }
    }

    private void GatherBurgerRecolorSlots()
    { 
        // For each configured name, takes the first skeleton slot with that data name. Every call
        // appends to the list, and a name with no match adds nothing.
        foreach (var slotToSearch in burgerRecolorSlotNames)
        {
            foreach (var slot in burgerAnimator.skeleton.Slots)
            {
                if (slot.Data.Name == slotToSearch)
                {
                    burgerRecolorSlots.Add(slot);
                    break;
                }
            }
        }
    }

    public void FlipBurger()
    {
        if (BurgerIsHalfCooked())
        {
            // Only a flip past the halfway mark resets cooking; an earlier flip keeps the elapsed
            // time.
            cookTimer = 0f;
        }

        burgerRenderer.enabled = false;
        burgerAnimator.state.SetAnimation(0, FLIP_ANIMATION, false);
        // Cooking pauses for the flip, and cookTimer keeps its value until FinishedFlip resumes
        // cooking.
        StopCoroutine(burgerCookingCoroutine);
        burgerCookingCoroutine = null;
        // Restores the uncooked colour 0.15 s into the flip.
        StartCoroutine(FlipColorReset());

        // The handler removes itself, so each flip's end calls FinishedFlip once.
        Spine.AnimationState.CompleteDelegate flipDone = null;
        flipDone = delegate
        {
            burgerAnimator.state.Complete -= flipDone;
            FinishedFlip();
        };
        burgerAnimator.state.Complete += flipDone;
        burgerRenderer.enabled = true;
        
        burgerFlipAudioSource.Play();
        // The flop sound follows the flip sound by 0.3 s.
        BURGER_FLOP_TRIGGER_DELAY.Wait(() =>
        {
            burgerFlopAudioSource.Play();
        });
    }

    private void FinishedFlip()
    {
        // Prevents a second cooking coroutine from starting.
        if (burgerCookingCoroutine == null)
        {
            burgerCookingCoroutine = StartCoroutine(CookBurger());
        }
    }

    private IEnumerator FlipColorReset()
    {
        yield return new WaitForSeconds(RESET_BURGER_COLOR_DELAY);
        
        UpdateBurgerColor();
    }
    
    public void BurnBurger()
    {
        if (minigameController != null)
        {
            minigameController.Fail();
            // Clearing the handle makes later taps do nothing.
            burgerCookingCoroutine = null;
        }
    }

    private IEnumerator CookBurger()
    {
        var endOfFrame = new WaitForEndOfFrame();

        while (cookTimer < burnLength)
        {
            var progress = cookTimer / burnLength;
            // The smoke's maximum rate rises linearly from 2 to 10; at half cooked it is 6.
            var maxEmission = Mathf.Lerp(MINIMUM_SMOKE_EMISSION, MAXIMUM_SMOKE_EMISSION, progress);

            var emissionModule = smokeParticleSystem.emission;
            var emissionMinMaxCurve = emissionModule.rateOverTime;
            emissionMinMaxCurve.constantMax = maxEmission;
            emissionModule.rateOverTime = emissionMinMaxCurve;
            
            if (BurgerIsHalfCooked())
            {
                // Remaps the range 0.5 to 1 onto 0 to 1 for the colour. For example, progress 0.75
                // becomes 0.5, halfway between the uncooked and burnt colours.
                progress = (progress - BURN_LERP_PROGRESS_THRESHOLD) / BURN_LERP_PROGRESS_THRESHOLD;
                UpdateBurgerColor(progress);
            }
            
            cookTimer += Time.deltaTime;
            // Advances once per frame by that frame's deltaTime.
            yield return endOfFrame;
        }
        
        BurnBurger();
    }

    /// <summary>
    /// The default of 0 gives the uncooked colour, which FlipColorReset relies on.
    /// </summary>
    private void UpdateBurgerColor(float colorProgress = 0f)
    {
        var currentBurgerColor = Color.Lerp(uncookedBurgerColor, burntBurgerColor, colorProgress);
        foreach (var burgerSlot in burgerRecolorSlots)
        {
            burgerSlot.SetColor(currentBurgerColor);
        }
    }

    private bool BurgerIsHalfCooked()
    {
        return cookTimer >= (burnLength / 2f);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (burgerCookingCoroutine != null)
        {
            FlipBurger();
        }
    }
}
