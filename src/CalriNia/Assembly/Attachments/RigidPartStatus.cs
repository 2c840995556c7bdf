namespace CalriNia.Assembly.Attachments
{
    /// <summary>
    /// IS WIP! This Enum should store possible states of a RigidPart when
    /// Assembling an Assembly with them. <br/>A RigidPart can either be lying on the table,
    /// or held by a Controller or already attached to a Counterpart.
    /// </summary>
    public enum RigidPartStatus { NotAssembled, Grabbed, Assembled }
}
