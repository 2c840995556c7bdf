/*
 * Abstract serializable GUI container for session panels that adds nothing to its base.
 */
using CalriNia.VeldeLin.Core.GUI;
using System;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    [Serializable]
    public abstract class BaseSessionPanelGUIContainer : BaseCalnoDexGUIContainer { }
}
