/*
 * Holds label text and a fixed default font size of 30.
 */
namespace CalriNia.Assembly.ModularSystem.StepVariants
{
    public class TextLabelProperties
    {
        public string Text;
        public readonly int FontSize = 30;
    }
}
