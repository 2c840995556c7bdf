/*
 * Holds one saved set of annotations, with one list per annotation kind and a map from annotation
 * ids to network ids. It can also collect the ids of every stored item into one flat list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.Serialization;


namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class AnnotationsData
    {
        /// <summary>
        /// Each field has both attributes so Unity's own serializer skips it and Odin's serializer
        /// writes it instead. The same pair is on every list and on the map below.
        /// </summary>
        [OdinSerialize]
        [NonSerialized]
        public List<FreeDraw2dItem> FreeDraw2dData = new List<FreeDraw2dItem>();

        [OdinSerialize]
        [NonSerialized]
        public List<FreeDraw3dItem> FreeDraw3dData = new List<FreeDraw3dItem>();

        [OdinSerialize]
        [NonSerialized]
        public List<LineDrawItem> LineDrawData = new List<LineDrawItem>();

        [OdinSerialize]
        [NonSerialized]
        public List<ArrowDrawItem> ArrowDrawData = new List<ArrowDrawItem>();

        [OdinSerialize]
        [NonSerialized]
        public List<CircleDrawItem> CircleDrawData = new List<CircleDrawItem>();

        [OdinSerialize]
        [NonSerialized]
        public List<SquareDrawItem> SquareDrawData = new List<SquareDrawItem>();

        [OdinSerialize]
        [NonSerialized]
        public List<StampsNotationItem> StampsNotationData = new List<StampsNotationItem>();

        [OdinSerialize]
        [NonSerialized]
        public List<TextBoxNotationItem> TextBoxNotationData = new List<TextBoxNotationItem>();


        /// <summary>
        /// Keyed by an annotation's id string, with a uint network id as the value.
        /// </summary>
        [OdinSerialize]
        [NonSerialized]
        public Dictionary<string, uint> AnnotationToNetworkIdMap = new Dictionary<string, uint>();

        /// <summary>
        /// Builds a new list on each call, in a fixed kind order: 2D free draw, 3D free draw, line,
        /// arrow, circle, square, stamps, text box. Empty lists add nothing and duplicate ids are
        /// kept. For example, with two circles and one stamp the result is the two circle ids
        /// followed by the stamp id.
        /// </summary>
        public List<string> GetAllAnnotationsIds()
        {
            List<string> idList = new List<string>();

            var freeDrawId2d = FreeDraw2dData.Select(i => i.Id).ToList();
            var freeDrawId3d = FreeDraw3dData.Select(i => i.Id).ToList();
            var lineDrawIds = LineDrawData.Select(i => i.Id).ToList();
            var arrowDrawIds = ArrowDrawData.Select(i => i.Id);
            var circleDrawIds = CircleDrawData.Select(i => i.Id).ToList();
            var squareDrawIds = SquareDrawData.Select(i => i.Id).ToList();
            var stampNotationIds = StampsNotationData.Select(i => i.Id).ToList();
            var textBoxNotationIds = TextBoxNotationData.Select(i => i.Id).ToList();

            idList.AddRange(freeDrawId2d);
            idList.AddRange(freeDrawId3d);
            idList.AddRange(lineDrawIds);
            idList.AddRange(arrowDrawIds);
            idList.AddRange(circleDrawIds);
            idList.AddRange(squareDrawIds);
            idList.AddRange(stampNotationIds);
            idList.AddRange(textBoxNotationIds);

            return idList;
        }
    }
}
