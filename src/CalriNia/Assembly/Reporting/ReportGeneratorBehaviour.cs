using UnityEngine;
using Zenject;

namespace CalriNia.Assembly.Reporting
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ReportGeneratorBehaviour : MonoBehaviour
    {
        // ReSharper disable once NotAccessedField.Local
        [Inject] private ReportGenerator _reportGenerator;
    }
}
