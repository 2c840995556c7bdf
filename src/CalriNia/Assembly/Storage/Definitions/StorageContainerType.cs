namespace CalriNia.Assembly.Storage.Definitions
{
    /// <summary>
    /// This Enum specifies all possible types of VIPRA Storage Containers like Boxes or Shelfs.<br/>
    /// Each specified <see cref="StorageContainerType"/> allows a different set of interactions and storage actions.<br/>
    /// <b>HOWEVER:</b> This Type is currently mostly UI-Based (info/description-only) and does not cause different behaviour when interacted.
    /// </summary>
    public enum StorageContainerType
    {
        /// <summary>Default type of an un-specified StorageContainerType. Check for this default value to identify forgotten setups.</summary>
        Unspecified = -1,
        /// <summary>This StorageContainerType allows interactions with a physical Box. It's currently considered <see cref="Table"/>-Type due to it's physical representation.</summary>
        Box = 0,
        /// <summary>WIP: Currently not fully supported, will allow storage to a Shelf-Object in the future.</summary>
        Shelf,
        /// <summary>Should allow storage directly on a Table-Object inside the VIPRA Scene.</summary>
        Table
    }
}
