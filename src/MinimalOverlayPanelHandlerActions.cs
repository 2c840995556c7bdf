/*
 * Declares IsarOverlayPanelHandlerActions under this name without changing any inherited behavior.
 */
using CalriNia.ARES.Systems.IsarIntegration;
using UnityEngine;

public class MinimalOverlayPanelHandlerActions : IsarOverlayPanelHandlerActions
{
   
}
