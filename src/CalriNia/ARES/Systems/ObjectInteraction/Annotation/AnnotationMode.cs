/*
 * Annotation modes: one 3D free draw mode, five 2D drawing modes and two notation modes, with
 * FreeDraw3D as 0.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public enum AnnotationMode
    {
        //3d Drawing
        FreeDraw3D,
        //2d Drawing periphery
        FreeDraw2D,
        LineDraw,
        ArrowDraw,
        CircleDraw,
        SquareDraw,
        //Notation
        StampsNotation,
        TextBoxNotation
    }
}
