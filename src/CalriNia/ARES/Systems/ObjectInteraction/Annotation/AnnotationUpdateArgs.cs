/*
 * Carries a list of draw objects, an update mode and, optionally, the changed annotation's name.
 */
using System.Collections.Generic;


namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class AnnotationUpdateArgs
    {
        public List<BaseDrawObject> Annotations = new List<BaseDrawObject>();
        public AnnotationUpdateMode Mode;
        public string UpdatedAnnotationName = null;
    }
}
