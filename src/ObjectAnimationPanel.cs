/*
 * Drives a mixed-reality control panel for object animations. It fills a drop-down with the
 * manager's animated objects and a scrollable list with the selected behaviour's clips, then
 * forwards play, pause, stop, next, previous, loop and scrub input to that behaviour. Input goes
 * out through the behaviour's PressButton_ and Set calls, and state comes back through its events,
 * which switch play/pause buttons, move the sliders, highlight and scroll to the active clip and
 * set the loop toggles. Only the currently selected behaviour is subscribed, and a switch
 * unsubscribes the old one first. Every transport control exists twice, on the attached panel and
 * on a detachable one, and both sets share the same handlers.
 */
using CalriNia.ARES.GlobalGUI;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.Runtime.Systems.ObjectAnimation;
using CalriNia.ARES.Systems.Tools.ObjectAnimation;
using CalriNia.VeldeLin.Core.Application;
using Microsoft.MixedReality.Toolkit.UI;
using ModestTree;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class ObjectAnimationPanel : MonoBehaviour
{
    /// <summary>
    /// Source of the animated-object list, the focused behaviour and the change events; Start reads
    /// it without a null check, so injection must be done before Start runs.
    /// </summary>
    [Inject] private ObjectAnimationsManager _objectAnimationsManager;

    [SerializeField] private CanvasRegularDropDown _selectedObjectDropDown;
    [SerializeField] private AresScrollableList _animationClipsScrollableList;
    [SerializeField] private Interactable PlayButton;
    [SerializeField] private Interactable PauseButton;
    [SerializeField] private Interactable StopButton;
    [SerializeField] private Interactable PlayNextClipButton;
    [SerializeField] private Interactable PlayPreviousClipButton;
    [SerializeField] private PinchSlider PlayBarSlider;
    [SerializeField] private CalriNia.ARES.GlobalGUI.Slider.CalriNiaSlider PlaySlider;
    /// <summary>
    /// Three-state toggle whose CurrentDimension is written from the behaviour's replay mode and
    /// cast back to ReplayMode when pressed.
    /// </summary>
    [SerializeField] private Interactable LoopToggle;

    //Detached Panel
    [SerializeField] private Interactable DetachedPlayButton;
    [SerializeField] private Interactable DetachedPauseButton;
    [SerializeField] private Interactable DetachedStopButton;
    [SerializeField] private Interactable DetachedPlayNextClipButton;
    [SerializeField] private Interactable DetachedPlayPreviousClipButton;
    /// <summary>
    /// Shares the attached play bar's handlers, so grabbing either slider pauses and resumes
    /// playback the same way.
    /// </summary>
    [SerializeField] private PinchSlider DetachedPlayBarSlider;
    [SerializeField] private CalriNia.ARES.GlobalGUI.Slider.CalriNiaSlider DetachedPlaySlider;
    [SerializeField] private Interactable DetachedLoopToggle;


    [SerializeField] private Interactable DetachButton;
    [SerializeField] private Interactable AttachButton;
    [SerializeField] private Interactable DockButton;

    /// <summary>
    /// Parent the detached panel returns to and snaps onto when it is attached again.
    /// </summary>
    [SerializeField] private Transform AttachPanelAnchor;
    [SerializeField] private GameObject PlayButtons;
    /// <summary>
    /// Holds the detached controls; ShowDetachedGui moves it between AttachPanelAnchor and the app
    /// UI root.
    /// </summary>
    [SerializeField] private GameObject DetachedPanel;
    /// <summary>
    /// Shown only while the manager reports no animation behaviours.
    /// </summary>
    [SerializeField] private GameObject NoAnimationsOverlay;

    private List<AnimationBehaviour> currentAnimationBehaviours;
    private AnimationBehaviour _selectedAnimationBehaviour;
    /// <summary>
    /// Refreshed by GetAnimationListItemDataList; ScrollToItemWithTopId reads its Count, so it
    /// reflects the clips of the last list rebuild.
    /// </summary>
    private List<AnimationClip> currentAnimationClipList;
    /// <summary>
    /// Kept so that a scroll can rebuild its page with the same clip still highlighted.
    /// </summary>
    private int _highlightedClipIndex;

    GameObject DetachedPanelHelperAnchor;

    /// <summary>
    /// While true, time updates from the behaviour do not move the sliders.
    /// </summary>
    private bool _isSliderGrabbed;
    private bool _isPlaying;
    /// <summary>
    /// Play state captured at grab time so that releasing the slider can resume playback.
    /// </summary>
    private bool _isPlayingWhenGrabbed;
    private bool _isPanelDetached;
    bool playedWhenGrabbed = false;
    private float _manualSliderValue;

    private void Start()
    {
        PlayButton.OnClick.AddListener(Play);
        PauseButton.OnClick.AddListener(Pause);
        StopButton.OnClick.AddListener(Stop);
        PlayNextClipButton.OnClick.AddListener(PlayNext);
        PlayPreviousClipButton.OnClick.AddListener(PlayPrevious);

        // Three states, one for each value that OnToggleLoopButton casts to ReplayMode and
        // OnReplayModeChanged writes back.
        LoopToggle.NumOfDimensions = 3;

        DetachedPlayButton.OnClick.AddListener(Play);
        DetachedPauseButton.OnClick.AddListener(Pause);
        DetachedStopButton.OnClick.AddListener(Stop);
        DetachedPlayNextClipButton.OnClick.AddListener(PlayNext);
        DetachedPlayPreviousClipButton.OnClick.AddListener(PlayPrevious);

        DetachedLoopToggle.NumOfDimensions = 3;

        PlayBarSlider.OnInteractionStarted.AddListener(OnSliderInterActionStarted);
        PlayBarSlider.OnInteractionEnded.AddListener(OnSliderInteractionReleased);
        PlayBarSlider.OnValueUpdated.AddListener(OnSliderValueChanged);

        DetachedPlayBarSlider.OnInteractionStarted.AddListener(OnSliderInterActionStarted);
        DetachedPlayBarSlider.OnInteractionEnded.AddListener(OnSliderInteractionReleased);
        DetachedPlayBarSlider.OnValueUpdated.AddListener(OnSliderValueChanged);

        // Removed again in OnDestroy, as are all other subscriptions made here.
        _objectAnimationsManager.OnAnimatedObjectsListChanged += ObjectAnimationManager_OnAnimatedObjectListChanged;
        _objectAnimationsManager.OnCurrentAnimationBehaviourChanged += ObjectAnimationsManager_OnCurrentAnimationBehaviourChanged;

        _selectedAnimationBehaviour = _objectAnimationsManager.CurrentlyFocusedAnimationBehaviour;

        if (_selectedAnimationBehaviour)
        {
            _selectedAnimationBehaviour.OnClipSliderTimeUpdate += SelectedAnimationBehaviour_OnClipSliderTimeUpdate;
            _selectedAnimationBehaviour.OnClipIndexChanged += SelectedAnimationBehaviour_OnClipIndexChanged;
            _selectedAnimationBehaviour.OnIsPlaying += SelectedAnimationBehaviour_OnIsPlaying;
            _selectedAnimationBehaviour.OnReplayModeChanged += SelectedAnimationBehaviour_OnReplayModeChanged;

            // Raises OnReplayModeChanged at once so the loop toggles show the current mode without
            // waiting for a change.
            _selectedAnimationBehaviour.TriggerReplayModeEvent();
        }

        // Clicking a clip row calls OnAnimationClipSelected with that row's item.
        _animationClipsScrollableList.ListItemActionContainer = new GenericListItemActionContainer<AnimationListItemDataContainer>
        {
            ItemSelected = OnAnimationClipSelected
        };

        _animationClipsScrollableList.VerticalScrolled += ScrollableAnimationClips_VerticalScroll;

        DetachButton.OnClick.AddListener(DetachAnimationPanel);
        AttachButton.OnClick.AddListener(AttachAnimationPanel);
        DockButton.OnClick.AddListener(AttachAnimationPanel);

        // Builds the object drop-down, then the clip list with the first clip highlighted.
        UpdateObjectSelection_DropDownList();
        UpdateClipsList(0);
    }

    private void OnDestroy()
    {
        PlayButton.OnClick.RemoveListener(Play);
        PauseButton.OnClick.RemoveListener(Pause);
        StopButton.OnClick.RemoveListener(Stop);
        PlayNextClipButton.OnClick.RemoveListener(PlayNext);
        PlayPreviousClipButton.OnClick.RemoveListener(PlayPrevious);

        DetachedPlayButton.OnClick.RemoveListener(Play);
        DetachedPauseButton.OnClick.RemoveListener(Pause);
        DetachedStopButton.OnClick.RemoveListener(Stop);
        DetachedPlayNextClipButton.OnClick.RemoveListener(PlayNext);
        DetachedPlayPreviousClipButton.OnClick.RemoveListener(PlayPrevious);

        PlayBarSlider.OnInteractionStarted.RemoveListener(OnSliderInterActionStarted);
        PlayBarSlider.OnInteractionEnded.RemoveListener(OnSliderInteractionReleased);
        PlayBarSlider.OnValueUpdated.RemoveListener(OnSliderValueChanged);

        DetachedPlayBarSlider.OnInteractionStarted.RemoveListener(OnSliderInterActionStarted);
        DetachedPlayBarSlider.OnInteractionEnded.RemoveListener(OnSliderInteractionReleased);
        DetachedPlayBarSlider.OnValueUpdated.RemoveListener(OnSliderValueChanged);

        _objectAnimationsManager.OnAnimatedObjectsListChanged -= ObjectAnimationManager_OnAnimatedObjectListChanged;
        _objectAnimationsManager.OnCurrentAnimationBehaviourChanged -= ObjectAnimationsManager_OnCurrentAnimationBehaviourChanged;

        // A destroyed behaviour tests false in Unity, so its events are only detached while it is
        // still alive.
        if (_selectedAnimationBehaviour)
        {
            _selectedAnimationBehaviour.OnClipSliderTimeUpdate -= SelectedAnimationBehaviour_OnClipSliderTimeUpdate;
        }
        if (_selectedAnimationBehaviour)
        {
            _selectedAnimationBehaviour.OnClipIndexChanged -= SelectedAnimationBehaviour_OnClipIndexChanged;
        }
        if (_selectedAnimationBehaviour)
        {
            _selectedAnimationBehaviour.OnIsPlaying -= SelectedAnimationBehaviour_OnIsPlaying;
        }

        if (_selectedAnimationBehaviour)
        {
            _selectedAnimationBehaviour.OnReplayModeChanged -= SelectedAnimationBehaviour_OnReplayModeChanged;
        }

        DetachButton.OnClick.RemoveListener(DetachAnimationPanel);
        AttachButton.OnClick.RemoveListener(AttachAnimationPanel);
        
        _animationClipsScrollableList.VerticalScrolled -= ScrollableAnimationClips_VerticalScroll;

        DockButton.OnClick.RemoveListener(AttachAnimationPanel);

        // When detached the panel sits under the app UI root, outside this object's hierarchy, so
        // it would outlive this component unless destroyed here.
        if (_isPanelDetached)
        {
            Destroy(DetachedPanel);
        }
    }

    private void ObjectAnimationManager_OnAnimatedObjectListChanged()
    {

        UpdateObjectSelection_DropDownList();
    }

    private void ObjectAnimationsManager_OnCurrentAnimationBehaviourChanged(AnimationBehaviour animationBehaviour)
    {
        // Unsubscribing from the previous behaviour first stops its events from driving this panel
        // after the switch.
        if (_selectedAnimationBehaviour)
        {
            _selectedAnimationBehaviour.OnClipSliderTimeUpdate -= SelectedAnimationBehaviour_OnClipSliderTimeUpdate;
            _selectedAnimationBehaviour.OnClipIndexChanged -= SelectedAnimationBehaviour_OnClipIndexChanged;
            _selectedAnimationBehaviour.OnIsPlaying -= SelectedAnimationBehaviour_OnIsPlaying;
            _selectedAnimationBehaviour.OnReplayModeChanged -= SelectedAnimationBehaviour_OnReplayModeChanged;
        }
        _selectedAnimationBehaviour = animationBehaviour;

        if (_selectedAnimationBehaviour)
        {
            _selectedAnimationBehaviour.OnClipSliderTimeUpdate += SelectedAnimationBehaviour_OnClipSliderTimeUpdate;
            _selectedAnimationBehaviour.OnClipIndexChanged += SelectedAnimationBehaviour_OnClipIndexChanged;
            _selectedAnimationBehaviour.OnIsPlaying += SelectedAnimationBehaviour_OnIsPlaying;
            _selectedAnimationBehaviour.OnReplayModeChanged += SelectedAnimationBehaviour_OnReplayModeChanged;

            _selectedAnimationBehaviour.TriggerReplayModeEvent();
        }
        // Rebuilds the list for the new behaviour with index 0 highlighted; the list is empty if
        // the new behaviour is null.
        UpdateClipsList(0);
    }

    private void SelectedAnimationBehaviour_OnClipSliderTimeUpdate(float sliderTime)
    {
        UpdateSlider(sliderTime);
    }

    private void SelectedAnimationBehaviour_OnClipIndexChanged(int highlightIndex)
    {
        _highlightedClipIndex = highlightIndex;

        // Rebuilds the whole list so that only the new index is marked highlighted.
        var animationListItemDataList = GetAnimationListItemDataList(highlightIndex);

        var objectList = animationListItemDataList.ToObjectList();
        _animationClipsScrollableList.UpdateListItems(objectList, 0, animationListItemDataList.Count);

        // Scrolls so the highlighted clip sits in the last visible row: with 5 visible rows and
        // highlight 7 this gives 7 - 4 = 3, so rows 3 to 7 show; highlight 2 gives a negative
        // value, which is clamped to 0.
        int index = ((highlightIndex - (_animationClipsScrollableList.VisibleItemCount - 1)) < 0 ? 0 
            : (highlightIndex - (_animationClipsScrollableList.VisibleItemCount - 1)));

        _animationClipsScrollableList.ScrollVerticalValueAbsolute(index);
    }

    private void SelectedAnimationBehaviour_OnIsPlaying(bool isPlaying)
    {
        // Remembered so that a slider grab knows whether to resume afterwards.
        _isPlaying = isPlaying;

        // Keeps exactly one of play and pause visible on each panel.
        PlayButton.gameObject.SetActive(!isPlaying);
        PauseButton.gameObject.SetActive(isPlaying);

        DetachedPlayButton.gameObject.SetActive(!isPlaying);
        DetachedPauseButton.gameObject.SetActive(isPlaying);
    }

    private void SelectedAnimationBehaviour_OnReplayModeChanged(int replayMode)
    {
        LoopToggle.CurrentDimension = replayMode;
        DetachedLoopToggle.CurrentDimension = replayMode;
    }

    //Different from the GenericListDropDown, because we need to set the selectedAnimationBehaviour depending on the selected drop down item index
    private void UpdateObjectSelection_DropDownList()
    {
        // The drop-down follows this list's order, so a chosen drop-down index goes straight to
        // SetSelectedAnimationBehaviour.
        currentAnimationBehaviours = _objectAnimationsManager.AnimationBehaviours;

        List<DropDownItemContainer> items = new List<DropDownItemContainer>();
        int selectedIndex = _objectAnimationsManager.GetCurrentAnimationBehaviour_Index();

        foreach(var animationBehaviour in currentAnimationBehaviours)
        {
            // Objects whose parent is named "Space Objects" are listed by their own name, all
            // others by their parent's name; a parent transform is required here.
            string parentObjectName = animationBehaviour.transform.parent.gameObject.name;
            DropDownItemContainer newItem = new DropDownItemContainer
            {
                UseLocaID = false,
                UseIcon = false,
                UseText = true,
                Text = (parentObjectName == "Space Objects" ? animationBehaviour.gameObject.name : parentObjectName)
            };

            items.Add(newItem);
        }
        // With no behaviours, the controls are disabled, the overlay is shown and a single "---"
        // placeholder keeps the drop-down from being empty.
        bool shouldEnableUI = !items.IsEmpty();
        EnableUI(shouldEnableUI);
        if (!shouldEnableUI)
        {
            items.Add(new DropDownItemContainer
            {
                UseIcon = false,
                UseText = true,
                UseLocaID = false,
                Text = "---"
            });
        }

        // selectedIndex from the manager marks the current behaviour as the chosen item.
        _selectedObjectDropDown.InitializeDropDownItems(items, i => OnAnimationObjectSelected(i), selectedIndex);
    }

    /// <summary>
    /// Unlike the clip-index event handler, this rebuild does not scroll the list.
    /// </summary>
    private void UpdateClipsList(int highlightIndex)
    {
        _highlightedClipIndex = highlightIndex;

        var animationListItemDataList = GetAnimationListItemDataList(highlightIndex);

        var objectList = animationListItemDataList.ToObjectList();
        _animationClipsScrollableList.UpdateListItems(objectList, 0, animationListItemDataList.Count);
    }

    private void ScrollableAnimationClips_VerticalScroll(object sender, VerticalScrollUpdateIDEventArgs args)
    {
        ScrollToItemWithTopId(args.NewTopID);
    }

    /// <summary>
    /// Rebuilds only the page that starts at topId.
    /// </summary>
    private void ScrollToItemWithTopId(int topId)
    {
        int index = topId;
        int targetCount = _animationClipsScrollableList.TargetItemCount;
        int animationClipsCount = currentAnimationClipList.Count;

        // Example with 10 clips and TargetItemCount 4: topId 3 gives 4 items (3 to 6); topId 8
        // gives 8 + 4 >= 10, so 10 - 8 = 2 items (8 and 9).
        int amount = index + targetCount >= animationClipsCount ? animationClipsCount - index : targetCount;

        // Builds the full list and slices out the page; this call also refreshes
        // currentAnimationClipList after its Count was read above.
        var animationListItemDataList = GetAnimationListItemDataList(_highlightedClipIndex).GetRange(index, amount);
        var objectList = animationListItemDataList.ToObjectList();

        // The start index and total count tell the list where this page sits.
        _animationClipsScrollableList.UpdateListItems(objectList, index, animationClipsCount);
    }

    private List<AnimationListItemDataContainer> GetAnimationListItemDataList(int hightlightIndex)
    {
        List<AnimationListItemDataContainer> animationListItemDataList = new List<AnimationListItemDataContainer>();
        
        if (_selectedAnimationBehaviour)
        {
            currentAnimationClipList = _selectedAnimationBehaviour.AnimationClips;

            // If AnimationClips is null, comparing i with a null Count is false, so the loop does
            // not run and the result is empty.
            for (int i = 0; i < currentAnimationClipList?.Count; i++)
            {
                animationListItemDataList.Add(new AnimationListItemDataContainer
                {
                    AnimationClip = currentAnimationClipList[i],
                    IsHighlighted = (hightlightIndex == i)
                });
            }
        }

        // Empty when no behaviour is selected.
        return animationListItemDataList;
    }

    private void UpdateSlider(float normalizedClipTime)
    {
        // Skipped while the user drags, so playback does not pull the thumb back;
        // SetValueWithoutNotify keeps these writes from raising value events.
        if (!_isSliderGrabbed)
        {
            PlaySlider.SetValueWithoutNotify(normalizedClipTime);
            DetachedPlaySlider.SetValueWithoutNotify(normalizedClipTime);
        }
    }

    void OnAnimationClipSelected(GenericListItem<AnimationListItemDataContainer> animationClipListItem)
    {
        if (_selectedAnimationBehaviour)
        {
            var objectData = (AnimationListItemDataContainer)animationClipListItem.Value;

            // The highlight change comes back through OnClipIndexChanged, not from here.
            _selectedAnimationBehaviour.SetSelectedClip(objectData.AnimationClip);
        }
    }

    void OnAnimationObjectSelected(int index)
    {
        _objectAnimationsManager.SetSelectedAnimationBehaviour(index);
    }

    void EnableUI(bool shouldEnableUI)
    {
        // Changes the overlay and the enabled flag of the attached panel's transport buttons.
        NoAnimationsOverlay.SetActive(!shouldEnableUI);

        PlayButton.enabled = shouldEnableUI;
        PauseButton.enabled = shouldEnableUI;
        StopButton.enabled = shouldEnableUI;
        PlayNextClipButton.enabled = shouldEnableUI;
        PlayPreviousClipButton.enabled = shouldEnableUI;
    }

    void DetachAnimationPanel()
    {
        ShowDetachedGui(true);
    }

    void AttachAnimationPanel()
    {
        ShowDetachedGui(false);
    }

    void ShowDetachedGui(bool panelDetached)
    {
        // Hides the attached transport row while detached and shows the dock button only while
        // detached, with the detach button only while attached.
        PlayButtons.SetActive(!panelDetached);
        DockButton.gameObject.SetActive(panelDetached);

        _isPanelDetached = panelDetached;

        DetachButton.gameObject.SetActive(!panelDetached);

        if (panelDetached)
        {
            // Zeroing the local pose while still under the anchor places the panel on the anchor;
            // SetParent with worldPositionStays true keeps that world pose under the app UI root.
            DetachedPanel.transform.localPosition = Vector3.zero;
            DetachedPanel.transform.localRotation = Quaternion.Euler(0, 0, 0);

            DetachedPanel.transform.SetParent(CalnoDex.AppWorldService.AppUi, true);
        }
        else
        {
            // Reparents first, then zeroes the local pose so the panel snaps onto the anchor.
            DetachedPanel.transform.SetParent(AttachPanelAnchor.transform);

            DetachedPanel.transform.localPosition = Vector3.zero;
            DetachedPanel.transform.localRotation = Quaternion.identity;
        }        

        DetachedPanel.SetActive(panelDetached);
    }

    /// <summary>
    /// This handler and the other transport handlers do nothing when no behaviour is selected.
    /// </summary>
    private void Play()
    {
        if (_selectedAnimationBehaviour)
        {
            _selectedAnimationBehaviour.PressButton_Play();
        }
    }

    private void Pause()
    {
        if (_selectedAnimationBehaviour)
        {
            _selectedAnimationBehaviour.PressButton_Pause();
        }
    }

    private void Stop()
    {
        if (_selectedAnimationBehaviour)
        {
        _selectedAnimationBehaviour.PressButton_Stop();
        }
        
    }

    private void PlayNext()
    {
        if (_selectedAnimationBehaviour)
        {
        _selectedAnimationBehaviour.PressButton_PlayNext();
        }
    }

    private void PlayPrevious()
    {
        if (_selectedAnimationBehaviour)
        {
        _selectedAnimationBehaviour.PressButton_PlayPrevious();
        }
    }

    private void OnSliderInterActionStarted(SliderEventData eventData)
    {
       _isSliderGrabbed = true;
        _isPlayingWhenGrabbed = _isPlaying;
        // Pausing on grab stops playback from moving the clip while the user scrubs.
        Pause();
    }

    private void OnSliderInteractionReleased(SliderEventData eventData)
    {
        _isSliderGrabbed = false;

        // Resumes only if playback was running at grab time, then jumps to the released value.
        if (_isPlayingWhenGrabbed)
        {
            Play();
        }

        if (_selectedAnimationBehaviour)
        {
        _selectedAnimationBehaviour.SetClipTime(eventData.NewValue);
        }
    }

    void OnSliderValueChanged(SliderEventData args)
    {
        // Latest value during a drag; the release handler uses the event's own NewValue instead.
        _manualSliderValue = args.NewValue;
    }

    public void OnToggleLoopButton(GameObject pressedLoopButton)
    {
        // The toggle's dimension order must match ReplayMode's values for this cast to pick the
        // right mode.
        ReplayMode replayMode = (ReplayMode)pressedLoopButton.GetComponent<Interactable>().CurrentDimension;

        if (_selectedAnimationBehaviour)
        {
            _selectedAnimationBehaviour.SetReplayMode(replayMode);
        }
    }
}
