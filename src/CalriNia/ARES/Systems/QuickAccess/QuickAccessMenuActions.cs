/*
 * Holds one public delegate per quick access menu command. QuickAccessMenuController subscribes
 * the menu's events to these fields when the menu is built. Assign handlers before then, because
 * later assignments do not reach an existing menu.
 */
using CalriNia.VeldeLin.Core.GUI;
using System;

namespace CalriNia.ARES.Systems.QuickAccess
{
    public class QuickAccessMenuActions : CalriNiaGUIActions
    {
        #region Actions

        public Action StartRealignSpaceManually;
        public Action StartLoadSpace;
        /// <summary>
        /// Wired to the menu's StartUndo event; StartDeSelectAll likewise feeds StartDeselectAll.
        /// </summary>
        public Action Undo;
        public Action StartLoadObject;
        public Action StartRealignSpaceByQR;
        public Action StartGrab;
        public Action StartBoundingBox;
        public Action StartMove;
        public Action StartRotate;
        public Action StartScale;
        public Action StartTapToPlace;
        public Action StartDeSelectAll;
        public Action StartReplace;
        public Action StartRemove;
        public Action StartInvert;
        public Action StartIntersect;
        public Action StartAdd;
        public Action StartSelectRoot;
        public Action StartSelectAll;
        public Action SetUndoButtonState;
        public Action EnableDisableViewDistance;
        public Action ScaleUpViewDistance;
        public Action ScaleDownViewDistance;
        #endregion
    }
}
