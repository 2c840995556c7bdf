using CalriNia.VeldeLin.Definitions.InputService;

namespace CalriNia.Services.InputService {
    /// <summary>
    /// intermediate component that exposes MRTK pointer events as a event system that can be used at the application level
    /// </summary>
    public class CalriNiaGlobalPointerInputHandler : BaseCalriNiaPointerInputHandler, ICalriNiaGlobalPointerInputHandler {
    }
}
