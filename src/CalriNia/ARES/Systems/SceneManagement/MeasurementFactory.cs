/*
 * Converts measurements between three forms: saved scene items (DistanceItem and its angle
 * variants), live DistanceMeasurement objects, and multiuser items that carry the mode as an int
 * and the Id as a string. Every entry point dispatches on the measurement mode, or on the runtime
 * type in CreateMeasurementItem, to a private builder. That builder copies the start point, the
 * middle point for the angle kinds, the end point, the interactable flag and the Id. Ids become
 * Guids through Guid.Parse, which throws FormatException on malformed text. A mode outside the
 * three known cases gives null from the single-item methods and is skipped by the list method.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class MeasurementFactory
    {
        /// <summary>
        /// Restores a live measurement from a saved item. Each builder also writes the parsed Guid
        /// back into the item, so calling this changes the item passed in.
        /// </summary>
        public static DistanceMeasurement CreateMeasurement(DistanceItem measurementItem)
        {
            DistanceMeasurement measurement = null;

            switch (measurementItem.Mode)
            {
                case MeasurementMode.Angle:
                    measurement = CreateAngleMeasurement(measurementItem);

                    break;

                case MeasurementMode.AngleDistance:
                    measurement = CreateAngleDistanceMeasurement(measurementItem);

                    break;

                case MeasurementMode.Distance:
                    measurement = CreateDistanceMeasurement(measurementItem);

                    break;
            }

            return measurement;
        }

        /// <summary>
        /// Reads the start, middle and end child items of the saved item. Root and UnitsSystemFunc
        /// are left unset here, unlike in CreateMeasurementByMode.
        /// </summary>
        private static AngleMeasurement CreateAngleMeasurement(DistanceItem item)
        {
            StartPointItem start = item.GetStartPointItem();
            MiddlePointItem middle = item.GetMiddlePointItem();
            EndPointItem end = item.GetEndPointItem();

            var angle = new AngleMeasurement
            {
                StartPoint    = start.StartPoint,
                MiddlePoint   = middle.MiddlePoint,
                EndPoint      = end.EndPoint,
                IsInteractable = item.IsInteractable
            };

            MeasurementIdItem idItem = item.GetIdItem();
            // Guid.Parse throws for a malformed IdValue. Assigning the result back to item.Id
            // leaves the saved item and the measurement holding the same Guid value.
            angle.Id = Guid.Parse(idItem.IdValue);
            item.Id  = angle.Id;

            return angle;
        }

        /// <summary>
        /// Same steps as CreateAngleMeasurement, but it builds an AngleDistanceMeasurement.
        /// </summary>
        private static AngleDistanceMeasurement CreateAngleDistanceMeasurement(DistanceItem item)
        {
            StartPointItem start = item.GetStartPointItem();
            MiddlePointItem middle = item.GetMiddlePointItem();
            EndPointItem end = item.GetEndPointItem();

            var angle = new AngleDistanceMeasurement
            {
                StartPoint   = start.StartPoint,
                MiddlePoint  = middle.MiddlePoint,
                EndPoint     = end.EndPoint,
                IsInteractable = item.IsInteractable
            };

            MeasurementIdItem idItem = item.GetIdItem();
            angle.Id = Guid.Parse(idItem.IdValue);
            item.Id  = angle.Id;

            return angle;
        }

        /// <summary>
        /// A plain distance needs only start and end, so no middle point item is read.
        /// </summary>
        private static DistanceMeasurement CreateDistanceMeasurement(DistanceItem item)
        {
            StartPointItem start = item.GetStartPointItem();
            EndPointItem end = item.GetEndPointItem();

            var distance = new DistanceMeasurement
            {
                StartPoint    = start.StartPoint,
                EndPoint      = end.EndPoint,
                IsInteractable = item.IsInteractable
            };

            MeasurementIdItem idItem = item.GetIdItem();
            distance.Id = Guid.Parse(idItem.IdValue);
            item.Id     = distance.Id;

            return distance;
        }

        /// <summary>
        /// Dispatches on runtime type rather than Mode. AngleDistanceMeasurement is tested first,
        /// so if it is also an AngleMeasurement it is not caught by the AngleItem branch. A null
        /// argument matches no branch and yields null.
        /// </summary>
        public static DistanceItem CreateMeasurementItem(DistanceMeasurement measurement)
        {
            DistanceItem item = null;

            if (measurement is AngleDistanceMeasurement angleDistanceMeasurement)
            {
                item = new AngleDistanceItem(angleDistanceMeasurement);
            }
            else if (measurement is AngleMeasurement angleMeasurement)
            {
                item = new AngleItem(angleMeasurement);
            }
            else if (measurement != null)
            {
                item = new DistanceItem(measurement);
            }

            return item;
        }

        /// <summary>
        /// Builds a blank measurement for the given mode with only Root and the unit-system
        /// callback set. Points and Id keep their defaults. A mode outside the three cases returns
        /// null.
        /// </summary>
        public static DistanceMeasurement
            CreateMeasurementByMode(MeasurementMode mode, Transform root, Func<FloatUtilities.System> unitSystemFunc)
        {
            DistanceMeasurement measurement = null;

            switch (mode)
            {
                case MeasurementMode.Distance:
                    measurement = new DistanceMeasurement
                    {
                        Root            = root,
                        UnitsSystemFunc = unitSystemFunc
                    };

                    break;

                case MeasurementMode.Angle:
                    measurement = new AngleMeasurement
                    {
                        Root            = root,
                        UnitsSystemFunc = unitSystemFunc
                    };

                    break;

                case MeasurementMode.AngleDistance:
                    measurement = new AngleDistanceMeasurement
                    {
                        Root            = root,
                        UnitsSystemFunc = unitSystemFunc
                    };

                    break;
            }

            return measurement;
        }

        /// <summary>
        /// Produces one multiuser item per measurement, in input order. A measurement whose Mode
        /// matches no case is dropped, so the result can be shorter than the input. A null list
        /// throws when the foreach starts.
        /// </summary>
        public static List<DistanceItemMultiuser> CreateMeasurementItemsMultiuser(List<DistanceMeasurement> measurements)
        {
            var measurementItemsMultiuser = new List<DistanceItemMultiuser>();
            foreach (DistanceMeasurement measurement in measurements)
            {
                // The mode chooses the builder, and the angle builders cast to their subclass. A
                // measurement whose Mode says Angle but whose type is not AngleMeasurement throws
                // InvalidCastException there.
                switch (measurement.Mode)
                {
                    case MeasurementMode.Distance:
                        DistanceItemMultiuser distanceItemMultiuser = CreateDistanceItemMultiuser(measurement);
                        measurementItemsMultiuser.Add(distanceItemMultiuser);

                        break;

                    case MeasurementMode.Angle:
                        AngleItemMultiuser angleItemMultiuser = CreateAngleItemMultiuser(measurement);
                        measurementItemsMultiuser.Add(angleItemMultiuser);

                        break;

                    case MeasurementMode.AngleDistance:
                        AngleDistanceItemMultiuser angleDistanceItemMultiuser =
                            CreateAngleDistanceItemMultiuser(measurement);
                        measurementItemsMultiuser.Add(angleDistanceItemMultiuser);

                        break;
                }
            }

            return measurementItemsMultiuser;
        }

        /// <summary>
        /// Mode is stored as an int here, so each case compares against the enum cast to int. For
        /// example, an item whose Mode equals (int) MeasurementMode.Angle goes to the angle
        /// builder. Any other integer returns null.
        /// </summary>
        public static DistanceMeasurement CreateMeasurementsMultiuser(DistanceItemMultiuser measurementItem)
        {
            DistanceMeasurement measurement = null;

            switch (measurementItem.Mode)
            {
                case (int) MeasurementMode.Distance:
                    measurement = CreateDistanceMeasurementMultiuser(measurementItem);

                    break;

                case (int) MeasurementMode.Angle:
                    measurement =
                        CreateAngleMeasurementMultiuser(measurementItem as AngleItemMultiuser);

                    break;

                case (int) MeasurementMode.AngleDistance:
                    measurement =
                        CreateAngleDistanceMeasurementMultiuser(measurementItem as AngleDistanceItemMultiuser);

                    break;
            }

            return measurement;
        }

        /// <summary>
        /// Id.ToString() writes the Guid in its standard hyphenated form, which Guid.Parse accepts
        /// on the way back. Root and UnitsSystemFunc are not carried into the multiuser item.
        /// </summary>
        private static DistanceItemMultiuser CreateDistanceItemMultiuser(DistanceMeasurement measurement)
        {
            var distanceItemMultiuser = new DistanceItemMultiuser
            {
                TransformInfo      = measurement.MeasurementObjectTransform,
                Mode         = (int) measurement.Mode,
                Id           = measurement.Id.ToString(),
                StartPoint    = measurement.StartPoint,
                EndPoint      = measurement.EndPoint,
                IsInteractable = measurement.IsInteractable
            };

            return distanceItemMultiuser;
        }

        private static AngleItemMultiuser CreateAngleItemMultiuser(DistanceMeasurement measurement)
        {
            // Explicit cast: it throws InvalidCastException rather than returning null when the
            // type does not match.
            var angleMeasurement = (AngleMeasurement) measurement;

            var angleItemMultiuser = new AngleItemMultiuser
            {
                TransformInfo      = measurement.MeasurementObjectTransform,
                Mode         = (int) measurement.Mode,
                Id           = angleMeasurement.Id.ToString(),
                StartPoint    = angleMeasurement.StartPoint,
                MiddlePoint   = angleMeasurement.MiddlePoint,
                EndPoint      = angleMeasurement.EndPoint,
                IsInteractable = angleMeasurement.IsInteractable
            };

            return angleItemMultiuser;
        }

        private static AngleDistanceItemMultiuser CreateAngleDistanceItemMultiuser(DistanceMeasurement measurement)
        {
            // Explicit cast as in CreateAngleItemMultiuser. MeasurementObjectTransform is still
            // read through the base reference.
            var angleDistanceMeasurement = (AngleDistanceMeasurement) measurement;

            var angleDistanceItemMultiuser = new AngleDistanceItemMultiuser
            {
                TransformInfo      = measurement.MeasurementObjectTransform,
                Mode         = (int) measurement.Mode,
                Id           = angleDistanceMeasurement.Id.ToString(),
                StartPoint    = angleDistanceMeasurement.StartPoint,
                MiddlePoint   = angleDistanceMeasurement.MiddlePoint,
                EndPoint      = angleDistanceMeasurement.EndPoint,
                IsInteractable = angleDistanceMeasurement.IsInteractable
            };

            return angleDistanceItemMultiuser;
        }

        /// <summary>
        /// Reverses CreateDistanceItemMultiuser: TransformInfo goes back into
        /// MeasurementObjectTransform and the Id string is parsed back to a Guid.
        /// </summary>
        private static DistanceMeasurement CreateDistanceMeasurementMultiuser(DistanceItemMultiuser
            distanceItemMultiuser)
        {
            var distanceMeasurement = new DistanceMeasurement
            {
                MeasurementObjectTransform      = distanceItemMultiuser.TransformInfo,
                StartPoint    = distanceItemMultiuser.StartPoint,
                EndPoint      = distanceItemMultiuser.EndPoint,
                IsInteractable = distanceItemMultiuser.IsInteractable,
                Id            = Guid.Parse(distanceItemMultiuser.Id)
            };

            return distanceMeasurement;
        }

        /// <summary>
        /// Reverses CreateAngleItemMultiuser, restoring the middle point as well as the end points.
        /// </summary>
        private static AngleMeasurement CreateAngleMeasurementMultiuser(AngleItemMultiuser angleItemMultiuser)
        {
            var angleMeasurement = new AngleMeasurement
            {
                MeasurementObjectTransform      = angleItemMultiuser.TransformInfo,
                StartPoint    = angleItemMultiuser.StartPoint,
                MiddlePoint   = angleItemMultiuser.MiddlePoint,
                EndPoint      = angleItemMultiuser.EndPoint,
                IsInteractable = angleItemMultiuser.IsInteractable,
                Id            = Guid.Parse(angleItemMultiuser.Id)
            };

            return angleMeasurement;
        }

        /// <summary>
        /// Reverses CreateAngleDistanceItemMultiuser with the same field mapping as the angle
        /// variant.
        /// </summary>
        private static AngleDistanceMeasurement CreateAngleDistanceMeasurementMultiuser(AngleDistanceItemMultiuser
            angleDistanceItemMultiuser)
        {
            var angleDistanceMeasurement = new AngleDistanceMeasurement
            {
                MeasurementObjectTransform      = angleDistanceItemMultiuser.TransformInfo,
                StartPoint    = angleDistanceItemMultiuser.StartPoint,
                MiddlePoint   = angleDistanceItemMultiuser.MiddlePoint,
                EndPoint      = angleDistanceItemMultiuser.EndPoint,
                IsInteractable = angleDistanceItemMultiuser.IsInteractable,
                Id            = Guid.Parse(angleDistanceItemMultiuser.Id)
            };

            return angleDistanceMeasurement;
        }
    }
}
