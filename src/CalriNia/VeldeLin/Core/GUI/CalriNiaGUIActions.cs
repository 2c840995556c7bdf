/*
 * Holds a CloseGUI callback that a mediator and its GUI controller share.
 */
namespace CalriNia.VeldeLin.Core.GUI
{
    using System;

    public class CalriNiaGUIActions
    {
        public Action CloseGUI;
    }
}
