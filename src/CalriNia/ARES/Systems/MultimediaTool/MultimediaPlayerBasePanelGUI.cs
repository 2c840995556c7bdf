using System;
using CalriNia.VeldeLin.Core.GUI;


namespace CalriNia.ARES.Systems.MultimediaTool
{
    /// <summary>
    /// Represents a base abstract class for multimedia player panel GUI, providing methods to handle multimedia item data.
    /// </summary>
    public abstract class MultimediaPlayerBasePanelGUI : CalriNiaGUIElement
    {
        /// <summary>
        /// Event triggered when the position of the multimedia item is moved, providing the updated multimedia item data.
        /// </summary>
        public Action<MultimediaItemData> PositionMoved;

        /// <summary>
        /// Initializes the multimedia player panel GUI with the specified multimedia item data.
        /// </summary>
        /// <param name="value">The multimedia item data to initialize the panel with.</param>
        public abstract void Init(MultimediaItemData value);

        /// <summary>
        /// Opens the multimedia player panel GUI.
        /// </summary>
        public abstract void Open();

        /// <summary>
        /// Closes the multimedia player panel GUI.
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Deletes the multimedia player panel GUI.
        /// </summary>
        public abstract void Delete();

        /// <summary>
        /// Updates the data associated with the multimedia player panel GUI.
        /// </summary>
        public abstract void UpdateData();
    }
}
