using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>The GUI profiles a scene mediator's inspector holds in its GUI containers (the assets its GUI art is made from).</summary>
    public static class GuiProfiles
    {
        public static IEnumerable<TProfile> Of<TProfile>(Component mediator) where TProfile : BaseCalnoDexGUIProfile
        {
            var containers = (IList)mediator.GetType().GetField("_GUIContainers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mediator);
            foreach (BaseCalnoDexGUIContainer container in containers)
            {
                container.PassParametersToParentClassContainer();
                yield return (TProfile)container.GUIProfile;
            }
        }
    }
}
