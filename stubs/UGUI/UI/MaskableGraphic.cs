// Stand-in for Unity's UnityEngine.UI.MaskableGraphic (uGUI): a graphic that masks can clip.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;

        public bool maskable
        {
            get => m_Maskable;
            set => m_Maskable = value;
        }

        public bool isMaskingGraphic { get; set; }
    }
}
