using System;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.ToolTips;
using Sirenix.OdinInspector;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.Assembly.Core
{
  /// <summary>
  /// Creates, tracks and destroys numbered tooltips and applies the order display setting to them.
  /// </summary>
  [Serializable]
  internal class ToolTipManager
  {
    #region Inspector Properties

    [ShowInInspector]
    internal ToolTipDisplaySetting DisplaySetting { get; private set; }

    [ShowInInspector]
    public bool IsInitialized => _toolTipPrefab != null;

    [ShowInInspector]
    public bool IsManagingToolTips => ToolTipHandlers?.Any() ?? true;

    #endregion Inspector Properties

    #region Backing Fields

    private GameObject _toolTipPrefab;

    #endregion Backing Fields

    internal System.Collections.Generic.List<ToolTipHandler> ToolTipHandlers = new System.Collections.Generic.List<ToolTipHandler>();

    public ToolTipManager()
    {
    }

    /// <summary>
    /// Only this constructor subscribes to order refreshes; the parameterless constructor followed
    /// by Init does not.
    /// </summary>
    public ToolTipManager(GameObject toolTipPrefab)
    {
      _toolTipPrefab = toolTipPrefab;

      // Refresh the order position tool tips
      AttachmentManager.CurrentOrderRefreshed += (_, _) =>
      {
        // Reuses the last showOrder passed to RefreshToolTipVisibility, which starts as true.
        RefreshToolTipVisibility(_showOrder);
      };
    }

    internal void Init(GameObject toolTipPrefab)
    {
      _toolTipPrefab = toolTipPrefab;
    }


    internal async Task ResetToolTipsAsync()
    {
      // loop in backward order as the list is a "First In Last Out"
      for (var i = ToolTipHandlers.Count - 1; i >= 0; i--)
      {
        var toolTipHandler = ToolTipHandlers[i];
        var toolTipGo = toolTipHandler.gameObject;

        // Each target is cleared and awaited before its tooltip is removed and destroyed.
        await toolTipHandler.SetTargetAttachableAsync(null);

        // Going backward keeps the remaining lower indices valid while removing by index.
        ToolTipHandlers.RemoveAt(i);
        UnityEngine.Object.Destroy(toolTipGo);
      }
    }

    internal void SetOrderVisibilityBasedOnSettings(bool showOrder, TrainingDifficulty difficulty)
    {
      // ShowAttached when the order is shown, otherwise HideAll.
      DisplaySetting = showOrder
        ? ToolTipDisplaySetting.ShowAttached
        : ToolTipDisplaySetting.HideAll;

      // Assure that all tool tips are refreshed with the new logic
      RefreshToolTipVisibility(showOrder);
    }

    private bool _showOrder = true;

    internal void RefreshToolTipVisibility(bool showOrder)
    {
      // backup the last setting, as it is only updated through this function or "attachable logic"
      // therefore it also handles the 100% failed update of the simple remaining parts Out Of Order Warning
      _showOrder = showOrder;
      foreach (var toolTip in ToolTipHandlers)
      {
        toolTip.HandleOrderVisibility(showOrder, toolTip.IsAttached, DisplaySetting);
      }
    }

    /// <summary>
    /// ShowAttached shows a tooltip only while its part is attached; HideAll and any other value
    /// hide it.
    /// </summary>
    internal static bool GetDisplayStatus(bool isAttached, ToolTipDisplaySetting displaySetting)
    {
      switch (displaySetting)
      {
        case ToolTipDisplaySetting.ShowAttached:
          return isAttached;
        case ToolTipDisplaySetting.HideAll:
          return false;
        default:
          return false;
      }
    }

    #region Tool Tip Creation

    internal async Task<ToolTipHandler> CreateToolTipAsync(AttachmentData attachmentData, bool forceActive = false)
    {
      var toolTipHandler = CreateToolTip(attachmentData.Attachable, forceActive);

      // Apply initial setting in case the setting has changed since the start of the manager
      ApplyInitialDisplaySettings(toolTipHandler);

      // small delay so that the modular system has time to assign the index
      // this also creates the look for the delayed appearance of the tooltips.
      await Task.Delay(TimeSpan.FromSeconds(0.5));
      // The index is set after the 0.5 s delay, once the modular system has had time to assign it.
      toolTipHandler.SetToolTip(attachmentData.Index);

      // prevent adding it multiple times
      if (!ToolTipHandlers.Contains(toolTipHandler))
        ToolTipHandlers.Add(toolTipHandler);

      toolTipHandler.OnDestructionRequested += DestroyToolTip;

      return toolTipHandler;
    }

    internal ToolTipHandler CreateToolTip(Attachable attachable, bool forceActive = false)
    {
      // For a screw, the tooltip targets its OriginalScrew and is stored on that screw, not on the
      // passed attachable.
      if (typeof(Screw).IsAssignableFrom(attachable.GetType()))
      {
        var screwCounterPart = ((Screw)attachable).OriginalScrew;
        screwCounterPart.ToolTipHandler = CreateToolTip(screwCounterPart.gameObject, screwCounterPart.Index, forceActive);
        return screwCounterPart.ToolTipHandler;
      }

      var toolTipHandler = Object.Instantiate(_toolTipPrefab)
        .GetComponent<ToolTipHandler>();

      // Apply initial setting in case the setting has changed since the start of the manager
      ApplyInitialDisplaySettings(toolTipHandler);

      toolTipHandler.SetTargetAttachableAsync(attachable);

      if (forceActive)
        toolTipHandler.gameObject.SetActive(true);

      ToolTipHandlers.Add(toolTipHandler);
      toolTipHandler.IsManaged = true;

      return toolTipHandler;
    }

    internal ToolTipHandler CreateToolTip(GameObject targetGo, int index,
      bool forceActive = false, bool saveToManagedToolTips = true, Attachable referenceAttachable = null)
    {
      var toolTipHandler = Object
        .Instantiate(_toolTipPrefab)
        .GetComponent<ToolTipHandler>();

      toolTipHandler.SetTargetGameObjectAsync(targetGo, index);
      if (forceActive)
        toolTipHandler.gameObject.SetActive(true);

      // Only managed handlers are listed, and DestroyToolTip removes a handler from the list only
      // when IsManaged is set.
      if (saveToManagedToolTips)
      {
        ToolTipHandlers.Add(toolTipHandler);
        toolTipHandler.IsManaged = true;
      }

      // Apply initial setting in case the setting has changed since the start of the manager
      ApplyInitialDisplaySettings(toolTipHandler);

      if (referenceAttachable != null)
        toolTipHandler.Attachable = referenceAttachable;

      toolTipHandler.OnDestructionRequested += DestroyToolTip;

      return toolTipHandler;
    }

    #endregion Tool Tip Creation

    #region Tool Tip Setup

    private void ApplyInitialDisplaySettings(ToolTipHandler targetHandler)
    {
      targetHandler.DisplaySetting = DisplaySetting;
    }

    #endregion Tool Tip Setup

    #region Tool Tip Destruction

    private void DestroyToolTip(ToolTipHandler toolTipHandler)
    {
      // Final destruction is left to this point for stop usage of the destroyed Component
      if (toolTipHandler == null)
      {
        Debug.LogWarning("The ToolTipHandler was already destroyed!");
      }

      toolTipHandler.OnDestructionRequested -= DestroyToolTip;
      if (toolTipHandler.IsManaged)
        ToolTipHandlers.Remove(toolTipHandler);

      Object.Destroy(toolTipHandler.gameObject);
    }

    #endregion Tool Tip Destruction
  }
}
