/*
 * Declares an empty AnnotationMap class with no fields, methods or behaviour.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class AnnotationMap
    {
    }
}
