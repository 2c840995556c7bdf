/*
 * Build flags and product naming strings. Const values are copied into the code that uses them, so
 * changing one requires recompiling every user.
 */
namespace CalriNia.Assembly.Utilities
{
    public static class AssemblyConstants
    {
        // ReSharper disable IdentifierTypo
        // ReSharper disable StringLiteralTypo

        public const bool IS_IXVIVAN_BUILD = false;

        internal const string COMPANY_NAME = "CalriNia GmbH";

        internal const string BASE_PRODUCT_NAME = "Calrinia Space";
        internal const string PRODUCT_EXTENSION_NAME = "Assembly Extension";
        internal const string TRAINING_WORDING = "Training";
    }
}
