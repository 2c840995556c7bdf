using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using System.Collections.Generic;

namespace CalriNia.ARES.Systems.MultimediaTool
{
    /// <summary>
    /// UpdateContainers takes the whole item list, whereas SpawnNewButton takes one item.
    /// </summary>
    public interface ICalriNiaMultimediaToolGUIController : IPanelController
    {
        //This interface is used to convert the function calls to Agave.
        //Do not allow properties or heavily used functions in this interface.

        //Agave functions.
        
        void UpdateContainers(List<MultimediaItemData> multimediaToolItemsList);
        //This is used to add a new item to the container after this container was locked because another multiuser client deleted it
        void SpawnNewButton(MultimediaItemData sentItem);
    }
}
