namespace CalriNia.Assembly.Attachments.Screws.Definitions
{
    /// <summary>
    /// This Enum stores all possible states of a Screw. Use this Enum to determine to current state of a Screw or
    /// use the Enum to set the state of a Screw. Default First Entry: <see cref="Idle"/>.
    /// </summary>
    public enum ScrewStatus
    {
        /// <summary>The default state of a Screw. A screw is Idle when Hand- and NearInteraction is
        /// disabled due to Attachment Rules or other reasons and is waiting for further Log/Input to
        /// determine the Screw Process.
        /// </summary>
        Idle,
        /// <summary>
        /// Similar to <see cref="IdleOnDrill"/> this state is set when a Screw is
        /// grabbed / held in the player's hand. The play can try to attach the
        /// Screw on a <see cref="ScrewCounterpart"/> with the Drill now. Until it is attached (to Drill or Counter) the Play
        /// can release the Screw at any time even before pointing to the Counterpart.
        /// </summary>
        GrabbedWithHand,
        /// <summary>
        /// In this state the Player has attached the Screw to his Drill,
        /// but did not yet start to screw it into a Counterpart.
        /// </summary>
        IdleOnDrill,
        /// <summary>
        /// This state is set when the Player is holding the
        /// Screw attached to the Drill but did not yet Screw it into the Counterpart.
        /// The Player could detach the Screw from his Drill and hold it into his palms again.
        /// </summary>
        AttachedToDrill,
        /// <summary>
        /// The Player has started Screwing for a specified Amount before
        /// until it gets <see cref="Screwed"/>. This effects UI and data; The Screws State is marked / set as "init"
        /// (<see cref="Screwed"/> inside the <see cref="ScrewCounterpart"/> as Reference,
        /// setting <see cref="InCounterpart"/> to "true" and ending in <see cref="Screwed"/> State.
        /// </summary>
        Screwing,
        /// <summary>The Screw was correctly Screwed / attached to it's Counterpart successfully.</summary>
        Screwed,
        /// <summary>
        /// Last entry with value 6, since no member has an explicit number. Inserting entries above
        /// it shifts its value and that of any stored integer forms.
        /// </summary>
        Preassembled,
    }
}
