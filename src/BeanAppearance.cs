using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using JalraTra.Core.AssetManagement;
using JalraTra.Core.Common;
using System;

// Handles all the state of a character in game (defaults + selections)
public class BeanAppearance : MonoBehaviour
{
    #region VARIABLES

    #region INSPECTOR PROPERTIES

    // SKELETON DATA
    public SkeletonDataAsset CurrentSkeletonData;

    public SkeletonDataAsset MaleSkeleton;

    // Current component skeleton.
    public BeanAppearance CurrentSkeleton = null;

    // EDITOR: What is the body type
    public string BodyType = string.Empty;

    // EDITOR: This is used for storing the GUID for build a bean 
    [HideInInspector]
    public string CharacterID = string.Empty;

    // MY REFERENCE: Keep the reference to the Audio Source
    private AudioSource _AudioSource = null;

    // MY REFERNCE: Keeps the material property 
    private MaterialPropertyBlock _MatPropBlock = null;

    // MY REFERENCE: keeps the skeleton animation attached to a character
    private SkeletonAnimation _SkeletonAnimation = null;

    // MY REFERENCE: Keeps the skeleton data attached to a character
    private Spine.SkeletonData _SD = null;

    #endregion INSPECTOR PROPERTIES

    #region INTERNAL PROPERTIES

    private bool _SetAnimationEvent = false;
    public string DeathAnimationName = string.Empty;
    private Dictionary<BeanPartData.Type, BeanPartData> _CurrentSetup = new Dictionary<BeanPartData.Type, BeanPartData>();

    public Dictionary<BeanPartData.Type, BeanPartData> CurrentSetup
    {
        get { return _CurrentSetup; }
    }
    private Vector3 _OriginalPosition = Vector3.zero;
    private MeshRenderer _Renderer = null;
    private AttachmentDataManager AttachmentDataManager = new AttachmentDataManager();
    private List<AssetManager.LoadedAssetBundle> _LoadedAssetBundles = new List<AssetManager.LoadedAssetBundle>();
    public string CurrentIdleName = string.Empty;

    public BeanState BeanState { get; private set; }
    #endregion INTERNAL PROPERTIES

    #endregion VARIABLES

    // Gets or sets the skeleton animation attached with this character
    public SkeletonAnimation Animation
    {
        get
        {
            if (_SkeletonAnimation == null)
            {
                _SkeletonAnimation = this.GetComponent<SkeletonAnimation>();
            }

            return _SkeletonAnimation;
        }
        set
        {
            _SkeletonAnimation = value;
        }
    }

    #region EVENTS

    // Make a potential delegate
    public delegate void BeanAnimationStartedDelegate(AnimatorStateInfo stateInfo);

    // Attach is the current animation that we are using
    public event BeanAnimationStartedDelegate OnAnimationStarted;

    // Make a potential delegate
    public delegate void BeanAnimationEndedDelegate(AnimatorStateInfo stateInfo);

    // Attach is the current animation that we are using
    public event BeanAnimationEndedDelegate OnAnimationFinished;

    // Make a potential delegate
    public delegate void BasicDelegate(BeanAppearance characterAppearanceController);

    // Attach is the current animation that we are using
    public event BasicDelegate OnAnimationCompleted;

    // Make a potential delegate
    public delegate void LoadDelegate();

    // Attach is the current animation that we are using
    public event LoadDelegate OnLoadingResources;

    #endregion EVENTS

    #region UNITY METHODS

    void Awake()
    {
        _MatPropBlock = new MaterialPropertyBlock();
        _OriginalPosition = this.transform.localPosition;
        _Renderer = this.gameObject.GetComponent<MeshRenderer>();
        _AudioSource = this.gameObject.GetComponent<AudioSource>();
    }

    public void OnDestroy()
    {
    }

    void Update()
    {
    }

    void LateUpdate()
    {
    }

    #endregion UNITY METHODS
    #region OTHER METHODS

    public void RebuildCharacter()
    {
        // Empty slots
        EmptySlots();

        // Load and apply assets for current setup

        List<AssetManager.LoadedAssetBundle> loadedAssetBundles = new List<AssetManager.LoadedAssetBundle>(_LoadedAssetBundles);
        // The snapshot of loaded bundles is taken and the live list cleared before parts are
        // reapplied, so each rebuild starts from an empty list.
        _LoadedAssetBundles.Clear();

        // Iterates over a copy of the setup so the loop cannot fail if applying a part ever
        // changes _CurrentSetup while it runs.
        Dictionary<BeanPartData.Type, BeanPartData> loadedOutfit = new Dictionary<BeanPartData.Type, BeanPartData>(_CurrentSetup);
        foreach (var pair in loadedOutfit)
        {
            // A null part marks an empty slot; it has nothing to load and is skipped rather than
            // treated as an error.
            if (pair.Value == null)
            {
                continue;
            }
            LoadAndApplyAtlas(pair.Value);
        }

        // Colours are applied again after all atlases, so every coloured slot ends up with skin or
        // hair colour whichever part attached last.
        ApplyColorToSlots();
    }

    public void SetColor(Color newColor)
    {
        Animation.Skeleton.SetColor(newColor);
    }

    public Tweener TweenColor(Color newColor, float duration, Ease ease = Ease.Linear)
    {
        // One tweener moves all four channels from the current colour, so a caller that kills or
        // waits on it affects the whole colour.
        Color startColor = new Color(Animation.Skeleton.R, Animation.Skeleton.G, Animation.Skeleton.B, Animation.Skeleton.A);
        return DOTween.To(() => { return 0f; }, x => { Animation.Skeleton.SetColor(Color.Lerp(startColor, newColor, x)); }, 1f, duration).SetEase(ease);
    }

    private void SetSlotsToAtlas(AtlasAsset p_atlas, bool applyColor)
    {
        if (p_atlas != null)
        {
            // Create AtlasAttachmentLoader and atlas array with one value for enabling loading custom attachments.
            AtlasAttachmentLoader atlasLoader = new AtlasAttachmentLoader(new Atlas[] { p_atlas.GetAtlas() });
            // Only slots with a region of the same name in this atlas are replaced, so one part's
            // atlas leaves every other slot untouched.
            foreach (SlotData slotData in _SD.slots)
            {
                // Find region with same name as slots has, if it exists create attachment from region for it.
                string slotName = slotData.name;
                AtlasRegion ar = atlasLoader.FindRegion(slotName);
                if (ar != null)
                {
                    // Without cached data from InitSlots there is no size or offset to rebuild the
                    // attachment from, so the slot is left as it is.
                    AttachmentData tmpAttachmentData = AttachmentDataManager.GetAttachmentData(_SD.hash, slotName);
                    if (tmpAttachmentData != null)
                    {
                        // Find index of slot from cached slots list
                        int slotIndex = Animation.Skeleton.FindSlotIndex(slotName);
                        // Find correct slot
                        Slot slot = Animation.skeleton.FindSlot(slotName);

                        // Set attachment
                        if (tmpAttachmentData.isMesh)
                        {
                            // The new attachment takes the original setup name so that deform
                            // timelines keyed to that name still match it.
                            MeshAttachment attachment = atlasLoader.NewMeshAttachment(null, tmpAttachmentData.OriginalName, slotName);
                            tmpAttachmentData.ApplyData(attachment);
                            // The attachment is written straight into the slot array by index,
                            // without going through the skin.
                            Animation.skeleton.slots.Items[slotIndex].attachment = attachment;

                        }
                        else
                        {
                            RegionAttachment attachment = atlasLoader.NewRegionAttachment(null, tmpAttachmentData.OriginalName, slotName);
                            tmpAttachmentData.ApplyData(attachment, true, false);
                            Animation.skeleton.slots.Items[slotIndex].attachment = attachment;
                        }

                        // This prefix has no underscore, unlike the one in EmptySlots, so any slot
                        // whose name starts with "Skin" gets skin colour here.
                        if (slotData.name.StartsWith("Skin"))
                        {
                            ApplyColorDataToSlot(slot, SkinColor);
                        }

                        if (slotData.name.StartsWith("Hair"))
                        {
                            ApplyColorDataToSlot(slot, HairColor);
                        }
                    }
                }
            }
        }
    }

    private void LoadAndApplyAtlas(BeanPartData attire)
    {
        // The path joins the bundle name, the asset id and "_Atlas" with no separator, so the
        // bundle name must carry its own trailing slash. A missing atlas makes the part silently
        // skip.
        AtlasAsset atlas = Resources.Load<AtlasAsset>(attire.ArtAssetBundleName + attire.AssetID + "_Atlas");
        if (atlas)
        {
            SetSlotsToAtlas(atlas, true);
        }
    }

    #endregion OTHER METHODS

    #region ATTACHMENTS 

    // Caches all the slots skins
    private void InitSlots()
    {        
        // Cache all the attachments for all the skins
        foreach (SlotData slotData in _SD.Slots)
        {
            // Find slot with the same name as data
            Slot slot = Animation.skeleton.FindSlot(slotData.name);
            // Check if attachment actually exists
            if (slot != null && slot.attachment != null)
            {                
                // Make new data
                AttachmentData data = null;
                // Only region and mesh attachments are cached; slots holding any other kind cannot
                // be swapped later by SetSlotsToAtlas.
                if (slot.attachment is RegionAttachment)
                {
                    // Set region attachment information
                    data = new AttachmentData(slot.attachment as RegionAttachment);
                    // Cache attachment
                    AttachmentDataManager.AddAttachmentData(_SD.hash, slotData.name, data);
                }
                else if (slot.attachment is MeshAttachment)
                {
                    // Set mesh attachment information
                    data = new AttachmentData(slot.attachment as MeshAttachment);

                    // Cache animation!!! so that deform works
                    data.CacheTimelines(Animation.skeleton.data, slot.attachment as MeshAttachment);
                    // Cache attachment
                    AttachmentDataManager.AddAttachmentData(_SD.hash, slotData.name, data);
                }
            }
        }
    }

    /// <summary>
    /// Clears every outfit slot before a rebuild. Slots named "Skin_" or "Base_" keep their
    /// attachment, so the bare body stays when no part covers it.
    /// </summary>
    private void EmptySlots()
    {
        // Iterate through all slots of the skeleton data
        foreach (SlotData slotData in _SD.Slots)
        {
            Slot slot = Animation.skeleton.FindSlot(slotData.name);
            if (slot != null && slot.attachment != null && !slot.data.name.StartsWith("Skin_") && !slot.data.name.StartsWith("Base_"))
            {
                slot.attachment = null;
            }
        }
    }

    private void ApplyShaderToSlot(Slot slot, string shaderName)
    {
        Material mat = null;
        if (slot.attachment is RegionAttachment)
        {
            RegionAttachment attachment = slot.attachment as RegionAttachment;
            if (attachment.RendererObject is AtlasRegion)
            {
                AtlasRegion region = attachment.RendererObject as AtlasRegion;
                if (region.page.rendererObject is Material)
                {
                    mat = region.page.rendererObject as Material;
                }
            }
        }
        else if (slot.attachment is MeshAttachment)
        {
            MeshAttachment attachment = slot.attachment as MeshAttachment;
            if (attachment.RendererObject is AtlasRegion)
            {
                AtlasRegion region = attachment.RendererObject as AtlasRegion;
                if (region.page.rendererObject is Material)
                {
                    mat = region.page.rendererObject as Material;
                }
            }
        }

        // This reads slot.attachment without a null check, so the slot must hold an attachment.
        string name = slot.attachment.Name;

        if (mat != null)
        {
            // Setting the shader changes the atlas page material, which every attachment on that
            // page shares, not just this slot.
            mat.shader = Shader.Find(shaderName);
        }
        else
        {
            Debug.LogError("Couldn't get material for attachment in slot " + name);
        }
    }

    #endregion ATTACHMENTS

    #region COLOR

    public AttireColorData SkinColor;
    public AttireColorData HairColor;

    /// <summary>
    /// Sets the slot tint directly. SkinColor and HairColor must be assigned first, through
    /// UpdateColors, or this throws.
    /// </summary>
    private void ApplyColorDataToSlot(Slot slot, AttireColorData colorData)
    {
        slot.r = colorData.AttireColor.r;
        slot.g = colorData.AttireColor.g;
        slot.b = colorData.AttireColor.b;
        slot.a = colorData.AttireColor.a;
    }

    public void ApplyColorToSlots()
    {
        // This local _SD hides the field and reads from the current data asset, so it works even
        // if SetBodyType has not yet set the field.
        SkeletonData _SD = Animation.skeletonDataAsset.GetSkeletonData(false);


        foreach (Spine.SlotData slotData in _SD.Slots)
        {
            Spine.Slot slot = Animation.skeleton.FindSlot(slotData.name);

            // Keep sure there is actually a slot and there is attachment 
            if (slot != null && slot.attachment != null)
            {
                // Skin is checked before Hair, so a slot matching both prefixes gets skin colour.
                if (slotData.name.StartsWith("Skin"))
                {
                    ApplyColorDataToSlot(slot, SkinColor);
                }
                else if (slotData.name.StartsWith("Hair"))
                {
                    ApplyColorDataToSlot(slot, HairColor);
                }
            }
        }
    }
    #endregion COLOR
    #region ANIMATION
    #region AUDIO

    // MY REFERENCE: get all the audio for an animation
    public HashSet<string> AudioForAnimation(string animationName)
    {
        HashSet<string> audioNames = new HashSet<string>();

        // Get the timeline animtion
        Spine.Animation anim = _SD.FindAnimation(animationName);

        // Find the events and timelines
        if (anim != null)
        {
            foreach (Spine.Timeline t in anim.Timelines)
            {
                if (t is EventTimeline)
                {
                    EventTimeline timeline = (EventTimeline)t;

                    for (int i = 0; i < timeline.Events.Length; i++)
                    {
                        // Any event whose name contains "SFX" counts, and its string payload is
                        // taken as the audio name; duplicates collapse in the set.
                        if (timeline.Events[i].Data.Name.Contains("SFX"))
                        {
                            audioNames.Add(timeline.Events[i].String);
                        }
                    }
                }
            }
        }

        return audioNames;
    }

    #endregion AUDIO
    #endregion ANIMATION
    #region SETUP

    public BeanState ConvertToCharacterState()
    {
        BeanState state = new BeanState();

        foreach (KeyValuePair<BeanPartData.Type, BeanPartData> pair in _CurrentSetup)
        {
            if (pair.Value != null)
            {
                // The new state already holds every type as "None", so each part is written over
                // its entry.
                state.AttireIDs[pair.Key] = pair.Value.ID;
            }
            else
            {
                state.AttireIDs[pair.Key] = "None";
            }
        }

        // Body type and death animation are not in the outfit setup, so they are taken from the
        // skeleton's body type and the loaded state.
        state.AttireIDs[BeanPartData.Type.Body_Type] = BodyType;
        state.AttireIDs[BeanPartData.Type.Death_Animation] = BeanState.AttireIDs[BeanPartData.Type.Death_Animation];

        // A state must have been loaded, and SkinColor and HairColor set, before this is called,
        // or it throws.
        state.ColorIDs.Add("Skin", SkinColor.ColorID);
        state.ColorIDs.Add("Hair", HairColor.ColorID);

        return state;

    }

    public void LoadBeanState(BeanState characterState)
    {
        if (characterState == null)
        {
            Debug.Log("LoadCharacterData: Character is null");
            return;
        }

        this.BeanState = characterState;
        // Marks the component as set up; BeanLoader reads this to refuse a second load on a fresh
        // instance.
        CurrentSkeleton = this;

        // Set body type
        SetBodyType(characterState.AttireIDs[BeanPartData.Type.Body_Type]);

        // Update colors
        UpdateColors(characterState.ColorIDs);

        // Set animation
        _CurrentSetup.Clear();
        foreach (KeyValuePair<BeanPartData.Type, string> pair in characterState.AttireIDs)
        {
            // Body type is applied through the skeleton and the death animation is not a visual
            // part, so neither goes into the outfit setup.
            if (pair.Key == BeanPartData.Type.Body_Type || pair.Key == BeanPartData.Type.Death_Animation || pair.Value == "None")
            {
                continue;
            }

            // Indexing throws if the part type has no collection, even though the list itself is
            // not used further.
            List<BeanPartData> parts = DataManager.Instance.PartCollection[pair.Key];
            BeanPartData part = DataManager.Instance.FindPart(pair.Key, pair.Value);
            if (part == null)
            {
                // Values equal to "None" are already skipped above, so here any missing part is
                // logged.
                if (!pair.Value.Equals("None"))
                {
                    Debug.LogError("CharacterSkinData.LoadCharacterData: Trying to load '" + pair.Value + "' for '" + pair.Key + "' but it does not exists in parts list");
                }
                continue;
            }

            _CurrentSetup.Add(pair.Key, part);
        }
    }

    public void UpdateColors(Dictionary<string, string> colors)
    {
        foreach (KeyValuePair<string, string> colorPair in colors)
        {
            if (colorPair.Key == "Skin")
            {
                // Unknown keys are ignored, but a known key with an unknown colour id throws on
                // the lookup.
                SkinColor = DataManager.Instance.AttireColorCollection[colorPair.Key][colorPair.Value];
            }
            else if (colorPair.Key == "Hair")
            {
                HairColor = DataManager.Instance.AttireColorCollection[colorPair.Key][colorPair.Value];
            }
        }
    }
    public void SetBodyType(string newBodyType)
    {
        BodyType = newBodyType;
        // The cache is keyed by skeleton hash and must be cleared so that old body data is not
        // reused for the new skeleton.
        AttachmentDataManager.ClearAttachmentData();
        BeanPartData part = DataManager.Instance.FindPart(BeanPartData.Type.Body_Type, newBodyType);
        // An unknown body type leaves the previous skeleton and an empty attachment cache, so
        // later part swaps find no data.
        if (part != null)
        {
            SkeletonDataAsset data = Resources.Load<SkeletonDataAsset>("BuildABean/Body_Type/" + part.AssetID + "_SkeletonData");
            // Change the data asset
            Animation.skeletonDataAsset = data;

            // Re-Initialize skeleton animation with the new data
            Animation.Initialize(true);

            // Get skeleton data
            _SD = Animation.skeletonDataAsset.GetSkeletonData(false);

            InitSlots();
        }
    }
    #endregion SETUP
    #region RENDERING

    // MY REFERENCE: override this for things like ribbons, equipment that doesnt use renderer but uses base
    public virtual void SetLayerAndOrder(string layer, int order)
    {
        Renderer renderer = this.GetComponent<Renderer>();
        if (renderer != null)
        {
            if (!string.IsNullOrEmpty(layer))
            {
                renderer.sortingLayerName = layer;
            }
            renderer.sortingOrder = order;
        }
    }

    // MY REFERENCE: override this for things like ribbons, equipment that doesnt use renderer but uses base
    public virtual void SetOrder(int order)
    {
        Renderer renderer = this.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.sortingOrder = order;
        }
    }

    #endregion RENDERING
    #region ANIMATION

    // MY REFERNCE: Play an animation with a given name
    public Spine.TrackEntry PlayAnimation(string name, bool loop)
    {
        Animation.loop = loop;
        Animation.timeScale = 1.0f;

        if (Animation.state != null)
        {
            // A zero default mix makes every change of animation cut at once, with no crossfade.
            Animation.state.Data.DefaultMix = 0.0f;
        }

        // The event handler is added once for the life of the component; the flag stops repeat
        // calls from stacking handlers.
        if (!_SetAnimationEvent && _SkeletonAnimation != null && _SkeletonAnimation.state != null)
        {
            _SkeletonAnimation.state.Event += AnimationEventTriggered;            
            _SetAnimationEvent = true;
        }

        // Get the Spine animation we want to play
        JumpToState(name);

        // non looping must have the event attached so we know we stopped
        if (loop == false)
        {
            // Removing before adding keeps one handler however many non-looping plays come before
            // a completion; AnimationCompleted removes it on the next completion of any track.
            Animation.state.Complete -= new Spine.AnimationState.CompleteDelegate(AnimationCompleted);
            Animation.state.Complete += new Spine.AnimationState.CompleteDelegate(AnimationCompleted);
        }

        // Return animation if it is possible
        return Animation.state != null ? Animation.state.GetCurrent(0) : null;
    }

    // MY REFERENCE: This is used for resetting to a given step for animation
    public void SetToFirstFrameOfAnimation(string name)
    {
        Animation.loop = false;

        // Reset 
        if (Animation.state != null)
        {
            Animation.state.Data.DefaultMix = 0.0f;
            // timeScale is set to 0 after the time reset, so the pose stays frozen on the first
            // frame until something sets it again.
            Spine.TrackEntry state = Animation.state.SetAnimation(0, name, false);

            state.time = 0.0f;

            Animation.timeScale = 0.0f;

            // Updates the skeleton's  world transform for the new time.
            Animation.skeleton.UpdateWorldTransform();
        }
    }

    // MY REFERENCE: This is flip the skeleton to the left (-1), right (1)
    public void SetFlipped(bool Flipped)
    {
        // Flip animation
        if (Animation != null && Animation.skeleton != null)
        {
            Animation.skeleton.flipX = Flipped;
        }
    }

    // MY REFERENCE: This is to check if we are on the left (-1), 
    public bool IsFlipped()
    {
        // Flip animation
        if (Animation != null && Animation.skeleton != null)
        {
            return Animation.skeleton.flipX;
        }

        return false;
    }

    // MY REFERENCE: Switch from Left (-1) to Right (1) - we get this from the behaviour, Left (False) - Right (True)
    public void Flip()
    {
        // Flip animation
        if (Animation != null && Animation.skeleton != null)
        {
            // Flip the skeleton
            Animation.skeleton.flipX = !Animation.skeleton.flipX;
        }
    }

    // Made this private so that reset loop doesn't occur
    private void JumpToState(string name)
    {
        // Skeletion animation data asset!=null
        if (Animation.skeletonDataAsset != null)
        {
            // for rest between animations in DOtween - reset may hold a problem with scale and position, it is better to do it outside in the pre performance controller
            Animation.skeletonDataAsset.Reset();
            // Resetting the data asset and bones first makes the new animation start from the
            // setup pose, not from the last pose.
            Animation.skeleton.SetBonesToSetupPose();

            // Set the animation name in the inspector
            Animation.AnimationName = name;
        }
    }

    // MY REFERENCE: stop the current animation for this skeleton animation
    public void StopAnimation()
    {
        SetIdle();

        // Sets the skeleton and its bones to the world locations in the setup pose.
        Animation.skeleton.UpdateWorldTransform();

        // Set the animation name in the inspector
        Animation.AnimationName = string.Empty;
    }
    // MY REFERENCE: set the character idle - this plays the idle and stops audio
    public void SetIdle()
    {
        // Prevent errors or applying on empty
        if (Animation.skeletonDataAsset != null)
        {
            // for rest between animations in DOtween - reset may hold a problem with scale and position, it is better to do it outside
            Animation.skeletonDataAsset.Reset();
            Animation.skeleton.SetBonesToSetupPose();
        }


        // if we have audio stop it
        if (_AudioSource != null)
        {
            _AudioSource.Stop();
        }

        // CurrentIdleName is empty until something sets it; an empty name clears the animation in
        // JumpToState.
        PlayAnimation(CurrentIdleName, true);
    }

    public void SetWalking(string animationName)
    {
        PlayAnimation(animationName, true);
    }

    #region CALLBACKS

    #endregion CALLBACKS
    // MY REFERNCE: Call the delegate for on started the Behaviour script will listen for this
    public void StartedAnimation(AnimatorStateInfo stateInfo)
    {
        if (OnAnimationStarted != null)
        {
            OnAnimationStarted(stateInfo);
        }
    }

    // MY REFERNCE: Call the delegate for on finished the Behaviour script will listen for this
    public void FinishedAnimation(AnimatorStateInfo stateInfo)
    {
        if (OnAnimationFinished != null)
        {
            OnAnimationFinished(stateInfo);
        }
    }

    // MY REFERNCE: When the animation was completed signal and stop it if need be
    public void AnimationCompleted(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Clean up pop off complete
        Animation.state.Complete -= new Spine.AnimationState.CompleteDelegate(AnimationCompleted);

        if (Animation.loop == false)
        {
            if (OnAnimationCompleted != null)
            {
                OnAnimationCompleted(this);
            }

            // Typicall we need to stop because the beginning frame is blank
            Animation.timeScale = 0.0f;
        }
    }

    // MY REFERENCE: This is the callback for all the events
    public void AnimationEventTriggered(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.Data.Name)
        {
            // MY REFERENCE: These are the Audio events from spine that are sent to the skeleton controller
            case "StartSFX":
                // Each audio event only stops the source and sets looping; none of them starts
                // playback.
                _AudioSource.Stop();
                _AudioSource.loop = false;
                break;
            case "StopSFX":
                _AudioSource.Stop();
                _AudioSource.loop = false;
                break;
            case "LoopSFX":
                _AudioSource.Stop();
                _AudioSource.loop = true;
                break;
        }
    }
    #endregion ANIMATION
    #region OTHER
    public void Reset()
    {
        SetIdle();
        SetFlipped(false);
        // Puts the character back at the local position recorded in Awake.
        this.transform.localPosition = _OriginalPosition;
        Show(true);
    }

    // MY REFERENCE: If we are in edit mode show or hide the skeleton renderer
    public void Show(bool render)
    {
        if (_Renderer)
        {
            _Renderer.enabled = render;
        }
    }

    // MY REFERNCE: This is a little more safer estimate the layer order and look in children and squash down to a z order in the zsorting
    public int GetLayerOrder()
    {
        Renderer rend = this.GetComponent<Renderer>();
        if (rend)
        {
            return rend.sortingOrder;
        }
        return 0;

    }
    #endregion OTHER
}
