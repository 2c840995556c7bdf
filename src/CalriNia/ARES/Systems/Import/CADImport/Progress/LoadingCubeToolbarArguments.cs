/*
 * Carries the callbacks and choice lists for the loading cube toolbar. The base constructor is
 * protected, so arguments are built through the bounding-box subclass. Its constructor copies the
 * four option lists and their selected indices from an ImportSettingProps value. PreviewScale, the
 * apply handlers and IsLocalized are left unset for the caller to assign.
 */
using System;
using System.Collections.Generic;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    public class LoadingCubeToolbarArguments
    {
        public Action Confirm;
        public Action Cancel;
        public Action Delete;

        protected LoadingCubeToolbarArguments(Action confirm, Action cancel, Action delete)
        {
            Confirm = confirm;
            Cancel = cancel;
            Delete = delete;
        }
    }
    public class BoundingBoxLoadingCubeToolbarArguments : LoadingCubeToolbarArguments
    {
        public Action PreviewScale;
        public EventHandler<int> ApplyScale;
        public EventHandler<int> ApplyUpVector;
        public EventHandler<int> ApplyImportUnit;
        public EventHandler<int> ApplyObjectPosition;
        /// <summary>
        /// Read twice by ARESObjectLoader.InitializeToolBar: once with the apply actions and once
        /// for SetMirrorAction.
        /// </summary>
        public EventHandler<MirrorAxis> ApplyMirrorAxis;
        
        public readonly List<string> ScaleIds;
        public readonly int ScaleSelectedIndex;
        
        public readonly List<string> UpVectorIds;
        public readonly int UpVectorSelectedIndex;
        
        public readonly List<string> ImportUnitIds;
        public readonly int ImportUnitSelectedIndex;
        
        public readonly List<string> ObjectPositionIds;
        public readonly int ObjectPositionIndex;
        
        /// <summary>
        /// Defaults to false; InitializeToolBar passes it to each of the four option toggles.
        /// </summary>
        public bool IsLocalized;

        public BoundingBoxLoadingCubeToolbarArguments(Action confirm, Action cancel, Action delete, ImportSettingProps props) : base(confirm, cancel, delete)
        {
            ScaleIds = props.ScaleIds;
            ScaleSelectedIndex = props.ScaleSelectedIndex;
            UpVectorIds = props.UpVectorIds;
            UpVectorSelectedIndex = props.UpVectorSelectedIndex;
            ImportUnitIds = props.ImportUnitIds;
            ImportUnitSelectedIndex = props.ImportUnitSelectedIndex;
            ObjectPositionIds = props.ObjectPositionIds;
            ObjectPositionIndex = props.ObjectPositionIndex;
        }
    }
}
