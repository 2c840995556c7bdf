/*
 * Declares the world service: it exposes the app world transform and object, the UI transform and
 * the current device type, plus separate root GameObjects for models, measurements, annotations,
 * hand capture and multimedia content; ApplyAppWorld takes a reference transform.
 */
using CalriNia.Isar.Native;
using CalriNia.Services.AppWorldService;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    public interface IVeldeLinWorldService : IVeldeLinService
    {
        Transform AppWorldTransform { get; }
        AppWorld AppWorld { get; }
        Transform AppUi { get; }
        IsarDeviceType CurrentDeviceType { get; }

        void ApplyAppWorld(Transform referenceTransform);

        GameObject ModelRoot { get; }
        GameObject MeasurementRoot { get; }
        GameObject AnnotationRoot { get; }
        GameObject HandCaptureRoot { get; }
        GameObject MultimediaRoot { get; }
    }
}
