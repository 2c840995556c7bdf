/*
 * Added, Deleted and Update share names and values 0 to 2 with MultimediaUpdateMode.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public enum AnnotationUpdateMode
    {
        Added,
        Deleted,
        Update,
    }
}
